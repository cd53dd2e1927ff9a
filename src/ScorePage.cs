/*
 * Records the object's starting x position when Start runs.
 */
using UnityEngine;

public class ScorePage : MonoBehaviour {

    public float deafultPos;
    
	void Start () {
        deafultPos = transform.position.x;
    }
}
