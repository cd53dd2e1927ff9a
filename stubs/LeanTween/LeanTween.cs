// Working replacement for the LeanTween library: move, moveLocal, scale, rotate, alpha, color and value tweens
// that the frame loop advances once a frame by Time.deltaTime; cancel by GameObject or by id.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static int lastId;

    static LeanTween()
    {
        EngineLoop.Tweens += Update;
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, LTDescr.Kind.Move, time, to);
    }

    /// Moves to the target's position, following it if it moves meanwhile.
    public static LTDescr move(GameObject gameObject, Transform to, float time)
    {
        LTDescr d = Add(gameObject, LTDescr.Kind.MoveToTransform, time, to.position);
        d.toTransform = to;
        return d;
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, LTDescr.Kind.MoveLocal, time, to);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, LTDescr.Kind.Scale, time, to);
    }

    /// Turns to the given euler angles the short way round.
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        return Add(gameObject, LTDescr.Kind.Rotate, time, to);
    }

    /// Fades the alpha of the Image or Text on the RectTransform and below it.
    public static LTDescr alpha(RectTransform rectTransform, float to, float time)
    {
        return Add(rectTransform.gameObject, LTDescr.Kind.CanvasAlpha, time, new Vector3(to, 0f, 0f));
    }

    /// Blends the colour of the Image or Text on the RectTransform and below it.
    public static LTDescr color(RectTransform rectTransform, Color to, float time)
    {
        LTDescr d = Add(rectTransform.gameObject, LTDescr.Kind.CanvasColor, time, Vector3.zero);
        d.toColor = to;
        return d;
    }

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr d = Add(gameObject, LTDescr.Kind.ValueFloat, time, new Vector3(to, 0f, 0f));
        d.from = new Vector3(from, 0f, 0f);
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
    {
        return value(gameObject, from, to, time).setOnUpdate(callOnUpdate);
    }

    /// The callback gets the value and the share of the time passed (0..1, not eased).
    public static LTDescr value(GameObject gameObject, Action<float, float> callOnUpdateRatio, float from, float to, float time)
    {
        LTDescr d = value(gameObject, from, to, time);
        d.onUpdateRatio = callOnUpdateRatio;
        return d;
    }

    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
    {
        LTDescr d = Add(gameObject, LTDescr.Kind.ValueVector3, time, to);
        d.from = from;
        return d;
    }

    /// Stops every tween on the object; their onComplete is not called.
    public static void cancel(GameObject gameObject)
    {
        foreach (LTDescr d in tweens)
        {
            if (ReferenceEquals(d.gameObject, gameObject))
            {
                d.removed = true;
            }
        }
        tweens.RemoveAll(d => d.removed);
    }

    /// Stops the tween with that id; an id of a finished or cancelled tween does nothing.
    public static void cancel(int uniqueId)
    {
        foreach (LTDescr d in tweens)
        {
            if (d.uniqueId == uniqueId)
            {
                d.removed = true;
            }
        }
        tweens.RemoveAll(d => d.removed);
    }

    /// Drops every tween (a fresh start for a test, after EngineLoop.Reset).
    internal static void Clear()
    {
        foreach (LTDescr d in tweens)
        {
            d.removed = true;
        }
        tweens.Clear();
    }

    static LTDescr Add(GameObject gameObject, LTDescr.Kind kind, float time, Vector3 to)
    {
        if (gameObject == null)
        {
            throw new ArgumentNullException(nameof(gameObject), "LeanTween: the object to tween is null or destroyed.");
        }
        var d = new LTDescr(++lastId, gameObject, kind, time);
        d.to = to;
        tweens.Add(d);
        return d;
    }

    /// Once a frame: each tween steps; a finished one is removed, then its onComplete runs.
    static void Update()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.removed)
            {
                continue;
            }
            if (d.gameObject == null)
            {
                // The object was destroyed: the tween goes without calling back.
                d.removed = true;
                tweens.Remove(d);
                continue;
            }
            bool finished;
            try
            {
                finished = d.Step(dt);
            }
            catch (Exception e)
            {
                EngineLoop.Report(e, d.gameObject, "LeanTween update");
                finished = true;
                d.onComplete = null;
            }
            if (finished && !d.removed)
            {
                d.removed = true;
                tweens.Remove(d);
                try
                {
                    d.onComplete?.Invoke();
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e, d.gameObject, "LeanTween onComplete");
                }
            }
        }
    }
}
