using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's music, sound effects and ambience by clip id through its AudioSources. Music
/// cross-fades between two sources; a music played to remember loops and comes back after a
/// one-off music or a custom clip has finished. Effects share a pool of sources, and so do the
/// ambiences.
/// </summary>
public class SoundController : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake; it survives scene loads, and later ones remove themselves.
    /// </summary>
    public static SoundController Instance;

    // Clip ids are indexes into these.
    [SerializeField] AudioClip[] musicClips;
    [SerializeField] AudioClip[] sfxClips;
    [SerializeField] AudioClip[] ambienceClips;

    // Music takes turns between these: the new music fades in on one while the old fades out on
    // the other.
    [SerializeField] AudioSource[] musicSources;
    [SerializeField] AudioSource[] sfxSources;
    [SerializeField] AudioSource[] ambienceSources;
    // Muffles the music for a moment (SetMusicLowPass), on the music sources' object.
    [SerializeField] AudioLowPassFilter musicLowPass;
    // One for each ambience source, at the same index: thins the ambience of a world that is not
    // purchased yet.
    [SerializeField] AudioHighPassFilter[] ambienceHighPass;

    [SerializeField] float musicVolume = 0.7f;
    [SerializeField] float sfxVolume = 1f;
    [SerializeField] float ambienceVolume = 0.5f;
    [SerializeField] float musicFadeTime = 1f;
    [SerializeField] float ambienceFadeTime = 1f;
    [SerializeField] float lowPassCutoff = 800f;
    [SerializeField] float lowPassReturnTime = 2.5f;
    [SerializeField] float highPassCutoff = 2000f;

    const float LowPassOpen = 22000f;
    const int NoClip = -1;
    const int CustomClip = -2;

    // The clip id each source is playing, NoClip when none.
    int[] musicIds;
    int[] sfxIds;
    int[] ambienceIds;

    int currentMusic;
    int rememberedMusic = NoClip;
    float returnFadeTime;
    int nextSfx;
    int nextAmbience;

    // Each new fade on a source ends the one before it.
    readonly Dictionary<AudioSource, int> fadeVersions = new Dictionary<AudioSource, int>();
    int lowPassVersion;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        musicIds = NewIds(musicSources.Length);
        sfxIds = NewIds(sfxSources.Length);
        ambienceIds = NewIds(ambienceSources.Length);
        returnFadeTime = musicFadeTime;
    }

    static int[] NewIds(int count)
    {
        int[] ids = new int[count];
        for (int i = 0; i < count; i++)
        {
            ids[i] = NoClip;
        }
        return ids;
    }

    private void Update()
    {
        // A music that plays once has ended: the remembered music comes back.
        AudioSource current = musicSources[currentMusic];
        if (musicIds[currentMusic] != NoClip && !current.loop && !current.isPlaying)
        {
            musicIds[currentMusic] = NoClip;
            if (rememberedMusic != NoClip)
            {
                SwitchMusic(rememberedMusic, musicClips[rememberedMusic], musicVolume, 1f, true, returnFadeTime);
            }
        }
    }

    #region Static controls

    /// <summary>
    /// Muffles the music, then lets it open up again over lowPassReturnTime (the grid shuffles).
    /// </summary>
    internal static void SetMusicLowPass()
    {
        if (Instance != null && Instance.musicLowPass != null)
        {
            Instance.lowPassVersion++;
            Instance.StartCoroutine(Instance.LowPassReturn(Instance.lowPassVersion));
        }
    }

    /// <summary>
    /// Every ambience plays in full again (the worlds were purchased).
    /// </summary>
    internal static void RemoveAllAmbienceHighPass()
    {
        if (Instance == null || Instance.ambienceHighPass == null)
        {
            return;
        }
        for (int i = 0; i < Instance.ambienceHighPass.Length; i++)
        {
            if (Instance.ambienceHighPass[i] != null)
            {
                Instance.ambienceHighPass[i].enabled = false;
            }
        }
    }

    #endregion

    /// <summary>
    /// music: a music clip id, else a sound-effect clip id. restart: play it from the start even
    /// when it is already playing. remember: a music that loops and is returned to after one-off
    /// music; a music not remembered plays once. Effects always play once.
    /// </summary>
    internal void PlayNewSound(bool music, int clipId, bool restart, bool remember)
    {
        if (music)
        {
            AudioClip clip = GetClip(musicClips, clipId, "music");
            if (clip == null)
            {
                return;
            }
            if (remember)
            {
                rememberedMusic = clipId;
            }
            if (!restart && musicIds[currentMusic] == clipId && musicSources[currentMusic].isPlaying)
            {
                return;
            }
            returnFadeTime = musicFadeTime;
            SwitchMusic(clipId, clip, musicVolume, 1f, remember, musicFadeTime);
        }
        else
        {
            AudioClip clip = GetClip(sfxClips, clipId, "sound effect");
            if (clip == null)
            {
                return;
            }
            if (restart)
            {
                for (int i = 0; i < sfxSources.Length; i++)
                {
                    if (sfxIds[i] == clipId && sfxSources[i].isPlaying)
                    {
                        sfxSources[i].Stop();
                        sfxSources[i].Play();
                        return;
                    }
                }
            }
            PlayEffect(clipId, clip, sfxVolume, 1f);
        }
    }

    /// <summary>
    /// A clip of the caller's own. As music it fades in over fadeTime and, when it does not loop,
    /// the remembered music fades back in over returnFadeTime after it; as an effect it plays
    /// once.
    /// </summary>
    internal void PlayCustomSound(bool music, AudioClip clip, float volume, float pitch, bool loop = false, float fadeTime = 0.5f, float returnFadeTime = 0.5f)
    {
        if (clip == null)
        {
            Debug.Log("SoundController: no custom clip given.");
            return;
        }
        if (music)
        {
            this.returnFadeTime = returnFadeTime;
            SwitchMusic(CustomClip, clip, volume, pitch, loop, fadeTime);
        }
        else
        {
            PlayEffect(CustomClip, clip, volume, pitch);
        }
    }

    /// <summary>
    /// restart: play it from the start when it already plays. remember: the ambience that stays,
    /// looping, while the other looping ambiences fade out; one not remembered plays once over
    /// them. purchased false thins it with the high-pass filter.
    /// </summary>
    internal void PlayNewAmbienceSound(int clipId, bool restart, bool remember, bool purchased)
    {
        AudioClip clip = GetClip(ambienceClips, clipId, "ambience");
        if (clip == null)
        {
            return;
        }
        int index = -1;
        for (int i = 0; i < ambienceSources.Length; i++)
        {
            if (ambienceIds[i] == clipId && ambienceSources[i].isPlaying)
            {
                index = i;
                break;
            }
        }
        if (index >= 0 && !restart)
        {
            SetHighPass(index, !purchased);
            return;
        }
        if (remember)
        {
            for (int i = 0; i < ambienceSources.Length; i++)
            {
                if (i != index && ambienceIds[i] != NoClip && ambienceSources[i].loop)
                {
                    ambienceIds[i] = NoClip;
                    FadeTo(ambienceSources[i], 0f, ambienceFadeTime, true);
                }
            }
        }
        if (index < 0)
        {
            index = FreeSource(ambienceSources, ref nextAmbience);
        }
        AudioSource source = ambienceSources[index];
        ambienceIds[index] = clipId;
        source.Stop();
        source.clip = clip;
        source.loop = remember;
        source.pitch = 1f;
        source.volume = 0f;
        SetHighPass(index, !purchased);
        source.Play();
        FadeTo(source, ambienceVolume, ambienceFadeTime, false);
    }

    /// <summary>
    /// Stops that music (fading out) or that sound effect. A stopped music is no longer returned
    /// to.
    /// </summary>
    internal void StopSound(bool music, int clipId)
    {
        if (music)
        {
            if (rememberedMusic == clipId)
            {
                rememberedMusic = NoClip;
            }
            for (int i = 0; i < musicSources.Length; i++)
            {
                if (musicIds[i] == clipId)
                {
                    musicIds[i] = NoClip;
                    FadeTo(musicSources[i], 0f, musicFadeTime, true);
                }
            }
        }
        else
        {
            for (int i = 0; i < sfxSources.Length; i++)
            {
                if (sfxIds[i] == clipId)
                {
                    sfxIds[i] = NoClip;
                    sfxSources[i].Stop();
                }
            }
        }
    }

    internal void StopAmbientSound(int clipId)
    {
        for (int i = 0; i < ambienceSources.Length; i++)
        {
            if (ambienceIds[i] == clipId)
            {
                ambienceIds[i] = NoClip;
                FadeTo(ambienceSources[i], 0f, ambienceFadeTime, true);
            }
        }
    }

    /// <summary>
    /// Cuts off the old music that is still fading out, leaving only the current one.
    /// </summary>
    internal void RemoveOldSound()
    {
        for (int i = 0; i < musicSources.Length; i++)
        {
            if (i != currentMusic)
            {
                musicIds[i] = NoClip;
                NextVersion(musicSources[i]);
                musicSources[i].Stop();
            }
        }
    }

    /// <summary>
    /// The music playing now fades out (it becomes the old sound) and the new one fades in on the
    /// next music source.
    /// </summary>
    void SwitchMusic(int clipId, AudioClip clip, float volume, float pitch, bool loop, float fadeTime)
    {
        AudioSource old = musicSources[currentMusic];
        if (old.isPlaying)
        {
            FadeTo(old, 0f, fadeTime, true);
        }
        currentMusic = (currentMusic + 1) % musicSources.Length;
        AudioSource source = musicSources[currentMusic];
        musicIds[currentMusic] = clipId;
        source.Stop();
        source.clip = clip;
        source.loop = loop;
        source.pitch = pitch;
        source.volume = 0f;
        source.Play();
        FadeTo(source, volume, fadeTime, false);
    }

    void PlayEffect(int clipId, AudioClip clip, float volume, float pitch)
    {
        int index = FreeSource(sfxSources, ref nextSfx);
        AudioSource source = sfxSources[index];
        sfxIds[index] = clipId;
        NextVersion(source);
        source.Stop();
        source.clip = clip;
        source.loop = false;
        source.pitch = pitch;
        source.volume = volume;
        source.Play();
    }

    /// <summary>
    /// The first source not playing; when all are busy, the one after the last taken is cut off.
    /// </summary>
    static int FreeSource(AudioSource[] sources, ref int next)
    {
        for (int i = 0; i < sources.Length; i++)
        {
            int index = (next + i) % sources.Length;
            if (!sources[index].isPlaying)
            {
                next = (index + 1) % sources.Length;
                return index;
            }
        }
        int taken = next;
        next = (next + 1) % sources.Length;
        return taken;
    }

    static AudioClip GetClip(AudioClip[] clips, int clipId, string kind)
    {
        if (clips == null || clipId < 0 || clipId >= clips.Length || clips[clipId] == null)
        {
            Debug.Log("SoundController: no " + kind + " clip " + clipId + ".");
            return null;
        }
        return clips[clipId];
    }

    void SetHighPass(int index, bool on)
    {
        if (ambienceHighPass == null || index >= ambienceHighPass.Length || ambienceHighPass[index] == null)
        {
            return;
        }
        ambienceHighPass[index].cutoffFrequency = highPassCutoff;
        ambienceHighPass[index].enabled = on;
    }

    int NextVersion(AudioSource source)
    {
        int version;
        fadeVersions.TryGetValue(source, out version);
        version++;
        fadeVersions[source] = version;
        return version;
    }

    void FadeTo(AudioSource source, float volume, float time, bool stopAtEnd)
    {
        StartCoroutine(Fade(source, volume, time, stopAtEnd, NextVersion(source)));
    }

    IEnumerator Fade(AudioSource source, float volume, float time, bool stopAtEnd, int version)
    {
        float start = source.volume;
        float elapsed = 0f;
        while (elapsed < time)
        {
            if (fadeVersions[source] != version)
            {
                yield break;
            }
            source.volume = Mathf.Lerp(start, volume, elapsed / time);
            elapsed += Time.deltaTime;
            yield return null;
        }
        if (fadeVersions[source] != version)
        {
            yield break;
        }
        source.volume = volume;
        if (stopAtEnd)
        {
            source.Stop();
        }
    }

    IEnumerator LowPassReturn(int version)
    {
        musicLowPass.enabled = true;
        float elapsed = 0f;
        while (elapsed < lowPassReturnTime)
        {
            if (version != lowPassVersion)
            {
                yield break;
            }
            // Squared, so the muffle lifts slowly at first and then opens up.
            float t = elapsed / lowPassReturnTime;
            musicLowPass.cutoffFrequency = Mathf.Lerp(lowPassCutoff, LowPassOpen, t * t);
            elapsed += Time.deltaTime;
            yield return null;
        }
        if (version == lowPassVersion)
        {
            musicLowPass.cutoffFrequency = LowPassOpen;
            musicLowPass.enabled = false;
        }
    }
}
