/*
 * On entering its animator state, plays the state whose name matches a clip picked at random from
 * the list. A null or empty list does nothing.
 */
using UnityEngine;
using Random = UnityEngine.Random;

namespace _Absorber.App.Utility {
    public class RandomizeIdle : StateMachineBehaviour {
        public AnimationClip[] randomizeClips;
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
            base.OnStateEnter(animator, stateInfo, layerIndex);
            if (randomizeClips != null && randomizeClips.Length > 0)
                animator.Play(Animator.StringToHash(randomizeClips[Random.Range(0, randomizeClips.Length)].name));
        }
    }
}
