/*
 * An animator state behaviour that calls OnFinish on an AnimatorTransition on the same object when
 * a state exits, provided that component exists and has a finish action set.
 */
namespace Zenlevel.HOG.UI
{
    using UnityEngine;

    public class TransitionStateMachineBehaviour : StateMachineBehaviour
    {
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateExit(animator, stateInfo, layerIndex);

            AnimatorTransition transition = animator.GetComponent<AnimatorTransition>();
            if (transition != null && transition.OnFinishAction != null)
            {
                transition.OnFinish();
            }
        }
    }
}
