/*
 * Draws straight lines from seed transforms to the world point under the pointer, and moves a
 * particle system to that point. MStart sets up each LineRenderer. StartLine supplies the seeds,
 * and LineUpdate redraws the lines. ResetLine hides them and clears the seeds, so StartLine must
 * be called again before the next LineUpdate.
 */
using UnityEngine;
using DG.Tweening;

public class RotationLine : MonoBehaviour {

	public LineRenderer[] _Line;
	public ParticleSystem fingerPs;
	[SerializeField] Camera _Cam;

	X[] seeds;

	internal void MStart () {
		for (int i = 0; i < _Line.Length; i++) {
			_Line [i].positionCount = 2;
			_Line [i].sortingLayerName = "Line";
			SpriteRenderer sprB = _Line [i].GetComponent<SpriteRenderer> ();
			if (sprB != null) {
				_Line[i].sortingLayerID = sprB.sortingLayerID;
				_Line[i].sortingOrder = sprB.sortingOrder;
			}

		}
	}
		
	internal void StartLine(X[] _seeds) {
		seeds = _seeds;
	}

	internal void LineUpdate () {
		Vector3 finger = _Cam.ScreenToWorldPoint (Input.mousePosition);
		// Fixes the pointer point to z = 10 whatever depth the camera conversion gave.
		finger.z = 10;
		fingerPs.transform.position = finger;
		// Seed i uses _Line[i], so _Line needs at least as many entries as there are seeds.
		for (int i = 0; i < seeds.Length; i++) {
			Vector3 lineStart = seeds [i].seedTransform.position;
			lineStart.y += 0.075f;
			_Line [i].gameObject.SetActive (true);
			_Line [i].SetPosition (0, lineStart);
			_Line [i].SetPosition (1, finger);
		}
		fingerPs.Play ();
	}

	internal void ResetLine () {
		for (int i = 0; i < _Line.Length; i++) {
			_Line [i].gameObject.SetActive (false);
		}
		fingerPs.Stop ();
		seeds = null;
	}
}
