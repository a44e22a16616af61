/*
 * Static audio front end that lazily creates a persistent manager object holding one sound source
 * and one music source, with both volumes kept in PlayerPrefs. Play calls store loop and pitch in
 * static fields and request the clip from ABAssetModel with a callback that applies those fields
 * and starts playback. FadeIn, FadeOut and FadeTo set the fade kind, an absolute end time and
 * m_FadePack. Update then scales the music volume every frame and, when time runs out, stops the
 * music, finishes the fade-in, or starts the queued clip's fade-in. Extra GameAudioPlayer
 * components added through AddAudioPlayer are tracked so mute and unmute reach them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameAudioManager : MonoBehaviour
{
	/// <summary>
	/// undefined means no fade is running; Update checks this first.
	/// </summary>
	private enum FadeType
	{
		undefined = -1,
		FadeIn,
		FadeOut,
		FadeTo,
	}

	/// <summary>
	/// duration is the divisor Update uses for the volume ratio; clipName, loop and pitch are read
	/// only when a FadeTo hands over to FadeIn.
	/// </summary>
	private class FadePack
	{
		public string clipName;
		public bool loop;
		public float duration = 1.0f;
		public float pitch = 1.0f;
		
		public FadePack()
		{
			Default();
		}
		
		public void Default()
		{
			duration = 1.0f;
			clipName = null;
			loop = false;
			pitch = 1.0f;
		}
	}
	
	#region Static
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy; the Instance getter relies on AddComponent running
	/// Awake to fill it.
	/// </summary>
	private static GameAudioManager m_Instance;
	
	/// <summary>
	/// Set before the clip arrives; MusicAssetCallBack ignores any clip whose name differs, so an
	/// older request that finishes late does not replace newer music.
	/// </summary>
	public static string PlayingMusicName = string.Empty;

	private static GameObject m_ManagerObject = null;
	private static AudioListener m_Listener = null;
	private static ABAssetModel m_AssetModel = new ABAssetModel();
	
	private static float m_SoundVolume = 1.0f;
	private static string m_SoundKey = "CGameSound";
	private static GameObject m_SoundPlayer = null;
	/// <summary>
	/// Marks that the saved value has been read, so PlayerPrefs is read at most once.
	/// </summary>
	private static bool m_SLoaded = false;
	private static float m_SoundPitch = 1.0f;
	/// <summary>
	/// Pending settings shared by every sound request; a later call made before the callback runs
	/// overwrites them.
	/// </summary>
	private static bool m_SoundLoop = false;
	/// <summary>
	/// Each requested name is stored once.
	/// </summary>
	private static List<string> m_SoundClipNames = new List<string>();
	
	private static float m_MusicVolume = 1.0f;
	private static string m_MusicKey = "CGameMusic";
	private static GameObject m_MusicPlayer = null;
	private static bool m_MLoaded = false;
	private static float m_MusicPitch = 1.0f;
	private static bool m_MusicLoop = false;
	private static List<string> m_MusicClipNames = new List<string>();
	
	private static FadeType m_Fading = FadeType.undefined;
	/// <summary>
	/// Absolute Time.time at which the current fade ends.
	/// </summary>
	private static float m_FadeTime = 0.0f;
	private static float m_FadeDuration = 0.0f;
	private static FadePack m_FadePack = new FadePack();
	
	private static List<GameAudioPlayer> m_AudioPlayerList = new List<GameAudioPlayer>();

	private void Awake()
	{
		m_Instance = this;
		m_ManagerObject = this.gameObject;
		_AdjustListeners();
	}

	private void OnDestroy()
	{
		// Players from AddAudioPlayer sit on the manager object, so destroying their gameObject
		// destroys the manager object too.
		if(m_SoundPlayer)
			Destroy(m_SoundPlayer);
		m_SoundPlayer = null;
		if(m_MusicPlayer)
			Destroy(m_MusicPlayer);
		m_MusicPlayer = null;
		foreach(GameAudioPlayer p in m_AudioPlayerList)
			Destroy(p.gameObject);
		m_Instance = null;

		MRelease.ClearAllObjectPoint(this);
	}

	public static GameAudioPlayer AddAudioPlayer()
	{
		// Instance creates the manager on first use; null means no instance could be obtained.
		if(Instance == null)
			return null;
		
		GameAudioPlayer ap = m_ManagerObject.AddComponent<GameAudioPlayer>();
		m_AudioPlayerList.Add(ap);
		// The new player starts at the current sound volume and is tracked so mute and unmute
		// reach it.
		ap.Volume = SoundVolume;
		return ap;
	}

	public static void RemoveAudioPlayer(GameAudioPlayer ap)
	{
		if(ap == null)
			return;
		
		m_AudioPlayerList.Remove(ap);
		Destroy(ap);
	}

	/*		Sound		*/

	public static bool SoundMuted
	{
		get { return SoundVolume == 0f; }
	}

	public static void MuteSound()
	{
		// Goes through the property, which clamps the value, updates the sound source and saves it
		// to PlayerPrefs.
		SoundVolume = 0f;
		foreach(GameAudioPlayer ap in m_AudioPlayerList)
			ap.Volume = 0f;
	}

	public static void UnMuteSound()
	{
		// Unmuting always restores full volume, not the earlier level.
		SoundVolume = 1f;
		foreach(GameAudioPlayer ap in m_AudioPlayerList)
			ap.Volume = 1f;
	}

	public static void PlaySound(string clipName)
	{
		PlaySound(clipName, 1f);
	}
	public static void PlayMultiSound(string clipName)
	{
		PlayMultiSound(clipName, 1f);
	}
	
	public static void PlaySound(string clipName, float pitch)
	{
		if(string.IsNullOrEmpty(clipName))
			return;
		
		if(SoundAudio != null && _IsAvailable())
		{
			if(!m_SoundClipNames.Contains(clipName))
				m_SoundClipNames.Add(clipName);
			m_SoundLoop = false;
			m_SoundPitch = pitch;
			// Playback happens in SoundAssetCallBack, which reads m_SoundLoop and m_SoundPitch at
			// that time.
			m_AssetModel.GetAsset(clipName, SoundAssetCallBack);
		}
	}

	public static void PlayMultiSound(string clipName, float pitch)
	{
		if(string.IsNullOrEmpty(clipName))
			return;
		
		if(SoundAudio != null && _IsAvailable())
		{
			if(!m_SoundClipNames.Contains(clipName))
				m_SoundClipNames.Add(clipName);
			m_SoundLoop = false;
			m_SoundPitch = pitch;
			// The callback plays the clip on a one-shot source at the origin, so it does not
			// replace the clip on the shared sound source.
			m_AssetModel.GetAsset(clipName, MultiSoundAssetCallBack);
		}
	}
	
	public static void PlaySound(string clipName, bool loop)
	{
		if(string.IsNullOrEmpty(clipName))
			return;
		
		if(SoundAudio != null && _IsAvailable())
		{
			if(!m_SoundClipNames.Contains(clipName))
				m_SoundClipNames.Add(clipName);
			m_SoundLoop = loop;
			m_SoundPitch = 1.0f;
			m_AssetModel.GetAsset(clipName, SoundAssetCallBack);
		}
	}

	public static void StopSound()
	{
		if(SoundAudio)
			SoundAudio.Stop();
	}

	private static void SoundAssetCallBack(UnityEngine.Object asset)
	{
		AudioClip clip = asset as AudioClip;
		// A missing or non-audio asset is ignored.
		if(clip == null)
			return;
		
		AudioSource audioSource = SoundAudio;
		audioSource.pitch = m_SoundPitch;
		audioSource.volume = SoundVolume;
		audioSource.loop = m_SoundLoop;
		audioSource.volume = SoundVolume;
		audioSource.clip = clip;
		audioSource.Play();
	}
	private static void MultiSoundAssetCallBack(UnityEngine.Object asset)
	{
		AudioClip clip = asset as AudioClip;
		if(clip == null)
			return;
		
		AudioSource.PlayClipAtPoint(clip, Vector3.zero, SoundVolume);
	}
	
	public static void UnloadSoundAssets()
	{
		SoundAudio.clip = null;
	}

	/*		Music		*/
	
	public static bool MusicMuted
	{
		get { return MusicVolume == 0f; }
		// Unmuting sets volume 1, not the earlier level.
		set { MusicVolume = value ? 0f : 1f; }
	}
	
	public static void StopMusic()
	{
		if (MusicAudio)
		{
			MusicAudio.Stop();
			PlayingMusicName = string.Empty;
		}
	}

	public static void PauseMusic()
	{
		if (MusicAudio)
			MusicAudio.Pause();
	}

	public static void PlayMusic(string fileName)
	{
		PlayMusic(fileName, true, 1f);
	}

	public static void PlayMusic(string fileName, bool loop)
	{
		PlayMusic(fileName, loop, 1f);
	}
	
	public static void PlayMusic(string fileName, bool loop, float pitch)
	{
		char[] sp = new char[] {'\\', '/'};
		// Only the last path segment becomes the name, e.g. "bgm/battle/boss" gives "boss"; the
		// full path is still passed to GetAsset. "" or "/" leaves no name and returns.
		string[] sn = fileName.Split(sp, StringSplitOptions.RemoveEmptyEntries);
		string name = sn.Length > 0 ? sn[sn.Length - 1] : string.Empty;
		if(string.IsNullOrEmpty(name))
			return;
		
		if(MusicAudio != null && _IsAvailable())
		{
			if(!m_MusicClipNames.Contains(name))
				m_MusicClipNames.Add(name);
			PlayingMusicName = name;
			m_MusicPitch = pitch;
			m_MusicLoop = loop;
			m_AssetModel.GetAsset(fileName, MusicAssetCallBack);
		}
	}

	private static void MusicAssetCallBack(UnityEngine.Object asset)
	{
		AudioClip clip = asset as AudioClip;
		if(clip == null || clip.name != PlayingMusicName)
			return;
		
		AudioSource audioSource = MusicAudio;
		audioSource.pitch = m_MusicPitch;
		audioSource.loop = m_MusicLoop;
		audioSource.clip = clip;
		audioSource.volume = MusicVolume;
		audioSource.Play();
	}

	/*		FadeMusic		*/
	
	public static void FadeIn(float duration, string clipName)
	{
		FadeIn(duration, clipName, true, 1f);
	}
	
	public static void FadeIn(float duration, string clipName, bool loop)
	{
		FadeIn(duration, clipName, loop, 1f);
	}

	public static void FadeIn(float duration, string clipName, bool loop, float pitch)
	{
		if(string.IsNullOrEmpty(clipName))
			return;
		
		// A non-positive duration plays at once, which also keeps Update from dividing by zero.
		if(duration <= 0f)
		{
			PlayMusic(clipName, loop, pitch);
			return;
		}
		
		if(MusicAudio != null && _IsAvailable())
		{
			if(!m_MusicClipNames.Contains(clipName))
				m_MusicClipNames.Add(clipName);
			// Unlike PlayMusic, the name is stored exactly as given, with no path segments
			// removed.
			PlayingMusicName = clipName;
			m_MusicLoop = loop;
			m_MusicPitch = pitch;
			m_FadeDuration = duration;
			m_AssetModel.GetAsset(clipName, FadeInCallBack);
		}
	}

	private static void FadeInCallBack(UnityEngine.Object asset)
	{
		AudioClip clip = asset as AudioClip;
		if(clip == null)
			return;
		
		AudioSource audioSource = MusicAudio;
		// Restarts from volume 0; Update raises it over the fade.
		audioSource.Stop();
		audioSource.pitch = m_MusicPitch;
		audioSource.loop = m_MusicLoop;
		audioSource.clip = clip;
		audioSource.volume = 0.0f;
		// The fade timer starts when the clip arrives, not when FadeIn is called.
		m_FadeTime = Time.time + m_FadeDuration;
		m_Fading = FadeType.FadeIn;
		m_FadePack.Default();
		m_FadePack.duration = m_FadeDuration;
		audioSource.Play();
	}

	public static void FadeOut(float duration)
	{
		if(MusicAudio != null && _IsAvailable())
		{
			// With no music playing there is nothing to fade, so no state changes.
			if(!MusicAudio.isPlaying)
				return;
			m_FadeTime = duration + Time.time;
			m_Fading = FadeType.FadeOut;
			m_FadePack.Default();
			m_FadePack.duration = duration;
		}
	}

	public static void FadeTo(float duration, string clipName)
	{
		FadeTo(duration, clipName, true, 1f);
	}
	
	public static void FadeTo(float duration, string clipName, bool loop)
	{
		FadeTo(duration, clipName, loop, 1f);
	}
	
	public static void FadeTo(float duration, string clipName, bool loop, float pitch)
	{
		if(string.IsNullOrEmpty(clipName))
			return;
		
		if(MusicAudio != null && _IsAvailable())
		{
			if(!m_MusicClipNames.Contains(clipName))
				m_MusicClipNames.Add(clipName);
			if(!MusicAudio.isPlaying)
			{
				// With nothing playing, FadeTo becomes a plain fade-in.
				FadeIn(duration, clipName, loop, pitch);
				return;
			}
			// Uses the synchronous GetAsset overload; if it yields no clip, no fade starts.
			AudioClip clip = m_AssetModel.GetAsset(clipName) as AudioClip;
			if(clip == null)
				return;
			// The current music fades out over duration, then Update calls FadeIn with the same
			// duration, so the switch takes twice duration.
			m_FadePack.pitch = pitch;
			m_FadePack.loop = loop;
			m_FadePack.clipName = clipName;
			m_FadePack.duration = duration;
			m_FadeTime = duration + Time.time;
			m_Fading = FadeType.FadeTo;
		}
	}

	public static void UnloadMusicAssets()
	{
		m_AssetModel.UnloadAllAsset(false);
		MusicAudio.clip = null;
	}

	private void Update()
	{
		if(m_Fading != FadeType.undefined)
		{		
			if(m_FadeTime > Time.time)
			{
				// Fraction of the fade still left, e.g. duration 2 with 0.5 s left gives 0.25:
				// fade-out sets 0.25 of MusicVolume and fade-in sets 0.75.
				float alpha = (m_FadeTime - Time.time) / m_FadePack.duration;
				if(m_Fading == FadeType.FadeIn)
					alpha = 1f - alpha;
				if(MusicAudio != null)
					MusicAudio.volume = MusicVolume * alpha;
			}
			else
			{
				if(m_Fading == FadeType.FadeIn)
					m_Fading = FadeType.undefined;
				if(m_Fading == FadeType.FadeOut)
				{
					m_Fading = FadeType.undefined;
					// After fading out, the volume is restored so the next play is not silent.
					MusicAudio.Stop();
					PlayingMusicName = string.Empty;
					MusicAudio.volume = MusicVolume;
				}
				else if(m_Fading == FadeType.FadeTo)
				{
					m_Fading = FadeType.undefined;
					FadeIn(m_FadePack.duration, m_FadePack.clipName, m_FadePack.loop, m_FadePack.pitch);
				}
			}
		}

		// A finished non-looping clip clears the current music name.
		if(MusicAudio != null && !MusicAudio.loop && !MusicAudio.isPlaying)
		{
			PlayingMusicName = string.Empty;
		}
	}

	private void _AdjustListeners()
	{
		if(Listener)
		{
		}
		if(SoundAudio)
		{
		}
		if(MusicAudio)
		{
		}
	}

	private static bool _IsAvailable()
	{
		return true;
	}

	/*		Configurations		*/
	public static GameAudioManager Instance
	{
		get
		{
			// Creates a persistent "_CGameAudioManager" object; if a manager object already exists
			// without a live instance, null is returned.
			if(m_Instance == null)
			{
				if (m_ManagerObject == null)
				{
					m_ManagerObject = new GameObject("_CGameAudioManager");
					DontDestroyOnLoad(m_ManagerObject);
					m_ManagerObject.AddComponent<GameAudioManager>();
				}
			}
			return m_Instance;
		}
	}
	
	public static AudioListener Listener
	{
		get
		{
			if (m_Listener == null)
			{
				// Reuses a scene listener and moves the manager to its position; otherwise adds a
				// listener to the manager.
				m_Listener = FindObjectOfType(typeof(AudioListener)) as AudioListener;
				if (m_Listener != null)
				{
					Instance.gameObject.transform.position = m_Listener.transform.position;
				}
				else
					m_Listener = m_Instance.gameObject.AddComponent<AudioListener>();
			}
			return m_Listener;
		}
	}
	
	public static float SoundVolume
	{
		get
		{
			// Reads the saved value once, defaulting to 1.
			if (!m_SLoaded)
			{
				m_SLoaded = true;
				m_SoundVolume = PlayerPrefs.GetFloat(m_SoundKey, 1.0f);
			}
			return m_SoundVolume;
		}
		set
		{
			if (m_SoundVolume == value)
				return;
			m_SLoaded = true;
			// Clamped to 0..1, e.g. 1.5 is stored as 1.
			float v = value;
			if (v < 0f)
				v = 0f;
			if (v > 1f)
				v = 1f;
			m_SoundVolume = v;
			// Touching SoundAudio creates the manager and source if they do not exist yet.
			SoundAudio.volume = m_SoundVolume;
			PlayerPrefs.SetFloat(m_SoundKey, m_SoundVolume);
		}
	}

	private static AudioSource SoundAudio
	{
		get
		{
			if(Instance == null)
				return null;
			// Created on demand as a child of the manager and kept across scene loads.
			if(m_SoundPlayer == null)
			{
				m_SoundPlayer = new GameObject("_ManagerSoundPlayer");
				m_SoundPlayer.transform.parent = Instance.gameObject.transform;
				m_SoundPlayer.transform.localPosition = Vector3.zero;
				m_SoundPlayer.AddComponent<AudioSource>();
				m_SoundPlayer.audio.volume = MusicVolume;
				DontDestroyOnLoad(m_SoundPlayer);
			}
			if(m_SoundPlayer == null)
				return null;
			return m_SoundPlayer.audio;
		}
	}
	
	public static float MusicVolume
	{
		get
		{
			if (!m_MLoaded)
			{
				m_MLoaded = true;
				m_MusicVolume = PlayerPrefs.GetFloat(m_MusicKey, 1.0f);
			}
			return m_MusicVolume;
		}
		set
		{
			if (m_MusicVolume == value)
				return;
			m_MLoaded = true;
			float v = value;
			if (v < 0f)
				v = 0f;
			if (v > 1f)
				v = 1f;
			m_MusicVolume = v;
			MusicAudio.volume = m_MusicVolume;
			PlayerPrefs.SetFloat(m_MusicKey, m_MusicVolume);
		}
	}
	
	private static AudioSource MusicAudio
	{
		get
		{
			if(Instance == null)
				return null;
			if(m_MusicPlayer == null)
			{
				m_MusicPlayer = new GameObject("_ManagerMusicPlayer");
				m_MusicPlayer.transform.parent = Instance.gameObject.transform;
				m_MusicPlayer.transform.localPosition = Vector3.zero;
				m_MusicPlayer.AddComponent<AudioSource>();
				m_MusicPlayer.audio.volume = MusicVolume;
				DontDestroyOnLoad(m_MusicPlayer);
			}
			if(m_MusicPlayer == null)
				return null;
			return m_MusicPlayer.audio;
		}
	}

	private void OnApplicationPause()
	{
		// The setters only call SetFloat, so saving here writes the volumes to disk when the app
		// is paused.
		PlayerPrefs.Save();
	}

	#endregion
}
