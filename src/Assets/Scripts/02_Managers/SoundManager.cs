/*
 * Plays background music and sound effects. It loads prefabs from Resources, instantiates them
 * under a shared root object, and wraps each AudioSource in a SoundObject that tracks its play
 * state. BGM is kept as one instance per BgmID in a dictionary and reused, while every SFX call
 * creates a new instance in a list that _Update clears once each effect has finished. On/off
 * settings are read from and saved to DataManager, so DataManager.Instance must exist before
 * _Initialize runs. SoundObject infers that a clip has ended when its playback time returns to
 * zero after having advanced.
 */
#define PRINT_LOGS
#define PRINT_ERRORS
#define PRINT_WARNINGS

using UnityEngine;
using System.Collections.Generic;

public class SoundManager : Manager
{
    #region Constant and Structs
    /// <summary>
    /// Size comes after the last real ID, so its value is the number of IDs (1 here); it is not
    /// itself a track.
    /// </summary>
    public enum BgmID
    {
        Main = 0, 

        Size
    }

    /// <summary>
    /// Size equals 9, the number of effect IDs declared above it.
    /// </summary>
    public enum SfxID
    {
        Coffee, 
        SaleCheck, 
        Buy,
        Bite,
        Sparkle, 

        Confirm, 
        Cancel, 
        Error, 
        Swipe, 

        Size
    }

    private const float DEFAULT_VOLUME_BGM = 0.5f;
    private const float DEFAULT_VOLUME_SFX = 0.9f;

    /// <summary>
    /// A prefab path is SOUND_PATH plus the formatted name, e.g. BgmID.Main loads
    /// "Audio/Prefabs/BGM-Main" and SfxID.Buy loads "Audio/Prefabs/SFX-Buy".
    /// </summary>
    private const string SOUND_PATH = "Audio/Prefabs/";
    private const string BGM_FORMAT = "BGM-{0}";
    private const string SFX_FORMAT = "SFX-{0}";
    #endregion

    /// <summary>
    /// Assigned in _Initialize; Instance returns null until then.
    /// </summary>
    private static SoundManager s_instance = null;

    /// <summary>
    /// Parent of every instantiated sound prefab, and holder of the AudioListener added in
    /// _Initialize.
    /// </summary>
    private GameObject m_soundRoot;

    /// <summary>
    /// Holds at most one SoundObject per BGM ID, so repeated PlayBGM calls return the same instance
    /// instead of stacking copies.
    /// </summary>
    private Dictionary<BgmID, SoundObject> m_bgmList;
    /// <summary>
    /// Holds every effect played and not yet removed by _Update or StopAllSFX.
    /// </summary>
    private List<SoundObject> m_sfxList;

    /// <summary>
    /// Loaded from DataManager in _Initialize and changed by ToggleSFX; while false, PlaySFX
    /// creates nothing.
    /// </summary>
    private bool m_isSFXon =true;

