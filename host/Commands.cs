// The player's commands, one a line, applied between frames:
//   press X Y | move X Y | release X Y | drag X1 Y1 X2 Y2 [frames]   pointer at screen points
//   key NAME (Escape is the back button) | click Target.Method [arg] (Target[i] picks the i-th)
//   type TEXT (into the input field on screen, then ends the edit)
//   wait SECONDS | show | pause | resume | console LINE | gui LABEL | quit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class Commands
{
	private readonly Queue<Action> _perFrame = new Queue<Action>();
	private float _waitUntil;

	public bool Idle
	{
		get { return _perFrame.Count == 0 && Time.realtimeSinceStartup >= _waitUntil; }
	}

	public void BeforeFrame()
	{
		if (_perFrame.Count > 0)
			_perFrame.Dequeue()();
	}

	public void Run(string line)
	{
		var parts = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0 || parts[0].StartsWith("#"))
			return;
		string rest = line.Trim().Substring(parts[0].Length).Trim();
		try
		{
			switch (parts[0].ToLowerInvariant())
			{
				case "press": Input.SetPointer(true, Point(parts, 1)); break;
				case "move": Input.SetPointer(true, Point(parts, 1)); break;
				case "release": Input.SetPointer(false, Point(parts, 1)); break;
				case "drag": Drag(Point(parts, 1), Point(parts, 3), parts.Length > 5 ? int.Parse(parts[5]) : 20); break;
				case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true)); break;
				case "click": Click(parts[1], parts.Length > 2 ? rest.Substring(parts[1].Length).Trim() : null); break;
				case "type": Type(rest); break;
				case "wait": _waitUntil = Time.realtimeSinceStartup + float.Parse(parts[1], CultureInfo.InvariantCulture); break;
				case "show": Show.Print(); break;
				case "pause": EngineLoop.SendApplicationPause(true); break;
				case "resume": EngineLoop.SendApplicationPause(false); break;
				case "console": Console.WriteLine("[console] " + DebugConsole.Execute(rest)); break;
				case "gui": _perFrame.Enqueue(() => GUI.Press(rest)); break;
				case "quit": Application.Quit(); break;
				default: Console.WriteLine("Unknown command: " + parts[0]); break;
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("Command failed: " + (e.InnerException ?? e));
		}
	}

	private static Vector3 Point(string[] parts, int index)
	{
		return new Vector3(float.Parse(parts[index], CultureInfo.InvariantCulture), float.Parse(parts[index + 1], CultureInfo.InvariantCulture), 0);
	}

	/// <summary>Types a line into the input field on screen and ends the edit, as the keyboard's done key does.</summary>
	private static void Type(string text)
	{
		var field = UnityEngine.Object.FindObjectsOfType<TMPro.TMP_InputField>().FirstOrDefault(f => f.isActiveAndEnabled);
		if (field == null)
		{
			Console.WriteLine("No input field on screen");
			return;
		}
		field.text = text;
		field.onEndEdit.Invoke(field.text);
	}

	private void Drag(Vector3 from, Vector3 to, int frames)
	{
		_perFrame.Enqueue(() => Input.SetPointer(true, from));
		for (int i = 1; i <= frames; i++)
		{
			var point = Vector3.Lerp(from, to, (float)i / frames);
			_perFrame.Enqueue(() => Input.SetPointer(true, point));
		}
		_perFrame.Enqueue(() => Input.SetPointer(false, to));
	}

	/// <summary>
	/// Calls a public handler, as the scene's button binding would: on the live behaviour of that
	/// type or object name, or on the model bound to a list row.
	/// </summary>
	private static void Click(string target, string arg)
	{
		int dot = target.LastIndexOf('.');
		string name = target.Substring(0, dot), method = target.Substring(dot + 1);
		int index = 0;
		int bracket = name.IndexOf('[');
		if (bracket >= 0)
		{
			index = int.Parse(name.Substring(bracket + 1).TrimEnd(']'));
			name = name.Substring(0, bracket);
		}
		var candidates = Targets().Where(o => o.GetType().Name == name || (o is Component c && c.gameObject.name == name)).ToList();
		if (candidates.Count <= index)
			throw new Exception("nothing active named " + name);
		var receiver = candidates[index];
		var handler = receiver.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
			.Where(m => m.Name == method && m.GetParameters().Length <= (arg == null ? 0 : 1) + m.GetParameters().Count(p => p.IsOptional))
			.OrderByDescending(m => m.IsPublic).FirstOrDefault();
		if (handler == null)
			throw new Exception(name + " has no handler " + method);
		var parameters = handler.GetParameters();
		var values = new object[parameters.Length];
		for (int i = 0; i < parameters.Length; i++)
			values[i] = i == 0 && arg != null ? Convert(arg, parameters[i].ParameterType) : parameters[i].DefaultValue;
		var result = handler.Invoke(receiver, values);
		if (result is System.Collections.IEnumerator routine && receiver is MonoBehaviour behaviour)
			behaviour.StartCoroutine(routine);
	}

	private static IEnumerable<object> Targets()
	{
		foreach (var behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			yield return behaviour;
			if (behaviour is Foundation.Databinding.BindingContext context && context.DataInstance != null)
				yield return context.DataInstance;
		}
	}

	private static object Convert(string arg, Type type)
	{
		if (type.IsEnum)
			return Enum.Parse(type, arg, true);
		if (type == typeof(string) || type == typeof(object))
			return arg;
		return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
	}
}
