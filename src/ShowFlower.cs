using UnityEngine;

public class ShowFlower : StateMachineBehaviour {

	private float timeToWait;
	private float currentWaitingTime;
	private bool complete;

	// OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		complete = false;
		currentWaitingTime = 0;
		// Each entry draws its own delay of 0 to 0.3 seconds, so flowers entering together show at
		// staggered times.
		timeToWait = Random.Range(0f, 0.3f);
	}

	// OnStateUpdate is called on each Update frame between OnStateEnter and OnStateExit callbacks
	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex){
		if (!complete){
			currentWaitingTime += Time.deltaTime;
			if (currentWaitingTime >= timeToWait){
				animator.SetTrigger("NowShow");
				currentWaitingTime = 0;
				// Fire NowShow only once per entry.
				complete = true;
			}
		}
	}
}
