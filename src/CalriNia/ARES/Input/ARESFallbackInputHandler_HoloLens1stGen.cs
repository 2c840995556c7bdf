/*
 * Builds the selection ray for first-generation HoloLens from the main camera toward the gaze
 * cursor. This happens only for pointers whose name contains an entry of RayPointerNames and only
 * while a gaze cursor exists. The event filtering of the base class is left unchanged.
 */
using System;
using System.Linq;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Input
{
    public class ARESFallbackInputHandler_HoloLens1stGen : BaseARESFallbackInputHandler
    {
        protected override bool GetRay(IMixedRealityPointer pointer, out Ray ray)
        {
            bool rayPointerPresent = RayPointerNames.Any(s => pointer.PointerName.Contains(s));
            // A missing gaze cursor leads to false even when the pointer name matches.
            if (rayPointerPresent && CoreServices.InputSystem.GazeProvider.GazeCursor != null)
            {
                _currentPointerPosition = pointer.Position;
                var position = CoreServices.InputSystem.GazeProvider.GazeCursor.Position;
                var cameraPosition = CameraCache.Main.transform.position;
                // The camera-to-cursor vector needs no normalization because Ray normalizes its
                // direction.
                ray = new Ray(cameraPosition, position - cameraPosition);
                return true;
            }

            ray = default;
            return false;
        }
    }
}
