/*
 * Converts positions between a perspective camera and an orthographic camera by passing them
 * through screen space. Awake copies the cameras into static fields, so the static methods work
 * only after an instance has woken.
 */
using UnityEngine;

public class CameraTools : MonoBehaviour
{
    [SerializeField] Camera _PerspCam;
    [SerializeField] Camera _OrthCam;
    static Camera _PerspCam_;
    static Camera _OrthCam_;
    void Awake()
    {
        _PerspCam_ = _PerspCam;
        _OrthCam_ = _OrthCam;
    }

    internal static Vector3 PerspToOrth(Vector3 position)
    {
        Vector3 screenPoint = _PerspCam_.WorldToScreenPoint(position);
        // The screen point's z is a depth from the first camera and is reused as the distance from
        // the second.
        return _OrthCam_.ScreenToWorldPoint(screenPoint);
    }

    internal static Vector3 OrthToPersp(Vector3 position)
    {
        Vector3 screenPoint = _OrthCam_.WorldToScreenPoint(position);
        return _PerspCam_.ScreenToWorldPoint(screenPoint);
    }
}
