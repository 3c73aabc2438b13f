// The start: does Unity's part and no more. Builds the scene, runs frames in real time (about 60 a
// second) and applies the player's commands from standard input between frames.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
	public const float FrameTime = 1f / 60f;

	public static int Main(string[] args)
	{
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		var lines = new BlockingCollection<string>();
		var reader = new Thread(() =>
		{
			string line;
			while ((line = Console.In.ReadLine()) != null)
				lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true };
		reader.Start();

		Scene.Start();
		var commands = new Commands();
		var clock = Stopwatch.StartNew();
		double next = 0;
		while (!Application.QuitRequested)
		{
			if (commands.Idle)
			{
				if (lines.TryTake(out string line))
				{
					Console.WriteLine("> " + line);
					commands.Run(line);
					continue;
				}
				if (lines.IsCompleted && commands.Idle)
				{
					// No more input: let what is running settle for a moment, then stop.
					commands.Run("wait 1");
					commands.Run("quit");
				}
			}
			double now = clock.Elapsed.TotalSeconds;
			if (now < next)
			{
				Thread.Sleep(TimeSpan.FromSeconds(Math.Min(next - now, FrameTime)));
				continue;
			}
			next = Math.Max(next + FrameTime, now);
			commands.BeforeFrame();
			// An app in the background runs no frames; real time goes on.
			if (Application.isFocused)
				EngineLoop.RunFrame(FrameTime);
		}
		EngineLoop.SendApplicationQuit();
		return 0;
	}
}
