/*
 * Keeps a single music player alive across scene loads and eases the music between a muffled state
 * (volume 0.2, high-pass cutoff 150, resonance 10) and a clear state (volume 0.7, cutoff 0,
 * resonance 1). Setting shouldFadeMusic or shouldUnfadeMusic starts a per-frame ramp toward one
 * state, and the flag clears itself once all three values get there. While the saved
 * "soundEnabled" setting is 0, Update changes nothing and the flags stay as they are.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    static MusicPlayer instance = null;

    private AudioSource audioSource;

    private AudioHighPassFilter audioHighPassFilter;

    [HideInInspector]
    public bool shouldFadeMusic;

    [HideInInspector]
    public bool shouldUnfadeMusic;

    void Awake()
    {
        // The first instance claims the static slot and survives scene loads. Any later copy
        // destroys itself.
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            GameObject.DontDestroyOnLoad(gameObject);
        }
    }

    void Start()
    {
        // Only the first AudioSource on the object is driven.
        audioSource = GetComponents<AudioSource>()[0];
        audioHighPassFilter = GetComponent<AudioHighPassFilter>();

        SetupMusic();
    }

    void SetupMusic()
    {
        // Starts muffled when sound is on. With sound off, the source keeps its own settings.
        if (PlayerPrefs.GetInt("soundEnabled", 1) == 1)
        {
            audioSource.volume = 0.2f;
            audioHighPassFilter.cutoffFrequency = 150;
            audioHighPassFilter.highpassResonanceQ = 10;
        }
    }

    void Update()
    {
        if (PlayerPrefs.GetInt("soundEnabled", 1) == 1)
        {
            if (shouldFadeMusic)
            {
                if (audioSource.volume > 0.2f)
                {
                    // Rates are per second: volume 1, cutoff 300, resonance 20. From the clear
                    // state, fading takes 0.5 s for volume (0.7 to 0.2), 0.5 s for cutoff (0 to
                    // 150) and 0.45 s for resonance (1 to 10). A step can pass its target by up to
                    // one frame's amount.
                    audioSource.volume -= 1.0f * Time.deltaTime;
                }

                if (audioHighPassFilter.cutoffFrequency < 150)
                {
                    audioHighPassFilter.cutoffFrequency += 300 * Time.deltaTime;
                }

                if (audioHighPassFilter.highpassResonanceQ < 10)
                {
                    audioHighPassFilter.highpassResonanceQ += 20 * Time.deltaTime;
                }

                // The flag clears only once all three values have reached or passed their muffled
                // targets.
                if (audioSource.volume <= 0.2f && audioHighPassFilter.cutoffFrequency >= 150 && audioHighPassFilter.highpassResonanceQ >= 10)
                {
                    shouldFadeMusic = false;
                }
            }

            if (shouldUnfadeMusic)
            {
                if (audioSource.volume < 0.7f)
                {
                    audioSource.volume += 1.0f * Time.deltaTime;
                }

                if (audioHighPassFilter.cutoffFrequency > 0)
                {
                    audioHighPassFilter.cutoffFrequency -= 300 * Time.deltaTime;
                }

                if (audioHighPassFilter.highpassResonanceQ > 1)
                {
                    audioHighPassFilter.highpassResonanceQ -= 20 * Time.deltaTime;
                }

                if (audioSource.volume >= 0.7f && audioHighPassFilter.cutoffFrequency <= 0 && audioHighPassFilter.highpassResonanceQ <= 1)
                {
                    shouldUnfadeMusic = false;
                }
            }
        }
    }

    /// <summary>
    /// When sound is on, Play restarts the clip from the beginning; when it is off, Stop silences
    /// it.
    /// </summary>
    public void UpdateMusicVolume()
    {
        if (PlayerPrefs.GetInt("soundEnabled", 1) == 1)
        {
            audioSource.Play();
        }
        else
        {
            audioSource.Stop();
        }
    }
}
