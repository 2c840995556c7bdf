/*
 * Tracks an upload's progress and derives its container state from that progress.
 */
using System.Collections.Generic;

namespace CalriNia.VeldeLin.Definitions.SceneManagement
{
    public class UploadInfo
    {
        private float _progress; // 0 -> pending, 1 -> ready
        public float Progress
        {
            get => _progress;
            set => SetProgress(value);
        }
        public GeneralImportService.ContainerState CurrentState { get; private set; }
        public int TaskId { get; set; }
        public IReadOnlyList<uint> NetworkIdentities { get; set; }

        /// <summary>
        /// Any value of 1 or more gives Ready, and anything else gives Pending. The value is not
        /// clamped: 1.5 is stored as 1.5 and gives Ready, while NaN gives Pending.
        /// </summary>
        private void SetProgress(float value)
        {
            _progress = value;
            if (_progress >= 1f)
            {
                CurrentState = GeneralImportService.ContainerState.Ready;
            }
            else
            {
                CurrentState = GeneralImportService.ContainerState.Pending;
            }
        }
    }
}
