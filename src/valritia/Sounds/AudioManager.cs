/*
 * Plays named sound effects. Awake gives each listed Sound its own AudioSource set from its clip,
 * volume and pitch. PlaySound plays the first Sound whose clip name matches and logs an error when
 * none does.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [SerializeField]
    private List<Sound> sounds = new List<Sound>();

    void Awake()
    {
        // every sound gets its own source
        foreach (Sound sound in sounds)
        {
            sound.source = gameObject.AddComponent<AudioSource>();
            sound.source.clip = sound.clip;
            sound.source.volume = sound.volume;
            sound.source.pitch = sound.pitch;
        }
    }

    public void PlaySound(string name)
    {
        Sound sound = sounds.Find(s => s.clip.name == name);
        if (sound == null)
        {
            Debug.LogError("sound " + name + " not found");
            return;
        }
        sound.source.Play();
    }
}
