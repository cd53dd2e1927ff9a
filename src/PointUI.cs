using UnityEngine;
using DG.Tweening;

/// <summary>
/// Start and Update are empty, so this component does nothing.
/// </summary>
public class PointUI : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
