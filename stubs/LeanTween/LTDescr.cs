// Working replacement for the LeanTween library: one tween, its settings (delay, ease, callbacks) and its
// per-frame step. The start value is read when the tween starts (after its delay), like the library.
using System;
using UnityEngine;
using UnityEngine.UI;

public class LTDescr
{
    internal enum Kind
    {
        Move,
        MoveToTransform,
        MoveLocal,
        Scale,
        Rotate,
        CanvasAlpha,
        CanvasColor,
        ValueFloat,
        ValueVector3
    }

    internal readonly int uniqueId;
    internal readonly GameObject gameObject;
    internal readonly Kind kind;
    internal readonly float time;
    internal Vector3 from;
    internal Vector3 to;
    internal Color fromColor;
    internal Color toColor;
    internal Transform toTransform;
    internal float delay;
    internal float passed;
    internal bool started;
    internal bool removed;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action<float> onUpdateFloat;
    internal Action<float, float> onUpdateRatio;
    internal Action<Vector3> onUpdateVector3;
    internal Action onComplete;

    internal LTDescr(int uniqueId, GameObject gameObject, Kind kind, float time)
    {
        this.uniqueId = uniqueId;
        this.gameObject = gameObject;
        this.kind = kind;
        // A zero-length tween still takes one frame and ends on its end value.
        this.time = time > 0f ? time : 1e-6f;
    }

    /// The id LeanTween.cancel(int) takes.
    public int id { get { return uniqueId; } }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        onUpdateFloat = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<Vector3> onUpdate)
    {
        onUpdateVector3 = onUpdate;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    /// One frame of dt seconds; true when the tween has reached its end this frame.
    internal bool Step(float dt)
    {
        if (delay > 1e-5f)
        {
            // The frame that uses up the delay does not move yet, as in the library.
            delay -= dt;
            return false;
        }
        if (!started)
        {
            started = true;
            Begin();
        }
        passed += dt;
        bool finished = passed >= time - 1e-5f;
        if (finished)
        {
            passed = time;
        }
        float ratio = passed / time;
        Apply(finished ? 1f : LeanTweenEase.Apply(ease, ratio), ratio, finished);
        return finished;
    }

    void Begin()
    {
        Transform t = gameObject.transform;
        switch (kind)
        {
            case Kind.Move:
            case Kind.MoveToTransform:
                from = t.position;
                break;
            case Kind.MoveLocal:
                from = t.localPosition;
                break;
            case Kind.Scale:
                from = t.localScale;
                break;
            case Kind.Rotate:
                from = t.eulerAngles;
                to = new Vector3(ClosestAngle(from.x, to.x), ClosestAngle(from.y, to.y), ClosestAngle(from.z, to.z));
                break;
            case Kind.CanvasAlpha:
                {
                    Color? c = GetColor(gameObject);
                    from = new Vector3(c.HasValue ? c.Value.a : 1f, 0f, 0f);
                    break;
                }
            case Kind.CanvasColor:
                fromColor = GetColor(gameObject) ?? Color.white;
                break;
        }
    }

    /// The angle equal to `to` (give or take whole turns) that lies nearest `from`, so a rotation takes the short way.
    static float ClosestAngle(float from, float to)
    {
        float best = to;
        foreach (float candidate in new[] { to - 360f, to + 360f })
        {
            if (Mathf.Abs(candidate - from) < Mathf.Abs(best - from))
            {
                best = candidate;
            }
        }
        return best;
    }

    void Apply(float eased, float ratio, bool finished)
    {
        Transform t = gameObject.transform;
        if (kind == Kind.MoveToTransform && toTransform != null)
        {
            // Follows the target while it moves.
            to = toTransform.position;
        }
        Vector3 value = finished ? to : from + (to - from) * eased;
        switch (kind)
        {
            case Kind.Move:
            case Kind.MoveToTransform:
                t.position = value;
                break;
            case Kind.MoveLocal:
                t.localPosition = value;
                break;
            case Kind.Scale:
                t.localScale = value;
                break;
            case Kind.Rotate:
                t.eulerAngles = value;
                break;
            case Kind.CanvasAlpha:
                SetAlphaRecursive(t, value.x);
                break;
            case Kind.CanvasColor:
                {
                    Color c = finished ? toColor : new Color(
                        fromColor.r + (toColor.r - fromColor.r) * eased,
                        fromColor.g + (toColor.g - fromColor.g) * eased,
                        fromColor.b + (toColor.b - fromColor.b) * eased,
                        fromColor.a + (toColor.a - fromColor.a) * eased);
                    SetColorRecursive(t, c);
                    break;
                }
        }
        onUpdateFloat?.Invoke(value.x);
        onUpdateRatio?.Invoke(value.x, ratio);
        onUpdateVector3?.Invoke(value);
    }

    static Color? GetColor(GameObject go)
    {
        Image image = go.GetComponent<Image>();
        if (image != null)
        {
            return image.color;
        }
        Text text = go.GetComponent<Text>();
        if (text != null)
        {
            return text.color;
        }
        return null;
    }

    /// The alpha of the object's Image or Text and of those below it (the library's default recursion).
    static void SetAlphaRecursive(Transform t, float alpha)
    {
        Image image = t.GetComponent<Image>();
        if (image != null)
        {
            Color c = image.color;
            c.a = alpha;
            image.color = c;
        }
        Text text = t.GetComponent<Text>();
        if (text != null)
        {
            Color c = text.color;
            c.a = alpha;
            text.color = c;
        }
        foreach (Transform child in t.children)
        {
            SetAlphaRecursive(child, alpha);
        }
    }

    /// The colour of the object's Image or Text and of those below it.
    static void SetColorRecursive(Transform t, Color color)
    {
        Image image = t.GetComponent<Image>();
        if (image != null)
        {
            image.color = color;
        }
        Text text = t.GetComponent<Text>();
        if (text != null)
        {
            text.color = color;
        }
        foreach (Transform child in t.children)
        {
            SetColorRecursive(child, color);
        }
    }
}
