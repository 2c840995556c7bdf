// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.ProgressIndicatorLoadingBar: a loading bar; opening and closing are immediate.
using System.Threading.Tasks;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class ProgressIndicatorLoadingBar : MonoBehaviour, IProgressIndicator
    {
        [SerializeField]
        private Transform mainTransform = null;

        private float progress;

        public Transform MainTransform => mainTransform != null ? mainTransform : transform;

        public ProgressIndicatorState State { get; private set; } = ProgressIndicatorState.Closed;

        public float Progress
        {
            get => progress;
            set => progress = Mathf.Clamp01(value);
        }

        public string Message { get; set; }

        public Task OpenAsync()
        {
            OpenImmediate();
            return Task.CompletedTask;
        }

        public Task CloseAsync()
        {
            CloseImmediate();
            return Task.CompletedTask;
        }

        /// <summary>
        /// This completes at once; in MRTK2 it waits while the state is Opening or Closing.
        /// </summary>
        public Task AwaitTransitionAsync() => Task.CompletedTask;

        public void OpenImmediate()
        {
            gameObject.SetActive(true);
            State = ProgressIndicatorState.Open;
        }

        public void CloseImmediate()
        {
            State = ProgressIndicatorState.Closed;
            gameObject.SetActive(false);
        }
    }
}
