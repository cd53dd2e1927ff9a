/*
 * When the animator enters the state, sets the "tapped" integer to a random value from 0 to 4 that
 * differs from the previous pick.
 */
using System.Collections.Generic;
using UnityEngine;

public class RuyaTapLogic : StateMachineBehaviour
{
    /// <summary>
    /// Static, so the last pick is shared by every animator that uses this behaviour.
    /// </summary>
    private static int previousTap = -1;
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {

        List<int> candidates = new List<int>();
        for (int i = 0; i<5; i++)
            if (i != previousTap)
                candidates.Add(i);
        StaticGameTools.Shuffle(candidates);
        animator.SetInteger("tapped", candidates[0]);
        previousTap = candidates[0];
    }
}
