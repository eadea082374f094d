using UnityEngine;
using M8;
using System.Collections.Generic;

/// <summary>
/// Plays the music and the sound effects. The music, effects and voice-over volumes are kept in
/// PlayerPrefs. The music's volume follows the music volume times the deck ratio, the muffle and
/// the fade, and moves toward that level over FADE_TIME unless told otherwise.
/// </summary>
public class SoundManager : SingletonBehaviour<SoundManager>
{
    const string KEY_MUSIC_VOLUME = "_MUSIC_VOLUME";
    const string KEY_SFX_VOLUME = "_SFX_VOLUME";
    const string KEY_VO_VOLUME = "_VO_VOLUME";
    const float FADE_TIME = 0.25f;

    public AudioSource musicSource;
    public AudioClip defaultMusic;
    public AudioClip defaultStinger;

    /// <summary>
    /// The deck's share of the music volume.
    /// </summary>
    [HideInInspector]
    public float categoryMusicVolume = 1f;

    public event System.Action<float> onMusicVolumeChange;
    public event System.Action<float> onSFXVolumeChange;

    private float m_muffle = 1f;
    private float m_fade = 1f;
    private float m_moveTime = FADE_TIME;

    private List<AudioSource> m_sources = new List<AudioSource>();
    private AudioSource m_cutoffSource;
    private int m_cutoffPriority;

    public float musicVolume
    {
        get { return PlayerPrefsUtil.GetFloat(KEY_MUSIC_VOLUME, 1f); }
        set { SetVolume(KEY_MUSIC_VOLUME, value, onMusicVolumeChange); }
    }

    public float sfxVolume
    {
        get { return PlayerPrefsUtil.GetFloat(KEY_SFX_VOLUME, 1f); }
        set { SetVolume(KEY_SFX_VOLUME, value, onSFXVolumeChange); }
    }

    public float voVolume
    {
        get { return PlayerPrefsUtil.GetFloat(KEY_VO_VOLUME, 1f); }
        set { SetVolume(KEY_VO_VOLUME, value, null); }
    }

    static void SetVolume(string key, float value, System.Action<float> changed)
    {
        PlayerPrefsUtil.SetFloat(key, value);
        if (null != changed)
        {
            changed(value);
        }
    }

    void Update()
    {
        float target = musicVolume * categoryMusicVolume * m_muffle * Mathf.Max(m_fade, 0f);
        float step = m_moveTime > 0f ? Time.deltaTime / m_moveTime : 1f;
        musicSource.volume = Mathf.MoveTowards(musicSource.volume, target, step);

        // A fade to silence ends with the music stopped.
        if (m_fade <= 0f && musicSource.volume <= 0f && musicSource.isPlaying)
        {
            musicSource.Stop();
        }
    }

    /// <summary>
    /// Plays the clip as looping music, fading in over fadeInTime (below zero: FADE_TIME). The clip
    /// already playing goes on and only fades back in.
    /// </summary>
    public void PlayMusic(AudioClip clip, float fadeInTime)
    {
        m_fade = 1f;
        m_moveTime = fadeInTime < 0f ? FADE_TIME : fadeInTime;
        if (null == clip || (musicSource.clip == clip && musicSource.isPlaying))
        {
            return;
        }

        musicSource.clip = clip;
        musicSource.loop = true;
        musicSource.volume = 0f;
        musicSource.Play();
    }

    /// <summary>
    /// Fades the music to target (a share of its volume) over duration (below zero: FADE_TIME); at
    /// zero or below the music stops once silent.
    /// </summary>
    public void fadeMusic(float duration, float target)
    {
        m_fade = target;
        m_moveTime = duration < 0f ? FADE_TIME : duration;
    }

    /// <summary>
    /// Lowers the music to ratio of its volume over FADE_TIME.
    /// </summary>
    public void muffleMusic(float ratio)
    {
        m_muffle = ratio;
        m_moveTime = FADE_TIME;
    }

    public void unmuffleMusic()
    {
        muffleMusic(1f);
    }

    /// <summary>
    /// Plays the clip once at the effects volume on a free source of the pool, and returns that
    /// source so the caller can change its pitch or volume.
    /// </summary>
    public AudioSource PlaySound(AudioClip clip)
    {
        AudioSource source = null;
        for (int i = 0; i < m_sources.Count; i++)
        {
            if (!m_sources[i].isPlaying)
            {
                source = m_sources[i];
                break;
            }
        }

        if (null == source)
        {
            source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            m_sources.Add(source);
        }

        source.clip = clip;
        source.loop = false;
        source.pitch = 1f;
        source.volume = sfxVolume;
        if (null != clip)
        {
            source.Play();
        }
        return source;
    }

    /// <summary>
    /// Plays a voice line on its own source at the voice-over volume. It cuts off the line playing
    /// unless that one has a higher priority, in which case this one is dropped.
    /// </summary>
    public void PlayCutoffClip(AudioClip clip, int priority)
    {
        if (null == clip)
        {
            return;
        }

        if (null == m_cutoffSource)
        {
            m_cutoffSource = gameObject.AddComponent<AudioSource>();
            m_cutoffSource.playOnAwake = false;
        }
        else if (m_cutoffSource.isPlaying && priority < m_cutoffPriority)
        {
            return;
        }

        m_cutoffPriority = priority;
        m_cutoffSource.Stop();
        m_cutoffSource.clip = clip;
        m_cutoffSource.volume = voVolume;
        m_cutoffSource.Play();
    }
}
