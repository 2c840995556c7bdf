/*
 * Converts handedness values between the toolkit's enum and Unity's XR hands enum, throwing
 * ArgumentOutOfRangeException for any value without a case.
 */
using UnityEngine.XR.Hands;

namespace _Absorber.MRTK2App.Interactables.Utility
{
    public static class HandednessConversionExtensions
    {        
        /// <summary>
        /// Both and Any collapse to Right, None and Other to Invalid, so converting back does not
        /// restore the original: Both comes back as Right and Other as None.
        /// </summary>
        public static Handedness ToUnityHandedness(this Microsoft.MixedReality.Toolkit.Utilities.Handedness handedness)
        {
            return handedness switch
            {
                Microsoft.MixedReality.Toolkit.Utilities.Handedness.None => Handedness.Invalid,
                Microsoft.MixedReality.Toolkit.Utilities.Handedness.Left => Handedness.Left,
                Microsoft.MixedReality.Toolkit.Utilities.Handedness.Right => Handedness.Right,
                Microsoft.MixedReality.Toolkit.Utilities.Handedness.Both => Handedness.Right,
                Microsoft.MixedReality.Toolkit.Utilities.Handedness.Other => Handedness.Invalid,
                Microsoft.MixedReality.Toolkit.Utilities.Handedness.Any => Handedness.Right,
                _ => throw new System.ArgumentOutOfRangeException(nameof(handedness), handedness, null)
            };
        }
        
        /// <summary>
        /// Only Invalid, Left and Right have cases; any other value throws.
        /// </summary>
        public static Microsoft.MixedReality.Toolkit.Utilities.Handedness ToMrtkHandedness(this Handedness handedness)
        {
            return handedness switch
            {
                Handedness.Invalid => Microsoft.MixedReality.Toolkit.Utilities.Handedness.None,
                Handedness.Left => Microsoft.MixedReality.Toolkit.Utilities.Handedness.Left,
                Handedness.Right => Microsoft.MixedReality.Toolkit.Utilities.Handedness.Right,
                _ => throw new System.ArgumentOutOfRangeException(nameof(handedness), handedness, null)
            };
        }
    }
}
