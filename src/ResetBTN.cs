using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Its own Start does nothing; the rest comes from BaseBTN.
/// </summary>
public class ResetBTN : BaseBTN {

	// Use this for initialization
	void Start () {
		
	}
}
