/*
 * Plays looping background music through one AudioSource and exposes it as a scene singleton with
 * volume and mute control. Awake stores itself as the instance and prepares the source, Start
 * plays the clip when playOnStart is set, and public methods change the clip, playback and volume.
 * Mute keeps the audible level in currentVolume and zeroes the source, so SetVolume and ToggleMute
 * share that field, and both report their changes through their delegates.
 */
using UnityEngine;

public class SoundSingletonPlayer : MonoBehaviour
{
    private static SoundSingletonPlayer _instance;

    public static SoundSingletonPlayer Instance
    {
        get
        {
            // The scene is searched only when no instance has woken yet; the result is null if
            // none exists.
            if (_instance == null)
            {
                _instance = FindObjectOfType<SoundSingletonPlayer>();
            }
            return _instance;
        }
    }

    [Header("Audio Settings")]
    [SerializeField] private AudioClip backgroundMusic;
    [SerializeField] [Range(0f, 1f)] private float musicVolume = 0.5f;
    [SerializeField] private bool playOnStart = true;

    private AudioSource audioSource;
    private bool isMuted = false;
    private float currentVolume;

    // Events для UI обновления
    public System.Action<float> OnVolumeChanged;
    public System.Action<bool> OnMutedChanged;

    private void Awake()
    {
        // Overwrites any earlier instance, so with several in a scene the most recently woken one
        // is returned.
        _instance = this;
        InitializeAudioSource();
    }



    private void Start()
    {
        if (playOnStart && backgroundMusic != null)
        {
            PlayBackgroundMusic();
        }
    }

    private void InitializeAudioSource()
    {
        // Reuses an AudioSource already on the object before adding a new one.
        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
        {
            audioSource = gameObject.AddComponent<AudioSource>();
        }

        // Настройка AudioSource для фоновой музыки
        audioSource.loop = true;
        // Playback is left to Start, so playOnStart decides whether music begins.
        audioSource.playOnAwake = false;
        audioSource.volume = musicVolume;
        currentVolume = musicVolume;
    }

    // Публичные методы для управления музыкой
    public void PlayBackgroundMusic()
    {
        if (backgroundMusic == null)
        {
            Debug.LogWarning("Background music clip is not assigned!");
            return;
        }

        // Calling this while the same clip is playing does not restart it.
        if (audioSource.clip != backgroundMusic)
        {
            audioSource.clip = backgroundMusic;
            audioSource.Play();
        }
        else if (!audioSource.isPlaying)
        {
            audioSource.Play();
        }
    }

    public void StopBackgroundMusic()
    {
        audioSource.Stop();
    }

    public void PauseBackgroundMusic()
    {
        audioSource.Pause();
    }

    public void ResumeBackgroundMusic()
    {
        audioSource.UnPause();
    }

    // Управление громкостью
    public void SetVolume(float volume)
    {
        // Clamped to 0..1. While muted, the source stays silent and the new volume waits for
        // the unmute.
        musicVolume = Mathf.Clamp01(volume);
        currentVolume = musicVolume;
        
        if (!isMuted)
        {
            audioSource.volume = musicVolume;
        }
        
        OnVolumeChanged?.Invoke(musicVolume);
    }

    public float GetVolume()
    {
        return musicVolume;
    }

    // Управление mute
    public void ToggleMute()
    {
        isMuted = !isMuted;
        
        if (isMuted)
        {
            // Trace: at volume 0.5, muting stores 0.5 and silences the source; SetVolume(0.8)
            // while muted stores 0.8; unmuting then restores 0.8.
            currentVolume = audioSource.volume;
            audioSource.volume = 0f;
        }
        else
        {
            audioSource.volume = currentVolume;
        }
        
        OnMutedChanged?.Invoke(isMuted);
    }

    public bool IsMuted()
    {
        return isMuted;
    }

    // Смена музыки
    public void ChangeBackgroundMusic(AudioClip newMusic, bool playImmediately = true)
    {
        backgroundMusic = newMusic;
        
        // With playImmediately false, the old clip keeps playing until PlayBackgroundMusic runs. A
        // null newMusic makes that call log a warning and leaves the old clip playing.
        if (playImmediately)
        {
            PlayBackgroundMusic();
        }
    }

    public bool IsPlaying()
    {
        return audioSource.isPlaying;
    }
}
