// Stand-in for Unity's Time, Input, Screen and KeyCode (engine): frame clock advanced by EngineLoop.RunFrame; pointer and keys set by the host between frames.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Time
	{
		internal static double s_time, s_unscaledTime, s_fixedTime;
		internal static float s_deltaTime, s_unscaledDeltaTime;
		internal static bool s_inFixedStep;
		internal static int s_frameCount;
		static readonly Stopwatch s_clock = Stopwatch.StartNew();
		internal static double s_realtimeOffset;

		/// <summary>Scaled time at the start of this frame (inside FixedUpdate: the fixed step's time).</summary>
		public static float time => (float)(s_inFixedStep ? s_fixedTime : s_time);
		public static double timeAsDouble => s_inFixedStep ? s_fixedTime : s_time;
		/// <summary>Scaled seconds since the last frame (inside FixedUpdate: fixedDeltaTime).</summary>
		public static float deltaTime => s_inFixedStep ? fixedDeltaTime : s_deltaTime;
		public static float unscaledTime => (float)s_unscaledTime;
		public static float unscaledDeltaTime => s_unscaledDeltaTime;
		public static float fixedTime => (float)s_fixedTime;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount => s_frameCount;
		public static float timeSinceLevelLoad => (float)(s_time - s_levelLoadTime);
		internal static double s_levelLoadTime;
		/// <summary>Wall-clock seconds since the program started (it keeps counting while frames are not run, e.g. in a pause), plus EngineLoop.SkipRealtime.</summary>
		public static float realtimeSinceStartup => (float)RealtimeD;
		internal static double RealtimeD => s_clock.Elapsed.TotalSeconds + s_realtimeOffset;

		internal static void BeginFrame(float dt)
		{
			s_frameCount++;
			s_unscaledDeltaTime = dt;
			s_unscaledTime += dt;
			s_deltaTime = dt * timeScale;
			s_time += s_deltaTime;
		}

		internal static void Reset()
		{
			s_time = s_unscaledTime = s_fixedTime = s_levelLoadTime = 0;
			s_deltaTime = s_unscaledDeltaTime = 0f;
			s_inFixedStep = false;
			s_frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279,
		PageUp = 280, PageDown = 281, F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290,
		F10 = 291, F11 = 292, F12 = 293, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308, Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	/// <summary>
	/// The host sets the pointer (mouse button 0, also the single touch) and presses keys between frames;
	/// each frame takes at most one pointer press or release from the queue, so a press and release given
	/// together are seen on two frames, as a real tap.
	/// </summary>
	public static class Input
	{
		struct PointerEvent { public bool down; public Vector3 pos; }

		static readonly object s_lock = new object();
		static readonly Queue<PointerEvent> s_pointerQueue = new Queue<PointerEvent>();
		static bool s_pointerDown, s_pointerPressedThisFrame, s_pointerReleasedThisFrame;
		static Vector3 s_mousePosition;
		static readonly List<KeyCode> s_keyQueue = new List<KeyCode>();
		static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>(), s_keysUp = new HashSet<KeyCode>();

		/// <summary>Host: pointer pressed (down=true) or released, or moved (same state), at a screen point (pixels, origin bottom-left).</summary>
		public static void SetPointer(bool down, Vector3 screenPos)
		{
			lock (s_lock) s_pointerQueue.Enqueue(new PointerEvent { down = down, pos = screenPos });
		}

		/// <summary>Host: the key goes down for the next frame (GetKeyDown/GetKey true there) and up on the frame after.</summary>
		public static void PressKey(KeyCode key)
		{
			lock (s_lock) s_keyQueue.Add(key);
		}

		internal static void BeginFrame()
		{
			lock (s_lock)
			{
				s_pointerPressedThisFrame = s_pointerReleasedThisFrame = false;
				while (s_pointerQueue.Count > 0)
				{
					var e = s_pointerQueue.Peek();
					if (e.down == s_pointerDown) { s_pointerQueue.Dequeue(); s_mousePosition = e.pos; continue; }
					if (s_pointerPressedThisFrame || s_pointerReleasedThisFrame) break;
					s_pointerQueue.Dequeue();
					s_mousePosition = e.pos;
					s_pointerDown = e.down;
					if (e.down) s_pointerPressedThisFrame = true; else s_pointerReleasedThisFrame = true;
				}
				s_keysUp.Clear();
				s_keysUp.UnionWith(s_keysDown);
				s_keysDown.Clear();
				s_keysDown.UnionWith(s_keyQueue);
				s_keyQueue.Clear();
			}
		}

		internal static void Reset()
		{
			lock (s_lock)
			{
				s_pointerQueue.Clear();
				s_pointerDown = s_pointerPressedThisFrame = s_pointerReleasedThisFrame = false;
				s_mousePosition = Vector3.zero;
				s_keyQueue.Clear(); s_keysDown.Clear(); s_keysUp.Clear();
			}
		}

		public static Vector3 mousePosition => s_mousePosition;
		public static bool GetMouseButton(int button) => button == 0 && s_pointerDown;
		public static bool GetMouseButtonDown(int button) => button == 0 && s_pointerPressedThisFrame;
		public static bool GetMouseButtonUp(int button) => button == 0 && s_pointerReleasedThisFrame;
		public static bool GetKey(KeyCode key) => s_keysDown.Contains(key) || (key == KeyCode.Mouse0 && s_pointerDown);
		public static bool GetKeyDown(KeyCode key) => s_keysDown.Contains(key) || (key == KeyCode.Mouse0 && s_pointerPressedThisFrame);
		public static bool GetKeyUp(KeyCode key) => s_keysUp.Contains(key) || (key == KeyCode.Mouse0 && s_pointerReleasedThisFrame);
		public static bool anyKeyDown => s_keysDown.Count > 0 || s_pointerPressedThisFrame;
		public static bool anyKey => s_keysDown.Count > 0 || s_pointerDown;
	}

	/// <summary>A fixed portrait phone screen.</summary>
	public static class Screen
	{
		public static int width => 1080;
		public static int height => 1920;
		public static float dpi => 420f;
	}
}
