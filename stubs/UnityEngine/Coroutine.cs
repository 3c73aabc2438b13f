// Stand-in for Unity's coroutine types (engine): Coroutine, YieldInstruction and the Wait* instructions; EngineLoop resumes them in Unity's frame phases.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	/// <summary>A running routine: a stack of enumerators (nested IEnumerators run inside their parent) and what it waits for.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Running, NextFrame, Seconds, FixedUpdate, EndOfFrame, Coroutine }

		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly List<IEnumerator> stack = new List<IEnumerator>();
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
		internal Wait wait;
		internal int readyFrame;     // frame from which a NextFrame/Seconds/EndOfFrame wait may end
		internal double until;       // Seconds: game time to reach
		internal long fixedStep;     // FixedUpdate: resume on a later fixed step than this
		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Add(routine);
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	/// <summary>A yield that waits while keepWaiting is true (checked once a frame, after Update).</summary>
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => m_Predicate();
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> m_Predicate;
		public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
		public override bool keepWaiting => !m_Predicate();
	}

	/// <summary>Waits for Time.realtimeSinceStartup (wall clock) to pass the given seconds, counted from the first check.</summary>
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		double m_WaitUntil = -1;
		public float waitTime { get; set; }
		public WaitForSecondsRealtime(float time) { waitTime = time; }

		public override bool keepWaiting
		{
			get
			{
				if (m_WaitUntil < 0) m_WaitUntil = Time.RealtimeD + waitTime;
				bool wait = Time.RealtimeD < m_WaitUntil;
				if (!wait) m_WaitUntil = -1;
				return wait;
			}
		}

		public override void Reset() { m_WaitUntil = -1; }
	}
}