    #region Functions
    /// <summary>
    /// Returns a stored track that is playing, and resumes and returns one that is paused. A
    /// stopped track is disposed and reloaded, and a never-started track plays only if the BGM_On
    /// setting is true. Returns null when the prefab or its AudioSource is missing.
    /// </summary>
    public SoundObject PlayBGM(BgmID id)
    {
        SoundObject curr = null;
        m_bgmList.TryGetValue(id, out curr);
        
        if (curr != null)
        {
            if (curr.IsPlaying)
            {
                return curr;
            }
            else if (curr.IsPaused)
            {
                curr.Play();
                return curr;
            }
            else if (curr.IsStopped)
            {
                // The stopped entry must be removed so that the m_bgmList.Add further down can
                // store its replacement under the same key without throwing.
                m_bgmList[id].Dispose();
                m_bgmList.Remove(id);
            }
            else
            {
                if ((bool)DataManager.Instance.Get(DataManager.DataID.BGM_On))
                    curr.Play();
                return curr;
            }
        }

        GameObject manObj = Resources.Load(SOUND_PATH + string.Format(BGM_FORMAT, id.ToString())) as GameObject;

        // With no prefab, nothing is instantiated or stored, so a later call tries the load again.
        if (manObj == null)
        {
            Debug.Log("BGM prefab: " + id.ToString() + " could not be found");

            return null;
        }

        GameObject man = Instantiate(manObj) as GameObject;
        man.transform.parent = m_soundRoot.transform;

        AudioSource source = man.GetComponent<AudioSource>();

        if (source == null)
        {
            Debug.Log("BGM prefab: " + id.ToString() + " has no AudioSource");

            return null;
        }

        curr = new SoundObject(source);
        curr.IsLooping = true;
        curr.Volume = DEFAULT_VOLUME_BGM;

        if (source.clip == null)
            Debug.LogWarning("BGM prefab: " + id.ToString() + " has no audio clip to play");

        if (source.volume == 0f)
            Debug.LogWarning("BGM prefab: " + id.ToString() + " volume is 0");

        if (!source.loop)
            Debug.LogWarning("BGM prefab: " + id.ToString() + " is not set to loop" );

        // Playback follows the saved BGM_On setting, but the track is stored either way so that
        // ToggleBGM(true) can start it later.
        if (!curr.IsPlaying && (bool)DataManager.Instance.Get(DataManager.DataID.BGM_On))
            curr.Play();

        m_bgmList.Add(id, curr);

        return curr;
    }

    /// <summary>
    /// Each call instantiates a fresh copy, so the same effect can overlap itself. Returns null
    /// when SFX are off or when the prefab or its AudioSource is missing.
    /// </summary>
    public SoundObject PlaySFX(SfxID id)
    {
        if (!m_isSFXon)
            return null;

        GameObject manObj = Resources.Load(SOUND_PATH + string.Format(SFX_FORMAT, id.ToString())) as GameObject;

        if (manObj == null)
        {
            Debug.Log("SFX prefab: " + id.ToString() + " could not be found");

            return null;
        }

        GameObject man = Instantiate(manObj) as GameObject;
        man.transform.parent = m_soundRoot.transform;

        AudioSource source = man.GetComponent<AudioSource>();

        if (source == null)
        {
            Debug.Log("SFX prefab: " + id.ToString() + " has no AudioSource");

            return null;
        }

        SoundObject curr = new SoundObject(source);
        curr.IsLooping = false;
        curr.Volume = DEFAULT_VOLUME_SFX;

        if (source.clip == null)
            Debug.Log("SFX prefab: " + id.ToString() + " has no audio clip to play");

        if (source.volume == 0f)
            Debug.LogWarning("SFX prefab: " + id.ToString() + " volume is 0");

        if (source.loop)
            Debug.LogWarning("SFX prefab: " + id.ToString() + " is set to loop");

        // Starts the AudioSource directly, so the wrapper's state stays None. _Update therefore
        // detects the end through IsStopped's playback-time check.
        if (!curr.IsPlaying)
            source.Play();
        
        m_sfxList.Add(curr);

        return curr;
    }

    /// <summary>
    /// Reflects only whether the Main track is actually playing right now, not the saved setting.
    /// </summary>
    public bool IsBGMOn
    {
        get 
        {
            SoundObject curr = null;
            m_bgmList.TryGetValue(BgmID.Main, out curr);

            if (curr != null)
            {
                return curr.IsPlaying;
            }

            return false;
        }
    }

    public bool IsSFXOn
    {
        get { return m_isSFXon; }
    }

    /// <summary>
    /// Saves the setting before acting, then pauses or resumes Main if it is loaded; turning on
    /// with no Main loaded starts nothing.
    /// </summary>
    public void ToggleBGM(bool toggle)
    {
        if (DataManager.Instance != null)
            DataManager.Instance.Save(DataManager.DataID.BGM_On, toggle);

        if (m_bgmList != null)
        {
            SoundObject curr = null;
            m_bgmList.TryGetValue(BgmID.Main, out curr);

            if (curr != null)
            {
                if (!toggle)
                    curr.Pause();
                else
                    curr.Play();
            }
        }
    }

