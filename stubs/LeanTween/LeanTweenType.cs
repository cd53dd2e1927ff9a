// Working replacement for the LeanTween library: the ease curves the scripts name, with their formulas.
using UnityEngine;

/// <summary>
/// The library's LeanTweenType has many more curves, such as easeInCubic and easeOutBounce. Only
/// these ten exist here.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeInQuad,
    easeOutQuad,
    easeInSine,
    easeOutCirc,
    easeOutExpo,
    easeOutQuint,
    easeInOutQuart,
    easeInOutBack,
    easeOutElastic
}

internal static class LeanTweenEase
{
    /// Eased progress for a time ratio t in 0..1 (0 at the start, 1 at the end; back and elastic overshoot).
    internal static float Apply(LeanTweenType ease, float t)
    {
        if (t <= 0f)
        {
            return 0f;
        }
        if (t >= 1f)
        {
            return 1f;
        }
        switch (ease)
        {
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInSine:
                return 1f - Mathf.Cos(t * Mathf.PI / 2f);
            case LeanTweenType.easeOutCirc:
                return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
            case LeanTweenType.easeOutExpo:
                return 1f - Mathf.Pow(2f, -10f * t);
            case LeanTweenType.easeOutQuint:
                {
                    float u = t - 1f;
                    return 1f + u * u * u * u * u;
                }
            case LeanTweenType.easeInOutQuart:
                if (t < 0.5f)
                {
                    return 8f * t * t * t * t;
                }
                else
                {
                    float u = t - 1f;
                    return 1f - 8f * u * u * u * u;
                }
            case LeanTweenType.easeInOutBack:
                {
                    const float s = 1.70158f * 1.525f;
                    float u = t * 2f;
                    if (u < 1f)
                    {
                        return 0.5f * (u * u * ((s + 1f) * u - s));
                    }
                    u -= 2f;
                    return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
                }
            case LeanTweenType.easeOutElastic:
                {
                    const float period = 0.3f;
                    const float shift = period / 4f;
                    return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - shift) * (2f * Mathf.PI) / period) + 1f;
                }
            default:
                return t;
        }
    }
}
