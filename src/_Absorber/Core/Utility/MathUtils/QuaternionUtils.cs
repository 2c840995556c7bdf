using Unity.Mathematics;
using UnityEngine;

namespace _Absorber.Core.Utility.MathUtils
{
    /// <summary>
    /// Quaternion helpers for rotations that ease towards a target. SmoothDamp works like
    /// Mathf.SmoothDamp on the four components: the target is first taken on the same hemisphere as
    /// the current rotation (q and -q are the same rotation), the result is normalised, and the
    /// velocity (a quaternion derivative, identity-free) is kept orthogonal to the result so it does
    /// not drift. A smooth time of zero or less snaps to the target.
    /// </summary>
    public static class QuaternionUtils
    {
        public static Quaternion SmoothDamp(this Quaternion current, Quaternion target, ref Quaternion velocity,
            float smoothTime, float maxSpeed, float deltaTime)
        {
            if (smoothTime <= 0f || deltaTime <= 0f)
            {
                velocity = new Quaternion(0f, 0f, 0f, 0f);
                return smoothTime <= 0f ? target : current;
            }

            if (Quaternion.Dot(current, target) < 0f)
                target = new Quaternion(-target.x, -target.y, -target.z, -target.w);

            float vx = velocity.x, vy = velocity.y, vz = velocity.z, vw = velocity.w;
            var result = new Vector4(
                Mathf.SmoothDamp(current.x, target.x, ref vx, smoothTime, maxSpeed, deltaTime),
                Mathf.SmoothDamp(current.y, target.y, ref vy, smoothTime, maxSpeed, deltaTime),
                Mathf.SmoothDamp(current.z, target.z, ref vz, smoothTime, maxSpeed, deltaTime),
                Mathf.SmoothDamp(current.w, target.w, ref vw, smoothTime, maxSpeed, deltaTime)).normalized;

            var derivative = new Vector4(vx, vy, vz, vw);
            derivative -= Vector4.Dot(derivative, result) * result;
            velocity = new Quaternion(derivative.x, derivative.y, derivative.z, derivative.w);
            return new Quaternion(result.x, result.y, result.z, result.w);
        }

        public static Quaternion SmoothDamp(this Quaternion current, Quaternion target, ref Quaternion velocity,
            float smoothTime) =>
            SmoothDamp(current, target, ref velocity, smoothTime, float.PositiveInfinity, Time.deltaTime);

        public static Quaternion SmoothDamp(Quaternion current, Quaternion target, ref quaternion velocity,
            float smoothTime, float maxSpeed, float deltaTime)
        {
            Quaternion v = velocity;
            var result = SmoothDamp(current, target, ref v, smoothTime, maxSpeed, deltaTime);
            velocity = v;
            return result;
        }
    }
}
