/*
 * On each entry to the animator state, waits a random delay, then sets the "shroom-intro" trigger
 * once.
 */
using UnityEngine;

public class mushroomIntro : StateMachineBehaviour
{
    float timeToWait;
    float currentWaitingTime;
    bool complete;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        complete = false;
        currentWaitingTime = 0f;
        // Because 0.8f is a float, the float overload is used, so the delay can be any value from
        // 0 to 0.8 seconds.
        timeToWait = Random.Range(0, 0.8f);
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The flag stops the trigger from firing again until the state is re-entered.
        if(!complete)
        {
            currentWaitingTime += Time.deltaTime;

            if (currentWaitingTime >= timeToWait)
            {
                animator.SetTrigger("shroom-intro");
                complete = true;
            }
        }
        

        
    }
}
