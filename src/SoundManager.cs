/*
 * Plays sound effects by id through one shared one-shot AudioSource and a separate looping source,
 * picking a random clip from each id's list. Sounds are set in the inspector and indexed by id in
 * Awake. A per-id counter caps simultaneous plays at four, and each play frees its slot after a
 * fixed 0.4 s whatever the clip length.
 */
using System.Collections;
using System.Collections.Generic;
using ZenleRix;
using UnityEngine;


/// <summary>
/// Inspector entry that maps an id to a volume and its candidate clips.
/// </summary>
[System.Serializable]
public class SoundWithId {
	public SoundId Id;
	public float Volume;
	public List<AudioClip> AudioClips;
}

public class SoundManager : Singleton<SoundManager> {
	[SerializeField]
	private AudioSource _mainAudioSource;

	[SerializeField]
	private AudioSource _loopAudioSource;

	[SerializeField]
	private SoundWithId[] _sounds;

	private int _currentSounds;

	private int _maxSounds = 4;

	private bool _soundEnabled;

	private Dictionary<SoundId, int> _soundCount = new Dictionary<SoundId, int>();

	private Dictionary<SoundId, SoundWithId> _soundsDictionary = new Dictionary<SoundId, SoundWithId>();

	public bool SoundEnabled {
		get { return _soundEnabled; }
		set { _soundEnabled = value; }
	}

	protected override void Awake() {
		base.Awake();

		foreach (SoundWithId soundWithId in _sounds) {
			// Dictionary.Add throws on a duplicate Id, so each id may appear only once in _sounds.
			_soundsDictionary.Add(soundWithId.Id, soundWithId);
		}
	}

	public void PlaySound(SoundId id) {
		if (!SoundEnabled) {
			return;
		}

		if (!_soundCount.ContainsKey(id)) {
			_soundCount[id] = 0;
		}

		// With _maxSounds at 4, a fifth call for the same id within 0.4 s of four earlier plays is
		// dropped. Slots free up as each WaitForSoundToEnd coroutine decrements the count.
		if (_soundCount[id] == _maxSounds) {
			return;
		} else {
			List<AudioClip> chosenASounds = _soundsDictionary[id].AudioClips;
			// Integer Random.Range excludes its upper bound, so any index in the list can be
			// picked.
			int chosenAudioIndex = Random.Range(0, chosenASounds.Count);
			_mainAudioSource.PlayOneShot(chosenASounds[chosenAudioIndex], _soundsDictionary[id].Volume);
			_soundCount[id]++;

			StartCoroutine(WaitForSoundToEnd(id, 0.4f));
		}
	}

	public IEnumerator WaitForSoundToEnd(SoundId id, float length) {
		yield return new WaitForSeconds(length);
		_soundCount[id]--;
	}

	/// <summary>
	/// Replaces whatever the loop source was playing. No per-id cap applies here.
	/// </summary>
	public void PlayLoop(SoundId id) {
		if (!SoundEnabled) {
			return;
		}

		List<AudioClip> chosenASounds = _soundsDictionary[id].AudioClips;
		int chosenAudioIndex = Random.Range(0, chosenASounds.Count);
		_loopAudioSource.clip = chosenASounds[chosenAudioIndex];
		_loopAudioSource.volume = _soundsDictionary[id].Volume;
		_loopAudioSource.Play();
	}

	public void StopLoop() {
		_loopAudioSource.Stop();
		_loopAudioSource.clip = null;
	}
}
