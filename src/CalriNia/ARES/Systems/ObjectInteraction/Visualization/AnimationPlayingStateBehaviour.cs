/*
 * Animator state behaviour that, only when its debug flag is set, logs on state entry the
 * configured state name, the GameObject's name and the name and legacy flag of the first clip
 * playing on layer 0.
 */
using System;
using System.Text;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization {
    public class AnimationPlayingStateBehaviour : StateMachineBehaviour { 
        [SerializeField]
        private string _stateName;
        [SerializeField]
        private bool _showDebugLog;
        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Animations.AnimatorControllerPlayable controller) {
            // Returns before any clip lookup, so nothing is queried while logging is off.
            if (!_showDebugLog) {
                return;
            }
            // Queries layer 0 whatever layerIndex the state belongs to, and uses the first clip
            // returned.
            AnimatorClipInfo[] info = animator.GetCurrentAnimatorClipInfo(0);
            string clipInfo = GetClipInfo(info[0].clip);
            Debug.Log("Animation State Changed from " + _stateName + " " + animator.gameObject.name + " with clip: '" + clipInfo + "'");
        }

        private string GetClipInfo(AnimationClip clip) {
            StringBuilder sb = new StringBuilder();
            // AppendLine ends each entry with a newline, so the clip text inside the quotes spans
            // two lines.
            sb.AppendLine("Name: " + clip.name);
            sb.AppendLine(String.Format("Legacy: {0}",  clip.legacy));

            return sb.ToString();
        }
    }
}
