using System.Collections.Generic;
using com.belvaro;
using UnityEngine;

/// <summary>
/// Plays the clip set for each sound effect; an effect with no clip, such as None, plays nothing.
/// </summary>
public class SoundEffectsController
{
    public static readonly SoundEffectsController Instance = new SoundEffectsController();

    public AudioSource source = new AudioSource();
    public Dictionary<SoundEffectName, AudioClip> clips = new Dictionary<SoundEffectName, AudioClip>();

    public void PlayEffect(SoundEffectName effect)
    {
        AudioClip clip;
        if (clips.TryGetValue(effect, out clip))
        {
            source.clip = clip;
            source.Play();
        }
    }
}
