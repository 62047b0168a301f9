using com.belvaro;
using UnityEngine;

/// <summary>
/// Plays the clip found under Resources/sounds/ for each sound effect; an effect with no clip, such
/// as None, plays nothing.
/// </summary>
public class SoundEffectsController
{
    public static readonly SoundEffectsController Instance = new SoundEffectsController();

    public AudioSource source = new AudioSource();

    public void PlayEffect(SoundEffectName effect)
    {
        var clip = Resources.Load<AudioClip>("sounds/" + effect);
        if (clip != null)
        {
            source.clip = clip;
            source.Play();
        }
    }
}
