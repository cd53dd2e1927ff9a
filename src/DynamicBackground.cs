/*
 * Slowly spins a stack of mood images at 8 degrees per second. Every 20 seconds it fades the first
 * image in the list in on top over 15 seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DynamicBackground : MonoBehaviour
{

    public List<RectTransform> moodRects;
    float degreesPerSecond = 8f;

    void Start()
    {
        SortBGs();
        InvokeRepeating("ChangeBackground", 20f, 20f);
    }

    void SortBGs()
    {
        // Makes every rect except the last transparent, so the last one starts out as the visible
        // image.
        for(int i = 0; i < moodRects.Count - 1; i++)
        {
            LeanTween.alpha(moodRects[i], 0f, 0.01f);
        }
    }



    void Update()
    {
        transform.Rotate(0f, 0f, degreesPerSecond * Time.deltaTime);
    }

    void ChangeBackground()
    {
        // The first rect moves to the end of the list and to the top of the draw order, so the
        // list cycles.
        RectTransform moodRect = moodRects[0];
        moodRects.RemoveAt(0);
        moodRects.Add(moodRect);
        moodRect.SetAsLastSibling();
        LeanTween.alpha(moodRect, 1f, 15f).setOnComplete(AlphaComplete);
    }

    void AlphaComplete()
    {
        // Hides whichever rect sits at index 2 at that moment, which needs at least three rects.
        LeanTween.alpha(moodRects[2], 0f, 0.01f);
    }
}
