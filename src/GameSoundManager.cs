/*
 * Plays music and sound effects through GameSound wrappers, each owning one AudioSource. A
 * GameSound handles delayed start, fades and its own cleanup. When playback ends, it either
 * destroys itself or resets to an idle, inactive state with no clip. The GameSoundManager
 * singleton loads clips from an asset model and keeps two long-lived players for music and UI
 * sounds. Effects run through capped per-name pools or through temporary objects that destroy
 * themselves. Music changes crossfade by fading out the old player while a new one fades in.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSound : MonoBehaviour
{
    AudioSource _pAudioSource;
    public AudioSource Player { get { return _pAudioSource; } }
    /// <summary>
    /// Fade flags. Update changes the volume by 1 per second, so a full fade takes one second.
    /// </summary>
    bool m_bFadeOut = false;
    bool m_bFadeIn = false;
    private bool m_bDestroy;
    /// <summary>
    /// Set while a delayed start is pending. Stop then leaves the player alone even though the
    /// source reports not playing.
    /// </summary>
    private bool m_bDelay;

    void Awake()
    {
        _pAudioSource = gameObject.AddComponent<AudioSource>();
    }
    void OnDestroy()
    {
        CancelInvoke();
    }

    void Update()
    {
        if (m_bFadeOut)
        {
            _pAudioSource.volume -= Time.deltaTime;
            if (_pAudioSource.volume <= 0)
            {
                Stop();
                return;
            }
        }
        else if (m_bFadeIn)
        {
            _pAudioSource.volume += Time.deltaTime;
            if (_pAudioSource.volume >= 1)
            {
                m_bFadeIn = false;
            }
        }
        // A set clip that is no longer playing means playback finished (or is waiting on a delay),
        // so Stop recycles or destroys the player.
        if (!_pAudioSource.isPlaying && _pAudioSource.clip != null)
        {
            Stop();
        }

    }

    public void Play(AudioClip clip, float volume, bool loop)
    {
        if (clip)
        {
            _pAudioSource.clip = clip;
            _pAudioSource.volume = volume;
            _pAudioSource.loop = loop;
            _pAudioSource.Play();
        }
    }
    public void Play(AudioClip clip, float volume, bool loop, float delay)
    {
        if (clip)
        {
            _pAudioSource.clip = clip;
            _pAudioSource.volume = volume;
            _pAudioSource.loop = loop;
            // Delays under 0.05 s play at once instead of through Invoke.
            if (delay < 0.05f)
            {
                _Play();
            }
            else
            {
                m_bDelay = true;
                Invoke("_Play", delay);
            }
        }
    }

    void _Play()
    {
        m_bDelay = false;
        _pAudioSource.Play();
    }

    public void Stop()
    {
        // Players flagged by SetDestroy remove their whole object. The others go idle: the name is
        // reset, the clip is cleared and the object deactivated. The cleared clip is what PlaySE
        // looks for to spot a reusable player.
        if (m_bDestroy)
            Destroy(this.gameObject);
        else if (!m_bDelay)
        {
            m_bDelay = false;
            gameObject.name = "SE";
            _pAudioSource.Stop();
            _pAudioSource.clip = null;
            this.gameObject.SetActive(false);
        }
    }

    public void FadeOut()
    {
        m_bFadeOut = true;
    }

    public void FadeIn()
    {
        m_bFadeIn = true;
    }

    public void SetDestroy(bool is_destroy)
    {
        m_bDestroy = is_destroy;
    }
}

public class GameSoundManager : MonoBehaviour
{
    private GameSound _pBGMPlayer = null;
    private GameSound _pUISEPlayer = null;
    public bool	_bMusicMuted = false;
    public bool	_bSoundMuted = false;
    ABAssetModel _assetModel = null;
    public ABAssetModel assetModel
    {
        get
        {
            // Borrows the main controller's asset model when one is tagged in the scene. Otherwise
            // the manager creates its own and flags it for unloading in OnDestroy.
            if (_assetModel == null && GameObject.FindGameObjectWithTag("main_control"))
            {
                _assetModel = GameObject.FindGameObjectWithTag("main_control").GetComponent<TELRIRELMainController>().AssetModelObj;
            }
            if (_assetModel == null)
            {
                needUnloadAsset = true;
                _assetModel = new ABAssetModel();
            }
            return _assetModel;
        }
        set
        {
            _assetModel = value;
        }
    }
    private static GameSoundManager _pInstance = null;
    public static GameSoundManager Instance
    {
        get
        {
            // The manager is created on first access, so Awake and its two players exist before
            // any call uses them.
            if (_pInstance == null)
            {
                GameObject go = new GameObject("GameSoundManager");
                _pInstance = go.AddComponent<GameSoundManager>();
            }
            return _pInstance;
        }
    }

    List<GameObject> _liAudio = new List<GameObject>();
    int _iMaxDuplicate = 5;

    void Awake()
    {
        GameObject goBGM = new GameObject("BGM");
        _pBGMPlayer = goBGM.AddComponent<GameSound>();
        goBGM.transform.localPosition = Vector3.zero;

        GameObject goUI = new GameObject("UISE");
        _pUISEPlayer = goUI.AddComponent<GameSound>();
        goUI.transform.localPosition = Vector3.zero;
    }
    void OnDestroy()
    {
        _liAudio.Clear();
        foreach (List<GameObject> li in m_mapSE.Values)
        {
            li.Clear();
        }
        m_mapSE.Clear();
        // needUnloadAsset is checked first, so the getter runs here only when the manager made its
        // own asset model.
        if (needUnloadAsset && assetModel.CachedAssetMap.Count > 0)
        {
            assetModel.UnloadAllAsset(true);
        }
        MRelease.ClearAllObjectPoint(this);
        
    }
    void OnLevelWasLoaded()
    {
        // Cleared on each scene load so the next access looks up the new scene's main controller.
        _assetModel = null;
    }
    public void Register(GameObject se)
    {
        for(int i = 0 ; i != _liAudio.Count ; ++i)
        {
            // Slots whose objects were destroyed compare equal to null in Unity and are reused
            // before the list grows.
            if(_liAudio[i] == null)
            {
                _liAudio[i] = se;
                return;
            }
        }
        _liAudio.Add(se);
    }
    
    public void PlayBGM(string name, bool loop = true)
    {
        string path = "Sound/bgm/" + name;
        AudioClip clip = assetModel.GetAsset(path) as AudioClip;
        if (clip == null || _bMusicMuted)
            return;

        _pBGMPlayer.gameObject.SetActive(true);

        if (_pBGMPlayer.Player.isPlaying)
        {
            // The same track already playing is left alone. Any other track crossfades: the old
            // player fades out while a new player starts at volume 0 and fades in.
            if (_pBGMPlayer.Player.clip.name == name)
            {
                return;
            }
            _pBGMPlayer.FadeOut();
            GameObject goBGM = new GameObject("BGM");
            _pBGMPlayer = goBGM.AddComponent<GameSound>();
            _pBGMPlayer.Play(clip, 0, loop);
            _pBGMPlayer.FadeIn();
            goBGM.transform.localPosition = Vector3.zero;
        }
        else
        {
            _pBGMPlayer.Play(clip, 1, loop);
        }
    }

    public void StopBGM()
    {
        _pBGMPlayer.Stop();
    }

    public GameSound PlayUISE(string name, bool loop = false)
    {
        string path = "Sound/SE/" + name;
        AudioClip clip = assetModel.GetAsset(path) as AudioClip;
        if (clip == null || _bSoundMuted) return null;

        _pUISEPlayer.gameObject.SetActive(true);
        _pUISEPlayer.Play(clip, 1, loop);
        return _pUISEPlayer;
    }

    public GameSound PlayUISE(AudioClip soundClip, bool loop = false)
    {
        AudioClip clip = soundClip;
        if (clip == null || _bSoundMuted) return null;

        _pUISEPlayer.gameObject.SetActive(true);
        _pUISEPlayer.Play(clip, 1, loop);
        return _pUISEPlayer;
    }

    public void Play(GameSound player, string name, bool loop = false, bool force=false)
    {
        if (player == null || _bSoundMuted) return;

		AudioClip clip = assetModel.GetAsset(name) as AudioClip;
		if (clip == null) return;
		
		player.gameObject.SetActive(true);
        if(force)
        {
            player.Play(clip, GameAudioManager.SoundVolume, loop);
            // Renamed to the clip name so that _CheckList can count this player among copies of
            // the same sound.
            player.gameObject.name = clip.name;
        }
        else
        {
            int count = _CheckList(clip.name);
            if(count < _iMaxDuplicate)
            {
                // Copies are capped at five and staggered. Example: two copies started within the
                // last 0.2 s give a delay of 0.1 s, and five or more drop the sound.
                player.Play(clip, GameAudioManager.SoundVolume, loop, 0.05f * count);
                player.gameObject.name = clip.name;
            }
        }
    }

    public void PlayOneShot(string name, Vector3? pos = null)
    {
        AudioClip clip = assetModel.GetAsset(name) as AudioClip;
        if (clip == null || _bSoundMuted) return;
        GameObject go = new GameObject("SE");
        go.transform.localPosition = pos.HasValue ? pos.Value : Vector3.zero;
        GameSound player = go.AddComponent<GameSound>();
        player.Play(clip, 1, false);
        // The temporary object destroys itself once the clip finishes.
        player.SetDestroy(true);
    }

    int _CheckList(string name)
    {
        int currCount = 0;
        foreach(GameObject go in _liAudio)
        {
            if (go == null || !go.activeSelf || go.name != name)
                continue;
            AudioSource audio = go.GetComponent<GameSound>().Player;
            if (audio.clip == null)
                continue;
            // Only copies within 0.2 s of their start count as overlapping. The count stops at one
            // past the cap.
            if(audio.time < 0.2f)
            {
                if(++currCount > _iMaxDuplicate)
                {
                    break;
                }
            }
        }

        return currCount;
    }

    /// <summary>
    /// Per-name pool for PlaySE. The cap of 1 keeps a single player per sound name, which is
    /// restarted or reused.
    /// </summary>
    int m_iMaxSE = 1;
    Dictionary<string, List<GameObject>> m_mapSE = new Dictionary<string, List<GameObject>>();
    bool needUnloadAsset = false;
    public void PlaySE(string name, float fDelay = 0f)
    {
        if (Instance._bSoundMuted)
            return;
        List<GameObject> objs = null;
        // Pools below the cap grow. Full pools reuse an idle player (one with no clip); failing
        // that, they restart the player furthest into its clip.
        if (m_mapSE.TryGetValue(name, out objs))
        {
            if (objs.Count < m_iMaxSE)
            {
                //InstantiateSE
                GameObject objAudio = new GameObject(name);
                GameSound gsAudio = objAudio.AddComponent<GameSound>();
                if (gsAudio != null)
                {
                    objAudio.transform.parent = this.gameObject.transform;
                    AudioClip clip = assetModel.GetAsset(name) as AudioClip;
                    if (clip != null)
                    {
                        gsAudio.Play(clip, 1, false, fDelay);
                        objs.Add(objAudio);
                    }
                    else
                    {
                        Destroy(objAudio);
                    }
                }
            }
            else
            {
                //FindPausedSE
                GameSound gs = null;
                foreach (GameObject objAudio in objs)
                {
                    GameSound gsAudio = objAudio.GetComponent<GameSound>();
                    if (gsAudio != null)
                    {
                        if (gsAudio.Player.clip == null)
                        {
                            AudioClip clip = assetModel.GetAsset(name) as AudioClip;
                            if (clip != null)
                            {
                                gsAudio.gameObject.SetActive(true);
                                gsAudio.Play(clip, 1, false, fDelay);
                            }
                            // An idle player was reused, so gs is cleared to keep the fallback
                            // below from restarting a second one.
                            gs = null;
                            break;
                        }
                        else
                        {
                            if (gs != null)
                            {
                                // Keeps the player with the larger playback time, so the copy
                                // closest to finishing is the one cut off.
                                if (gs.Player.time < gsAudio.Player.time)
                                    gs = gsAudio;
                            }
                            else
                                gs = gsAudio;
                        }
                    }
                }
                if (gs != null)
                {
                    AudioClip clip = assetModel.GetAsset(name) as AudioClip;
                    if (clip != null)
                    {
                        gs.gameObject.SetActive(true);
                        gs.Play(clip, 1, false, fDelay);
                    }
                }
            }
        }
        else
        {
            objs = new List<GameObject>();
            GameObject objAudio = new GameObject(name);
            GameSound gsAudio = objAudio.AddComponent<GameSound>();
            if (gsAudio != null)
            {
                objAudio.transform.parent = this.gameObject.transform;
                AudioClip clip = assetModel.GetAsset(name) as AudioClip;
                if (clip != null)
                {
                    gsAudio.Play(clip, 1, false, fDelay);
                    objs.Add(objAudio);
                    // The pool is registered only once a clip loads. A missing clip leaves no
                    // entry, so the next call tries again.
                    m_mapSE.Add(name, objs);
                }
                else
                {
                    Destroy(objAudio);
                }
            }
            else
            {
                Destroy(objAudio);
            }
        }
    }

    public float PlayTalkshow(string name, Vector3 pos, GameObject se)
    {
        AudioClip clip = assetModel.GetAsset(name) as AudioClip;
        if (clip == null || _bSoundMuted || se == null)
            return 0;

        se.SetActive(true);
        se.transform.localPosition = pos;
        // Reuses a GameSound already on the object, or adds one. The object is destroyed when
        // playback ends.
        GameSound player =(se.GetComponent<GameSound>())?se.GetComponent<GameSound>(): se.AddComponent<GameSound>();
        player.Play(clip, 1, false);
        player.SetDestroy(true);
        // Clip length in seconds, so the caller can time what follows. 0 means nothing played.
        return clip.length;
    }
}
