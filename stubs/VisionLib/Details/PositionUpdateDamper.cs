// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.Details.PositionUpdateDamper (model tracking SDK): eases a transform toward the latest tracked pose.
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core.Details
{
    public class PositionUpdateDamper
    {
        private ModelTransform _target;
        private bool _valid;

        public void SetData(ModelTransform target)
        {
            _target = target;
            _valid = true;
        }

        public void Invalidate() => _valid = false;

        /// <summary>Moves <paramref name="transform"/> part of the way to the target; a smooth time of zero jumps there.</summary>
        public void Slerp(float smoothTime, GameObject target) => Slerp(smoothTime, target != null ? target.transform : null);

        public void Slerp(float smoothTime, Transform transform)
        {
            if (!_valid || transform == null) return;
            var amount = smoothTime <= 0 ? 1f : 1f - Mathf.Exp(-Time.deltaTime / smoothTime);
            transform.position = Vector3.Lerp(transform.position, _target.t, amount);
            transform.rotation = Quaternion.Slerp(transform.rotation, _target.r, amount);
            transform.localScale = Vector3.Lerp(transform.localScale, _target.s, amount);
        }
    }
}
