// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.API.ModelTrackerCommands (model tracking SDK): commands to the model tracker; with no native tracker they fail.
using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core.API
{
    public static class ModelTrackerCommands
    {
        [Serializable]
        public class InitPose
        {
            public float[] t;
            public float[] r;

            public InitPose(Vector3 translation, Quaternion rotation)
            {
                t = new[] { translation.x, translation.y, translation.z };
                r = new[] { rotation.x, rotation.y, rotation.z, rotation.w };
            }
        }

        public static Task SetGlobalObjectPoseAsync(Worker worker, InitPose param) =>
            Task.FromException(new InvalidOperationException(TrackingManager.NotAvailable));
    }
}
