/*
 * Starts a coroutine on Start that waits timeToWait seconds and then ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IntroScript : MonoBehaviour
{
    public float timeToWait;

    void Start()
    {
        StartCoroutine(BeginIntro());
    }

    private IEnumerator BeginIntro()
    {
        yield return new WaitForSeconds(timeToWait);
    
    }

}
