/*
 * Plays sounds through two AudioSources on its own object: one plays one-shot effects looked up by
 * clip name, the other loops the rolling clip at a volume the caller passes every frame. Clips are
 * indexed by name on first use and the sources are created when first needed, so any public call
 * works before Init. Muting stops both sources. While Time.timeScale is 0, Update pauses whatever
 * is playing and remembers it, then resumes exactly those sources once time runs again.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
	public AudioClip[] clips;
	public string rollingClip = "rolling";

	private Dictionary<string, AudioClip> _clips;
	private AudioSource _eventSource;
	private AudioSource _rollingSource;
	private List<AudioSource> _paused = new List<AudioSource>();
	private bool _mute;

	private static SoundManager _instance;
	public static SoundManager Instance
	{
		get {
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
			}
			return _instance;
		}
	}

	public bool Mute
	{
		get {
			return _mute;
		}
		set {
			_mute = value;
			Sources();
			// Sources comes first so that setting Mute before Init or any sound does not meet null
			// sources.
			_eventSource.mute = _mute;
			_rollingSource.mute = _mute;
			if(_mute){
				_rollingSource.Stop();
			}
		}
	}

	void Awake(){
		DontDestroyOnLoad(this.gameObject);
	}

	public void Init(){
		Debug.Log("SoundManager Init");
		_clips = new Dictionary<string, AudioClip>();
		if(clips != null){
			foreach(AudioClip clip in clips){
				if(clip != null){
					// Two clips with the same name leave only the later one.
					_clips[clip.name] = clip;
				}
			}
		}
		Sources();
	}

	private void Sources(){
		if(_eventSource == null){
			_eventSource = GetComponent<AudioSource>();
			if(_eventSource == null){
				_eventSource = gameObject.AddComponent<AudioSource>();
			}
			_eventSource.loop = false;
			_eventSource.mute = _mute;
		}
		if(_rollingSource == null){
			// This source is always added, never fetched, because GetComponent would return the
			// event source.
			_rollingSource = gameObject.AddComponent<AudioSource>();
			_rollingSource.loop = true;
			_rollingSource.mute = _mute;
		}
	}

	private AudioClip GetClip(string name){
		if(_clips == null){
			Init();
		}
		AudioClip clip;
		_clips.TryGetValue(name, out clip);
		return clip;
	}

	public void EventCall(string name, float volume = 1f){
		if(_mute){
			return;
		}
		AudioClip clip = GetClip(name);
		if(clip == null){
			Debug.Log("SoundManager no clip " + name);
			return;
		}
		Sources();
		_eventSource.PlayOneShot(clip, volume);
	}

	public void PlayerMove(float volume){
		Sources();
		if(volume <= 0f || _mute){
			// Dropping it from _paused keeps Update from resuming a roll that was stopped during a
			// pause.
			_paused.Remove(_rollingSource);
			_rollingSource.Stop();
			return;
		}
		_rollingSource.volume = volume;
		// A paused roll is not restarted from the beginning here; Update resumes it where it
		// stopped.
		if(!_rollingSource.isPlaying && !_paused.Contains(_rollingSource)){
			AudioClip clip = GetClip(rollingClip);
			if(clip != null){
				_rollingSource.clip = clip;
				_rollingSource.Play();
			}
		}
	}

	public void Reset(){
		Sources();
		_eventSource.Stop();
		_rollingSource.Stop();
		_paused.Clear();
	}

	public void ClearPaused(){
		_paused.Clear();
	}

	void Update(){
		if(_eventSource == null){
			return;
		}
		if(Time.timeScale == 0f){
			PauseSource(_eventSource);
			PauseSource(_rollingSource);
		}else if(_paused.Count > 0){
			foreach(AudioSource source in _paused){
				source.UnPause();
			}
			_paused.Clear();
		}
	}

	private void PauseSource(AudioSource source){
		if(source.isPlaying){
			source.Pause();
			_paused.Add(source);
		}
	}
}
