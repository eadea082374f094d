using UnityEngine;

/// <summary>
/// Plays its clip, or one of its random sounds, through the SoundManager at its pitch.
/// </summary>
public class UIPlaySound : MonoBehaviour
{
    public AudioClip clip;
    public AudioClip[] randomSounds;
    public float pitch = 1f;

    public void Play()
    {
        PlayClip(clip);
    }

    /// <summary>
    /// One of randomSounds, or the clip when there are none.
    /// </summary>
    public void PlayRandomSound()
    {
        if (null != randomSounds && randomSounds.Length > 0)
        {
            PlayClip(randomSounds[Random.Range(0, randomSounds.Length)]);
        }
        else
        {
            PlayClip(clip);
        }
    }

    void PlayClip(AudioClip p_clip)
    {
        if (null != p_clip)
        {
            SoundManager.instance.PlaySound(p_clip).pitch = pitch;
        }
    }
}
