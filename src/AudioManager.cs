/*
 * Plays a named sound effect once through one AudioSource, and logs instead of playing when no
 * scene clip has that name.
 */
using System;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance { get; private set; }

    // Set in the scene.
    public AudioSource sfxSource;
    public AudioClip[] sfxClips;

    void Awake()
    {
        Instance = this;
    }

    public void PlaySFX(string clipName)
    {
        // sfxClips must be set before a call, because Array.Find throws on a null array.
        AudioClip clip = Array.Find(sfxClips, c => c.name == clipName);
        if (clip == null)
        {
            Debug.Log("PlaySFX: no clip named " + clipName);
            return;
        }
        sfxSource.PlayOneShot(clip);
    }
}
