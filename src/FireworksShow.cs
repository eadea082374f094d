using UnityEngine;
using M8;

/// <summary>
/// Plays a particle system and one of its sounds at random.
/// </summary>
public class FireworksShow : MonoBehaviour {
    public ParticleSystem particles;

    public AudioClip[] randomSounds;

    public void Play()
    {
        particles.Play();
        SoundManager.instance.PlaySound(randomSounds[Random.Range(0, randomSounds.Length)]);
    }
}
