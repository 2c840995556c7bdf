using Unity.Collections;
using Unity.Jobs;

namespace _Absorber.Core.Jobs.Structs
{
    public struct AlignToNormalJobData
    {
        /// <summary>
        /// Higher values will slow down smoothing
        /// </summary>
        public float speedFactor;

        /// <summary>
        /// Highest possible rotation before disabling this visual overlay
        /// </summary>
        public float maxRotation;
        
        /// <summary>
        /// Height above terrain, at which this entity will disable itself
        /// </summary>
        public float disableHeightAboveMap;

        /// <summary>
        /// A new copy is returned on each access, so changing it does not affect the default.
        /// </summary>
        public static AlignToNormalJobData DefaultData 
        {
            get => new() {
                speedFactor = 25,
                maxRotation = 30,
                disableHeightAboveMap = 0.05f,
            };
        }

    }
}
