/*
 * While the animator state is active, sets the "Yawn" trigger after a random wait of 10 to 20
 * seconds.
 */
using UnityEngine;

public class YawnTimer : StateMachineBehaviour
{
    float maxYawn = 10f;
    float yawnTimer = 10f;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        yawnTimer = 0f;
        maxYawn = Random.Range(10f, 20f);
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        yawnTimer += Time.deltaTime;

        if (yawnTimer >= maxYawn)
        {
            animator.SetTrigger("Yawn");
            // Restarting from zero reuses the same interval until the state is entered again.
            yawnTimer = 0;
        }
    }
}
