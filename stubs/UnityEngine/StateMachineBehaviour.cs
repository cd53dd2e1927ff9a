// Stand-in for the Unity engine's StateMachineBehaviour: a script attached to an Animator state (see
// Animator.AddBehaviour) that hears when the state is entered, each frame while it plays, and when it is left.
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        /// Each Animator has its own instances, as the engine gives every Animator its own copy.
        internal StateMachineBehaviour Copy()
        {
            return (StateMachineBehaviour)MemberwiseClone();
        }
    }
}
