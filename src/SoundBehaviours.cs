using UnityEngine;

/// <summary>
/// The in-level sound effects: pops while a shape is traced, splats as shapes and seeds score, the
/// tap and the heroine's voice as she throws. Each plays a sound-effect clip id through
/// SoundController.
/// </summary>
public class SoundBehaviours : MonoBehaviour
{
    /// <summary>
    /// One pop a traced step, rising with the trace: entry n is the pop after n moves (0 is the
    /// first seed touched). Longer traces repeat the last pop.
    /// </summary>
    [SerializeField] int[] popClipIds;
    /// <summary>
    /// The splat of a found shape; one is picked at random.
    /// </summary>
    [SerializeField] int[] splatClipIds;
    /// <summary>
    /// The small splat of one seed reaching its goal; they take turns so quick runs don't repeat.
    /// </summary>
    [SerializeField] int[] oneSplatClipIds;
    [SerializeField] int tapClipId;
    /// <summary>
    /// The heroine's throwing voices, picked at random.
    /// </summary>
    [SerializeField] int[] voiceClipIds;

    int nextOneSplat;

    internal void PlayPop(int n)
    {
        if (popClipIds == null || popClipIds.Length == 0)
        {
            return;
        }
        Play(popClipIds[Mathf.Clamp(n, 0, popClipIds.Length - 1)]);
    }

    internal void PlaySplat()
    {
        PlayRandom(splatClipIds);
    }

    internal void PlayOneSplat()
    {
        if (oneSplatClipIds == null || oneSplatClipIds.Length == 0)
        {
            return;
        }
        nextOneSplat = nextOneSplat % oneSplatClipIds.Length;
        Play(oneSplatClipIds[nextOneSplat]);
        nextOneSplat++;
    }

    internal void PlayTapSFX()
    {
        Play(tapClipId);
    }

    internal void PlayVoice()
    {
        PlayRandom(voiceClipIds);
    }

    void PlayRandom(int[] clipIds)
    {
        if (clipIds == null || clipIds.Length == 0)
        {
            return;
        }
        Play(clipIds[Random.Range(0, clipIds.Length)]);
    }

    void Play(int clipId)
    {
        if (SoundController.Instance != null)
        {
            SoundController.Instance.PlayNewSound(false, clipId, false, true);
        }
        else
        {
            Debug.Log("SoundController has no instance set. Sound played too early.");
        }
    }
}
