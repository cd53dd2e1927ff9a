/*
 * Shakes _Cam for duration seconds by offsetting its local x and y with noise, then puts it back.
 * PlayShake stops any running shake and starts a new Shake coroutine. Setting test does the same
 * on the next frame.
 */
using System.Collections;
using System.Collections.Generic;
using Util;
using UnityEngine;

public class ShakeEffect : MonoBehaviour
{
    public bool test;

    public Transform _Cam;

    public float duration = 0.5f;
    public float speed = 1;
    public float magnitude = 0.1f;
    private bool shaking;
    private Vector3 originalCamPos;

    public void PlayShake(float _duration, float _speed, float _magnitude)
    {
        duration = _duration;
        speed = _speed;
        magnitude = _magnitude;
        StopAllCoroutines();
        StartCoroutine("Shake");
    }
    public void PlayShake()
    {
        PlayShake(duration, speed, magnitude);
    }
    private void Update()
    {
        if (test)
        {
            test = false;
            PlayShake(duration, speed, magnitude);
        }
    }
    private IEnumerator Shake()
    {
        float elapsed = 0.0f;

        // A shake stopped by a new one never restored the position, so its start is kept.
        if (!shaking)
        {
            originalCamPos = _Cam.transform.localPosition;
        }
        shaking = true;

        // A random offset into the noise, so each shake follows a different path.
        float randomStart = UnityEngine.Random.Range(-1000.0f, 1000.0f);

        while (elapsed < duration)
        {

            elapsed += Time.deltaTime;

            float percentComplete = elapsed / duration;
            // Full strength for the first half, then falling linearly to zero: at 75% done,
            // Clamp(0.5) gives a damper of 0.5.
            float damper = 1.0f - Mathf.Clamp(2.0f * percentComplete - 1.0f, 0.0f, 1.0f);
            // map noise to [-1, 1]
            float alpha = randomStart + speed * percentComplete;
            float x = Noise.GetNoise(alpha, 0.0, 0.0) * 2.0f - 1.0f;
            float y = Noise.GetNoise(0.0, alpha, 0.0) * 2.0f - 1.0f;
            x *= magnitude * damper;
            y *= magnitude * damper;



            // x and y offset the start position; z is kept.
            _Cam.transform.localPosition  = originalCamPos + new Vector3(x, y, 0f);
            yield return null;
        }
        // Returns exactly to the start position once duration has passed.
        _Cam.transform.localPosition  =originalCamPos;
        shaking = false;

    }
}