    /// <summary>
    /// Existing effects are muted by setting their volume to 0, not paused, and are restored to the
    /// default volume when turned back on. New effects are blocked through m_isSFXon instead.
    /// </summary>
    public void ToggleSFX(bool toggle)
    {
        if(DataManager.Instance != null)
            DataManager.Instance.Save(DataManager.DataID.SFX_On, toggle);
        
        if (m_sfxList != null)
        {
            // The flag changes only once the list exists, i.e. after _Initialize.
            m_isSFXon = toggle;

            foreach (SoundObject sfx in m_sfxList)
            {
                if (sfx != null)
                {
                    if (!toggle)
                        sfx.Volume = 0f;
                    else
                        sfx.Volume = DEFAULT_VOLUME_SFX;
                }
            }
        }
    }

    public void PauseBGM()
    {
        if (m_bgmList == null)
            return;

        foreach (SoundObject bgm in m_bgmList.Values)
        {
            if (bgm != null)
            {
                bgm.Pause();
            }
        }
    }

    public void PauseAllSFX()
    {
        if (m_sfxList == null)
            return;

        foreach (SoundObject sfx in m_sfxList)
        {
            if (sfx != null)
            {
                sfx.Pause();
            }
        }
    }


    public void PauseAllSound()
    {
        PauseBGM();
        PauseAllSFX();
    }

    /// <summary>
    /// Disposes every track and replaces the dictionary, so the next PlayBGM loads its prefab
    /// again.
    /// </summary>
    public void StopBGM()
    {
        if (m_bgmList == null)
            return;

        foreach (SoundObject bgm in m_bgmList.Values)
        {
            if (bgm != null)
            {
                bgm.Dispose();
            }
        }

        m_bgmList = new Dictionary<BgmID, SoundObject>();
    }

    /// <summary>
    /// Disposes every effect and starts an empty list.
    /// </summary>
    public void StopAllSFX()
    {
        if (m_sfxList == null)
            return;

        foreach (SoundObject sfx in m_sfxList)
        {
            if (sfx != null)
            {
                sfx.Dispose();
            }
        }

        m_sfxList = new List<SoundObject>();
    }

    public void StopAllSound()
    {
        StopBGM();
        StopAllSFX();
    }
    #endregion

    public static SoundManager Instance
    {
        get { return s_instance; }
    }

    #region Manager Implementation
    /// <summary>
    /// The instance, root and collections must exist before PlayBGM uses them. PlayBGM already
    /// honours BGM_On, and ToggleBGM then saves that same value back and pauses or resumes Main to
    /// match it.
    /// </summary>
    protected override void _Initialize(params object[] param)
    {
        s_instance = this;

        m_soundRoot = new GameObject("Sound Root");
        m_soundRoot.transform.position = Vector3.zero;

        m_soundRoot.AddComponent<AudioListener>();

        m_bgmList = new Dictionary<BgmID, SoundObject>();
        m_sfxList = new List<SoundObject>();

        PlayBGM(BgmID.Main);
        ToggleBGM((bool)DataManager.Instance.Get(DataManager.DataID.BGM_On));

        m_isSFXon = (bool)DataManager.Instance.Get(DataManager.DataID.SFX_On);
    }

    /// <summary>
    /// Reports ready only after _Initialize has built the root with its listener and both
    /// collections.
    /// </summary>
    protected override bool _HasInitialized()
    {
        return m_soundRoot != null &&
            m_bgmList != null &&
            m_sfxList != null &&
            m_soundRoot.GetComponent<AudioListener>() != null;
    }

    /// <summary>
    /// Removes null entries and disposes finished effects so their GameObjects do not pile up under
    /// the root.
    /// </summary>
    protected override void _Update(float dt)
    {
        // Update SFX objects
        for (int i = 0; i < m_sfxList.Count; i++)
        {
            if (m_sfxList[i] == null)
            {
                m_sfxList.RemoveAt(i);
                continue;
            }

            // True once a clip's time has returned to 0 after advancing, that is, a non-looping
            // clip has reached its end.
            if (m_sfxList[i].IsStopped)
            {
                m_sfxList[i].Dispose();
                m_sfxList.RemoveAt(i);
            }
        }
    }

