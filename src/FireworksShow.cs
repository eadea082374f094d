using UnityEngine;
using M8;

/// <summary>
/// Holds a particle system and sounds; Play does nothing.
/// </summary>
public class FireworksShow : MonoBehaviour {
    public ParticleSystem particles;

    public AudioClip[] randomSounds;

    public void Play()
    {
    }
}
