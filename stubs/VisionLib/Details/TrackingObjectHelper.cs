// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.Details.TrackingObjectHelper (model tracking SDK): here only its exception for unusable tracking targets.
using System;

namespace Visometry.VisionLib.SDK.Core.Details
{
    public static class TrackingObjectHelper
    {
        public class InvalidTargetException : Exception
        {
            public InvalidTargetException(string message) : base(message)
            {
            }
        }
    }
}
