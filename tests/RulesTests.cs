using System;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.GameModels;
using Assets.Scripts.Tools;
using Assets.ZenleRix;
using Xunit;

/// <summary>The game's own rules that the jobs rest on, outside a scene.</summary>
public class RulesTests
{
	[Fact]
	public void Versions_compare_part_by_part_as_numbers()
	{
		// Parts compare as numbers, so 10 beats 9 and "1.10.0" is the newer version even though it
		// sorts lower as text.
		Assert.Equal(1, VersionManager.CompareVersion("1.10.0", "1.9.3"));
		Assert.Equal(-1, VersionManager.CompareVersion("1.2.3", "1.2.4"));
		Assert.Equal(0, VersionManager.CompareVersion("1.2", "9.9.9"));
	}

	private class Clock : ITimeProvider
	{
		public float Now;
		public float CurrentTime { get { return Now; } }
	}

	[Fact]
	public void The_turn_timer_ends_a_turn_once_and_fires_its_threshold_events_once()
	{
		var clock = new Clock();
		// The turn is 10 long and the timer reads time only from the given clock, so the test
		// moves time by setting Now.
		var timer = new GameTimer(10, clock);
		int ends = 0, quarter = 0;
		timer.onTurnEnd += () => ends++;
		timer.AddEvent(() => quarter++, 0.25f);
		timer.StartTurn();
		clock.Now = 5; timer.Update();
		// At 5 of 10 the fraction left is 0.5.
		Assert.Equal(0.5f, timer.TimeLeftForTurn01, 3);
		// At 8 the fraction left is 0.2, under the 0.25 mark, so the threshold event fires here.
		clock.Now = 8; timer.Update();
		// A second Update after the turn is over must neither end the turn again nor fire the
		// threshold again.
		clock.Now = 11; timer.Update(); timer.Update();
		Assert.Equal(1, ends);
		Assert.Equal(1, quarter);
		// The new turn starts at 11 and runs out at 21, so the update at 22 ends it.
		timer.StartTurn();
		clock.Now = 22; timer.Update();
		Assert.Equal(2, ends);
	}

	[Fact]
	public void An_init_event_runs_waiting_handlers_when_fired_and_later_ones_at_once()
	{
		var evt = new InitEvent();
		int calls = 0;
		evt += () => calls++;
		Assert.Equal(0, calls);
		evt.FireEvents();
		Assert.Equal(1, calls);
		// A handler added after FireEvents runs at once instead of waiting for another fire.
		evt += () => calls++;
		Assert.Equal(2, calls);
	}

	[Fact]
	public void Bubble_sort_orders_the_list_in_place()
	{
		var list = new List<int> { 3, 1, 2, 1 };
		list.BubbleSort();
		Assert.Equal(new[] { 1, 1, 2, 3 }, list);
	}

	[Fact]
	public void Boards_are_equal_only_when_every_object_and_value_matches()
	{
		Func<int, RowModel> row = value => new RowModel { Position = 1, objects = { new BrickObjectModel(ObjectType.Brick) { Position = 2, Value = value, MaxValue = 4 } } };
		Assert.True(row(3).Equals(row(3)));
		Assert.False(row(3).Equals(row(2)));
		// The two models share an ObjectType but are different types, which alone makes them
		// unequal.
		Assert.False(new BrickObjectModel(ObjectType.Brick).Equals(new RowObjectModel(ObjectType.Brick)));
	}

	[Fact]
	public void Short_time_strings_show_the_two_largest_units_that_are_not_zero()
	{
		Assert.Equal("1d 3h", new TimeSpan(1, 3, 20, 0).ToShortString());
		// A zero unit is skipped, so hours give way to minutes.
		Assert.Equal("1d 5m", new TimeSpan(1, 0, 5, 0).ToShortString());
		Assert.Equal("", TimeSpan.Zero.ToShortString());
	}

	[Fact]
	public void The_popup_queue_takes_the_lowest_priority_first_in_arrival_order()
	{
		var queue = new PriorityQueue<int, string>();
		queue.Enqueue("online", 3);
		queue.Enqueue("challenge", 1);
		queue.Enqueue("second online", 3);
		queue.Enqueue("important", -2);
		// Remove takes out an entry by predicate wherever it sits in the queue.
		queue.Remove(s => s == "challenge");
		// The lowest priority comes out first, even a negative one; equal priorities keep their
		// arrival order.
		Assert.Equal("important", queue.Dequeue());
		Assert.Equal("online", queue.Dequeue());
		Assert.Equal("second online", queue.Dequeue());
		Assert.True(queue.IsEmpty());
	}
}
