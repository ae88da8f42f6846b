using UnityEngine;

/// <summary>
/// Plays a clip from Resources on its own AudioSource object, so each sound keeps its own filters.
/// </summary>
public static class AudioManager
{
    /// <summary>
    /// echo above 0 adds an echo of echo * 100 ms; lowpass above 0 cuts the highs above
    /// 5000 / lowpass Hz. An SFX object is destroyed when its clip ends; MUSIC loops.
    /// </summary>
    public static void Play(string path, SoundType type = SoundType.SFX, float volume = 1f, float pitch = 1f, float echo = 0f, float lowpass = 0f)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        if (clip == null)
        {
            Debug.LogWarningFormat("AudioManager::Play No clip at {0}", path);
            return;
        }

        GameObject soundObject = new GameObject(path);
        AudioSource source = soundObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.pitch = pitch;
        source.loop = type == SoundType.MUSIC;

        if (echo > 0f)
        {
            soundObject.AddComponent<AudioEchoFilter>().delay = echo * 100f;
        }

        if (lowpass > 0f)
        {
            soundObject.AddComponent<AudioLowPassFilter>().cutoffFrequency = 5000f / lowpass;
        }

        source.Play();

        if (type == SoundType.SFX)
        {
            // A higher pitch plays the clip faster.
            Object.Destroy(soundObject, clip.length / pitch);
        }
    }
}
