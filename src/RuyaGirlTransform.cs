/*
 * Flag, true at the start, that ScaleStart and ScaleComplete switch to mark whether a scaling is
 * in progress.
 */
using UnityEngine;

public class RuyaGirlTransform : MonoBehaviour
{
    public bool scaling = true;

    public void ScaleComplete()
    {
        scaling = false;
    }

    public void ScaleStart()
    {
        scaling = true;
    }
}
