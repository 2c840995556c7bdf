using UnityEngine;

namespace _Absorber.Infrastructure.Utility.GPUIExtensions
{
	/// <summary>
	/// One transform whose world matrix the GPU Instancer crowd positioning job reads each frame.
	/// </summary>
	public struct GpuiCrowdPositioningJobElement
	{
		public Transform TargetTransform;
	}
}
