/*
 * On entering its animator state, sets the animator's "Action" integer parameter back to zero.
 */
using UnityEngine;

namespace _Absorber.App.Utility {
    public class ThrowRock : StateMachineBehaviour {
        private const string ACTION = "Action";

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            animator.SetInteger(ACTION, 0);
        }
    }
}
