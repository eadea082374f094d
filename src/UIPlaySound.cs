using UnityEngine;

/// <summary>
/// Plays one of its random sounds, or its clip when it has none, through the SoundManager at its
/// pitch.
/// </summary>
public class UIPlaySound : MonoBehaviour
{
    public AudioClip clip;
    public AudioClip[] randomSounds;
    public float pitch = 1f;

    public void PlayRandomSound()
    {
        AudioClip sound = null != randomSounds && randomSounds.Length > 0 ? randomSounds[Random.Range(0, randomSounds.Length)] : clip;
        if (null != sound)
        {
            SoundManager.instance.PlaySound(sound).pitch = pitch;
        }
    }
}
