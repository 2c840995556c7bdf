/*
 * Builds the selection ray for HoloLens 2 from the matching pointer's own pose instead of from a
 * gaze cursor. A pointer matches when its name contains an entry of RayPointerNames.
 */
using System;
using System.Linq;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Animations;

namespace CalriNia.ARES.Input
{
    public class ARESFallbackInputHandler_HoloLens2 : BaseARESFallbackInputHandler
    {
        protected override bool GetRay(IMixedRealityPointer pointer, out Ray ray)
        {
            bool rayPointerPresent = RayPointerNames.Any(s => pointer.PointerName.Contains(s));
            if (rayPointerPresent)
            {
                _currentPointerPosition = pointer.Position;

                Vector3 position = pointer.Position;
                Quaternion rotation = pointer.Rotation;

                // Rotating the forward axis by the pointer's rotation makes the ray follow where
                // the pointer is aimed.
                ray = new Ray(position, rotation * Vector3.forward);
                return true;
            }

            ray = default;
            return false;
        }

    }
}
