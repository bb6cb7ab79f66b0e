// A stand-in for the SoundKit audio player: keeps the volumes, the background sound and the
// playing sounds, ends each one after its clip length or given time and calls its completion
// handler. Nothing is heard.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundKit : MonoBehaviour
{
    public static SoundKit instance;

    public float soundEffectVolume = 1f;
    public SKSound backgroundSound;

    public readonly List<SKSound> playing = new List<SKSound>();

    // Kept across scene loads: the boot scene holds the only one.
    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void playOneShot(AudioClip clip, float volume)
    {
    }

    public void playBackgroundMusic(AudioClip clip, float volume, bool loop)
    {
        if (backgroundSound != null)
        {
            backgroundSound.stop();
        }
        backgroundSound = Play(clip, volume, loop, ClipLength(clip));
    }

    public SKSound playSound(AudioClip clip)
    {
        return Play(clip, soundEffectVolume, false, ClipLength(clip));
    }

    public SKSound playSoundInTime(AudioClip clip, float seconds, float volume)
    {
        return Play(clip, volume * soundEffectVolume, false, seconds);
    }

    static float ClipLength(AudioClip clip)
    {
        return clip != null ? clip.length : 0f;
    }

    SKSound Play(AudioClip clip, float volume, bool loop, float seconds)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        source.Play();
        SKSound sound = new SKSound(this, source, loop ? float.PositiveInfinity : Time.time + seconds);
        playing.Add(sound);
        return sound;
    }

    // Sounds end on the first frame at or after their end time.
    void Update()
    {
        foreach (SKSound sound in playing.ToArray())
        {
            if (Time.time >= sound.endTime)
            {
                sound.stop();
            }
        }
    }

    public class SKSound
    {
        readonly SoundKit kit;
        Action completionHandler;
        internal readonly float endTime;

        public AudioSource audioSource;
        public bool isStoped;

        internal SKSound(SoundKit kit, AudioSource audioSource, float endTime)
        {
            this.kit = kit;
            this.audioSource = audioSource;
            this.endTime = endTime;
        }

        public void setCompletionHandler(Action handler)
        {
            completionHandler = handler;
        }

        // Stops a playing sound and calls its handler once; does nothing for an ended sound.
        public void stop()
        {
            if (!kit.playing.Remove(this))
            {
                return;
            }
            isStoped = true;
            audioSource.Stop();
            UnityEngine.Object.Destroy(audioSource);
            Action handler = completionHandler;
            completionHandler = null;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
