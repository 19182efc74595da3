// Stand-in for the SoundManager audio plugin (sound output is a device): keeps the music and
// effects volumes and prints the name of each effect played.
using System;

public static class SoundManager
{
    static float musicVolume = 1f, sfxVolume = 1f;

    /// <summary>Prints "Sound: name" (no audio device here).</summary>
    public static void PlaySFX(string name, bool loop = false, float pitch = 0f) => Console.WriteLine("Sound: " + name);

    public static void SetVolumeMusic(float volume) => musicVolume = volume;
    public static void SetVolumeSFX(float volume) => sfxVolume = volume;
    public static float GetVolumeMusic() => musicVolume;
    public static float GetVolumeSFX() => sfxVolume;
}
