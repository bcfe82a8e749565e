/*
 * Plays one-shot sounds and looping background music through two scene AudioSources that Init
 * finds by name. Init also keeps those sources across scene loads and applies the saved volume.
 * Every other method uses the sources, so Init has to run and return true first. Volumes are kept
 * on a 0–100 scale and divided by 100 for AudioSource.volume.
 */
using UnityEngine;

public class AudioManager : UnitySingleton<AudioManager>, IManager
{
    AudioSource source_bk;
    AudioSource source_golbal;
    /// <summary>
    /// Returns false, leaving the manager unusable, when either "Audio_BK" or "Audio_Global" is
    /// missing from the scene.
    /// </summary>
    public bool Init()
    {
        DontDestroyOnLoad(this);
        // GameObject.Find returns null if the object is missing; that counts as a missing source.
        source_bk = GameObject.Find("Audio_BK")?.GetComponent<AudioSource>();
        source_golbal = GameObject.Find("Audio_Global")?.GetComponent<AudioSource>();
        if (source_bk == null || source_golbal == null)
        {
            return false;
        }
        DontDestroyOnLoad(source_bk.gameObject);
        DontDestroyOnLoad(source_golbal.gameObject);

        // Full volume is the default when nothing was saved; a stored 50 becomes 0.5 on both
        // sources.
        float fVolum = 100.0f;
        if (PlayerPrefs.HasKey(DataPool.m_musicvolumKey))
        {
            fVolum = PlayerPrefs.GetFloat(DataPool.m_musicvolumKey);
        }

        source_golbal.volume = fVolum / 100.0f;
        source_bk.volume = fVolum / 100.0f;

        return true;
    }

    public void PlayAudio(string szName)
    {
        AudioClip clip = UnitySingleton<ResManager>.Instance.LoadAudio(szName);

        // Assigning a new clip replaces whatever the global source was playing, so only one effect
        // sounds at a time.
        source_golbal.clip = clip;
        source_golbal.Play();
    }

    public void PlayStartAnimationAudio()
    {
        AudioClip AudioClip = Resources.Load("Audio/kaitouyingxiao") as AudioClip;
        source_golbal.clip = AudioClip;
        source_golbal.Play();
    }

    public void ChangeBackAudio(string szName)
    {        
        AudioClip clip = UnitySingleton<ResManager>.Instance.LoadAudio(szName);

        source_bk.loop = true;
        source_bk.clip = clip;
        source_bk.Play();
    }

    /// <summary>
    /// Does nothing until DataPool has loaded its settings, so a volume change made earlier is not
    /// applied here.
    /// </summary>
    public void OnChangeVolumAudio()
    {
        if (UnitySingleton<DataPool>.Instance.IsLoadGameSetting())
        {
            source_golbal.volume = UnitySingleton<DataPool>.Instance.m_fVolum / 100.0f;
        }
    }

    public void OnChangeBackVolumAudio()
    {
        if (UnitySingleton<DataPool>.Instance.IsLoadGameSetting())
        {
            source_bk.volume = UnitySingleton<DataPool>.Instance.m_fVolumb / 100.0f;
        }
    }

    public void PauseBackAudio()
    {
        source_bk.Pause();
    }

    public void PlayBackAudio()
    {
        source_bk.Play();
    }

}
