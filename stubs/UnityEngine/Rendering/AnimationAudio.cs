// Stand-in for Unity's Animator, Animation and AudioSource (engine): they keep what they were told (parameters, the state played, the clip) and play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		/// <summary>Name of the last state asked for with Play.</summary>
		public string currentState { get; private set; }

		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
		public void Play(string stateName) { currentState = stateName; }
	}

	public class Animation : Behaviour
	{
		public bool isPlaying { get; private set; }

		public bool Play() { isPlaying = true; return true; }
		public void Rewind() { }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
	}
}
