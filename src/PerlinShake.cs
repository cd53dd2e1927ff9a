/*
 * Shakes a camera by moving its local position in x and y with noise, then returns it to rest.
 * PlayShake stores the settings, stops any running shake and starts the Shake coroutine. The
 * shaking flag and originalCamPos are shared across runs, so a shake cut short by a new one passes
 * its rest position on to the next.
 */
using UnityEngine;
using System.Collections;

public class PerlinShake : MonoBehaviour {
	public bool test = false;
	public Camera _Cam;

	public float duration = 0.5f;
	public float speed = 1.0f;
	public float magnitude = 0.1f;
	bool shaking;
	Vector3 originalCamPos;

	public void PlayShake (float _duration, float _speed, float _magnitude) {
		duration = _duration;
		speed = _speed;
		magnitude = _magnitude;

		StopAllCoroutines ();
		StartCoroutine ("Shake");
	}

	public void PlayShake() {
		PlayShake (duration, speed, magnitude);
	}

	void Update() {
		if (test) {
			test = false;
			PlayShake (duration, speed, magnitude);
		}
	}

	IEnumerator Shake() {
		float elapsed = 0.0f;

		// A shake stopped by a new one never restored the position, so its start is kept.
		if (!shaking) {
			originalCamPos = _Cam.transform.localPosition;
		}
		shaking = true;

		// A random start point makes each shake follow a different stretch of the noise.
		float randomStart = Random.Range (-1000.0f, 1000.0f);

		while (elapsed < duration) {
			
			elapsed += Time.deltaTime;			

			float percentComplete = elapsed / duration;			
			// The shake stays at full strength for the first half, then fades out in a straight
			// line. For example, at 25% the clamp gives 0 and damper is 1, at 75% damper is 0.5,
			// and at 100% it is 0.
			float damper = 1.0f - Mathf.Clamp (2.0f * percentComplete - 1.0f, 0.0f, 1.0f);

			// map noise to [-1, 1]
			float alpha = randomStart + speed * percentComplete;
			float x = Util.Noise.GetNoise (alpha, 0.0, 0.0) * 2.0f - 1.0f;
			float y = Util.Noise.GetNoise (0.0, alpha, 0.0) * 2.0f - 1.0f;

			x *= magnitude * damper;
			y *= magnitude * damper;

			_Cam.transform.localPosition = originalCamPos + new Vector3(x, y, 0f);

			yield return null;
		}

		_Cam.transform.localPosition = originalCamPos;
		shaking = false;
	}


}
