using System;

namespace _Absorber.Core.Utility.MathUtils
{
    /// <summary>
    /// Double-precision counterparts of Unity's float helpers, for geographic values (degrees of
    /// latitude and longitude) that lose too much in single precision.
    /// </summary>
    public static class MathUtils
    {
        /// <summary>
        /// Mathf.SmoothDamp in double precision: moves current towards target like a critically
        /// damped spring that settles in about smoothTime seconds, never faster than maxSpeed, and
        /// never past the target.
        /// </summary>
        public static double SmoothDamp(double current, double target, ref double currentVelocity, double smoothTime,
            double maxSpeed, double deltaTime)
        {
            smoothTime = Math.Max(0.0001, smoothTime);
            double omega = 2.0 / smoothTime;
            double x = omega * deltaTime;
            double exp = 1.0 / (1.0 + x + 0.48 * x * x + 0.235 * x * x * x);

            double change = current - target;
            double originalTarget = target;
            double maxChange = maxSpeed * smoothTime;
            change = Math.Clamp(change, -maxChange, maxChange);
            target = current - change;

            double temp = (currentVelocity + omega * change) * deltaTime;
            currentVelocity = (currentVelocity - omega * temp) * exp;
            double output = target + (change + temp) * exp;

            if (originalTarget - current > 0.0 == output > originalTarget)
            {
                output = originalTarget;
                currentVelocity = (output - originalTarget) / deltaTime;
            }

            return output;
        }
    }
}