    protected override void _Dispose()
    {
        StopAllSound();
    }
    #endregion
}

/// <summary>
/// Wraps one AudioSource and records whether it was played, paused or disposed; every member
/// tolerates a null source.
/// </summary>
public class SoundObject
{
    private enum State
    {
        None, Playing, 
        Paused, Stopped, 

        Size
    }

    private AudioSource m_audioSource;
    private State m_state;

    /// <summary>
    /// Latches to true the first time IsStopped sees a nonzero playback time.
    /// </summary>
    private bool m_hasStarted = false;

    public SoundObject(AudioSource source)
    {
        m_audioSource = source;
        m_state = State.None;
        m_hasStarted = false;

        // Ensures the sound starts only through an explicit Play call.
        m_audioSource.playOnAwake = false;
    }

    public bool IsPlaying
    {
        // Requires both the source to be playing and the wrapper's state to be Playing, so a
        // source started directly (state None) does not count.
        get { return m_audioSource == null ? false : (m_audioSource.isPlaying && m_state == State.Playing); }
    }

    public bool IsPaused
    {
        // A null source counts as paused.
        get { return m_audioSource == null ? true : (!IsPlaying && m_state == State.Paused); }
    }

    public bool IsStopped
    {
        // Example: for a 2 s clip, a read at time 0.5 sets m_hasStarted; after the clip ends, time
        // is back at 0 and this returns true. An end is caught only if some read occurred while
        // the time was nonzero.
        get 
        {
            if (m_audioSource != null)
            {
                if (m_audioSource.time != 0f)
                    m_hasStarted = true;
                
                // If the source has finished streaming (it has completed at least once)
                if (m_hasStarted && m_audioSource != null && m_audioSource.time == 0f)
                    return true;
            }

            // Otherwise the sound is stopped only after Dispose, or when there is no source.
            return m_audioSource == null ? true : (!IsPlaying && m_state == State.Stopped); 
        }
    }

    public float CurrentTime
    {
        get { return m_audioSource == null ? 0f : m_audioSource.time; }
    }

    public void Toggle()
    {
        if (m_audioSource == null)
            return;
         
        if (IsPlaying)
            Pause();
        else
            Play();
    }

    public void Toggle(bool setting)
    {
        if (m_audioSource == null)
            return;
        
        if (setting)
            Play();
        else
            Pause();
    }

    public void Play()
    {
        if (m_audioSource == null)
            return;
        
        if (!IsPlaying)
        {
            m_state = State.Playing;
            m_audioSource.Play();
        }
    }

    public void Pause()
    {
        if (m_audioSource == null)
            return;
        
        if (IsPlaying)
        {
            m_state = State.Paused;
            m_audioSource.Pause();
        }
    }

    /// <summary>
    /// Rewinds to the start; if the sound is already playing, Play changes nothing else, so
    /// playback simply continues from 0.
    /// </summary>
    public void Restart()
    {
        if (m_audioSource == null)
            return;
        
        m_audioSource.time = 0f;
        Play();
    }

    /// <summary>
    /// Stops the source, passes its GameObject to UtilityLib.SafeDestroy and marks the state
    /// Stopped; the source reference is kept, so later calls still reach it.
    /// </summary>
    public void Dispose()
    {
        if (m_audioSource == null)
            return;
        
        m_audioSource.Stop();
        UtilityLib.SafeDestroy(m_audioSource.gameObject);
        m_state = State.Stopped;
    }

    public float Volume
    {
        get { return m_audioSource == null ? 0f : m_audioSource.volume; }
        set
        {
            if (m_audioSource != null)
                m_audioSource.volume = value;
        }
    }

    public bool IsLooping
    {
        get { return m_audioSource == null ? false : m_audioSource.loop; }
        set
        {
            if (m_audioSource != null)
                m_audioSource.loop = value;
        }
    }
}
