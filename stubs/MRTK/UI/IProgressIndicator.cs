// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.IProgressIndicator: a progress indicator that opens, shows progress and closes.
using System.Threading.Tasks;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public interface IProgressIndicator
    {
        Transform MainTransform { get; }

        ProgressIndicatorState State { get; }

        float Progress { get; set; }

        string Message { get; set; }

        Task OpenAsync();

        Task CloseAsync();

        Task AwaitTransitionAsync();

        void OpenImmediate();

        void CloseImmediate();
    }
}
