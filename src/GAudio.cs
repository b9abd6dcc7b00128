/*
 * Manages game audio through a single hidden GameObject that is created on the first static call
 * and kept across scene loads. Background music uses one AudioSource, which either loops or
 * repeats a set number of times before a callback, and can fade out. Sound effects take
 * AudioSources from a pool that Update refills as they finish. Clips are loaded from Resources by
 * key and cached, with at most ten kept and the least recently used evicted first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GAudio : MonoBehaviour {
        
	//**********************************
	//Inner data
	//**********************************
	private Hashtable clipPoolTable;
	/// <summary>
	/// Orders the cache keys from least to most recently used; getClip keeps this list in step with
	/// clipPoolTable.
	/// </summary>
	private ArrayList clipPoolKeyList;

	private AudioSource bgmSource;
	private string bgmPlaying;

	private ArrayList sfxPoolList;
	private ArrayList sfxPlayingList;

	/// <summary>
	/// Maps each looping key to its source, while sfxLoopList holds the same keys in order; each
	/// key loops on at most one source.
	/// </summary>
	private Hashtable sfxLoopTable;
	private ArrayList sfxLoopList;

	/// <summary>
	/// Maps a key to the real time at which the cooldown overload last played it.
	/// </summary>
	private Hashtable sfxCoolDownTable;
        
	private float fadeOutTime;
	private float fadeOutTimeCount;

	private GameObject bgmListener;
	private string bgmCallback;
	private int bgmPlayCount;
        
	private float bgmVolume;
	private float sfxVolume;


	//**********************************
	//Public method
	//**********************************
	public static void preloadClip(string key) {
		_audio().getClip(key);
	}

	public static bool isBGMPlaying(string key = null) {
		if(key == null) {
			return _audio().bgmSource.isPlaying;
		}
		else {
			if(key == _audio().bgmPlaying) {
				return _audio().bgmSource.isPlaying;
			}
		}
		return false;
	}

	public static void playBGM(string key) {
		_audio().bgmSource.Stop();
		_audio().bgmSource.clip = _audio().getClip(key);
		_audio().bgmSource.volume = _audio().bgmVolume;
		_audio().bgmSource.loop = true;
		_audio().bgmSource.Play();
		_audio().bgmPlaying = key;
		_audio().fadeOutTime = 0;
	}
        
	/// <summary>
	/// With loop off, Update replays the clip until times plays have ended: times 3 plays it three
	/// times and then calls callback on listener.
	/// </summary>
	public static void playBGM(string key, int times, GameObject listener, string callback) {
		_audio().bgmPlayCount = times;
		_audio().bgmListener = listener;
		_audio().bgmCallback = callback;
		_audio().bgmSource.Stop();
		_audio().bgmSource.clip = _audio().getClip(key);
		_audio().bgmSource.volume = _audio().bgmVolume;
		_audio().bgmSource.loop = false;
		_audio().bgmSource.Play();
		_audio().bgmPlaying = key;
		_audio().fadeOutTime = 0;
	}        
        
	/// <summary>
	/// An immediate stop also zeroes bgmPlayCount, so no end callback is sent; a positive fadeTime
	/// only starts the fade that Update runs.
	/// </summary>
	public static void stopBGM(float fadeTime = 0) {
		if(fadeTime <= 0) {
			_audio().bgmSource.Stop();
			_audio().bgmSource.clip = null;
			_audio().fadeOutTime = 0;
			_audio().bgmPlaying = null;
			_audio().bgmPlayCount = 0;
			_audio().bgmListener = null;
		}
		else {
			_audio().musicFadeOut(fadeTime);
		}
	}
        
	public static void playSFX(string key, bool loop = false) {
		// A key that is already looping is ignored, so repeated calls do not stack sources.
		if(loop && _audio().sfxLoopTable.Contains(key)) return;

		AudioSource source = _audio().getSFXSource();
		source.clip = _audio().getClip(key);
		source.volume = _audio().sfxVolume;
		source.loop = loop;
		if(loop) {
			_audio().sfxLoopTable.Add(key, source);
			_audio().sfxLoopList.Add(key);
		}
		source.Play();
	}

	public static void playSFX(AudioClip clip) {
		AudioSource source = _audio().getSFXSource();
		source.clip = clip;
		source.volume = _audio().sfxVolume;
		source.Play();
	}

	public static void playSFX(string key, float cd) {
		float now = Time.realtimeSinceStartup;
		if(_audio().sfxCoolDownTable.Contains(key)) {
			float lastPlayed = (float) _audio().sfxCoolDownTable[key];
			// The first call for a key always plays; later calls play only once cd seconds of real
			// time have passed since the last accepted play.
			if(now - lastPlayed >= cd) {
				_audio().sfxCoolDownTable[key] = now;
				playSFX(key, false);
			}
		}
		else {
			_audio().sfxCoolDownTable.Add(key, now);
			playSFX(key, false);
		}  
	}

	public static void stopLoopSFX(string key) {
		AudioSource source = (AudioSource) _audio().sfxLoopTable[key];
		if(source != null) {
			source.Stop();
			source.clip = null;
			source.loop = false;
			_audio().sfxPlayingList.Remove(source);
			_audio().sfxLoopTable.Remove(key);
			_audio().sfxLoopList.Remove(key);
			// Looping sources never stop on their own, so this is the only place they return to
			// the pool.
			_audio().sfxPoolList.Add(source);
		}
	}

	public static void stopAllLoopSFX() {
		while(_audio().sfxLoopList.Count > 0) {
			// Each call removes the head of sfxLoopList, which drains the list.
			stopLoopSFX((string) _audio().sfxLoopList[0]);
		}
	}
        
	public static void setBGMVolume(float volume) {
		_audio().bgmVolume = volume;
		_audio().bgmSource.volume = volume;
	}

	public static void setSFXVolume(float volume) {
		_audio().sfxVolume = volume;
		// Only sources that are playing are updated; pooled sources take sfxVolume when playSFX
		// next uses them.
		for(int i = 0; i < _audio().sfxPlayingList.Count; i++) {
			AudioSource source = (AudioSource) _audio().sfxPlayingList[i];
			source.volume = volume;
		}
	}
        
        
	//**********************************
	//System
	//**********************************
	static GAudio manager;
	static GAudio _audio() {
		if(manager == null) {
			GameObject obj = new GameObject("_GAudioManager");
			manager = (obj.AddComponent("GAudio") as GAudio);
			manager.init();
			DontDestroyOnLoad(obj);
		}
		return manager;
	}

	private void init() {
		clipPoolTable = new Hashtable();
		clipPoolKeyList = new ArrayList();

		//bgm source
		bgmSource = createSource();
		bgmSource.loop = true;
		bgmPlaying = null;

		bgmVolume = 1;
		bgmSource.volume = bgmVolume;

		//sfx sources
		sfxVolume = 1;

		sfxPoolList = new ArrayList();
		sfxPlayingList = new ArrayList();
		for(int i = 0; i < 10; i++) {
			AudioSource source = createSource();
			source.loop = false;
			source.volume = sfxVolume;
			sfxPoolList.Add(source);
		}

		sfxLoopTable = new Hashtable();
		sfxLoopList = new ArrayList();

		fadeOutTime = 0;

		sfxCoolDownTable = new Hashtable();
	}

	// Update is called once per frame
	void Update () {
		//stop sfx src when finished
		for(int i = 0; i < sfxPlayingList.Count; i++) {
			// Finished sources are reset and returned to the pool. i steps back because Remove
			// shifts the next entry into the current index.
			AudioSource source = (AudioSource) sfxPlayingList[i];
			if(!source.isPlaying) {
				source.clip = null;
				source.loop = false;
				sfxPlayingList.Remove(source);
				sfxPoolList.Add(source);
				i --;
			}
		}

		//bgm fade out
		if(fadeOutTime > 0) {
			fadeOutTimeCount -= Time.deltaTime;
			if(fadeOutTimeCount <= 0) {
				fadeOutTimeCount = 0;
			}
			// Volume scales with the time left: with fadeTime 2 and 0.5 seconds gone, it is 1.5 /
			// 2, which is 75% of bgmVolume.
			bgmSource.volume = bgmVolume * fadeOutTimeCount / fadeOutTime;

			if(fadeOutTimeCount == 0) {
				bgmSource.Stop();
				bgmSource.clip = null;
				fadeOutTime = 0;
				fadeOutTimeCount = 0;
				bgmPlaying = null;
				bgmPlayCount = 0;
				bgmListener = null;
			}
		}
                
		//bgm play count not be 0
		if(!bgmSource.isPlaying && bgmPlayCount > 0) {
			bgmPlayCount --;
			if(bgmPlayCount > 0) {
				bgmSource.Play();
			}
			else {
				// The listener and callback are cleared before sending, so a callback that starts
				// new music with its own listener is not overwritten afterwards.
				GameObject listenerCache = bgmListener;
				string callbackCache = bgmCallback;
				bgmListener = null;
				bgmCallback = null;

				if(listenerCache != null) {
					listenerCache.SendMessage(callbackCache, null, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	void musicFadeOut(float time) {
		fadeOutTime = time;
		fadeOutTimeCount = fadeOutTime;
	}

	AudioClip getClip(string key) {
		if(clipPoolTable.Contains(key)) {
			clipPoolKeyList.Remove(key);
			clipPoolKeyList.Add(key);
			return (AudioClip) clipPoolTable[key];
		}
		else {
			AudioClip clip = Resources.Load(key) as AudioClip;
			clipPoolTable.Add(key, clip);
			clipPoolKeyList.Add(key);

			if(clipPoolKeyList.Count > 10) {
				string keyOld = (string) clipPoolKeyList[0];
				clipPoolKeyList.RemoveAt(0);
				clipPoolTable.Remove(keyOld);
			}
			
			return clip;
		}
	}

	AudioSource getSFXSource() {
		AudioSource source = null;

		if(sfxPoolList.Count > 0) {
			source = (AudioSource) sfxPoolList[0];
			sfxPoolList.RemoveAt(0);
		}
		else {
			source = createSource();
			source.loop = false;
		}

		sfxPlayingList.Add(source);

		return source;
	}

	AudioSource createSource() {
		GameObject obj = new GameObject("AudioSource");
		obj.transform.parent = transform;
		return obj.AddComponent("AudioSource") as AudioSource;
	}
}
