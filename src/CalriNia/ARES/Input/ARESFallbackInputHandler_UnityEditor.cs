/*
 * Builds the pointing ray for an editor fallback input handler, with an extra case for pointers
 * matched by a configurable name list. Those pointers aim from the main camera through the gaze
 * cursor. Other pointers use the base name list and the pointer's own pose.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;

using UnityEngine;

namespace CalriNia.ARES.Input
{
    public class ARESFallbackInputHandler_UnityEditor : BaseARESFallbackInputHandler
    {
        [SerializeField]
        private List<string> _hololens1RayPointerNames = new List<string>() {
            "GGV"
        };

        protected override bool GetRay(IMixedRealityPointer pointer,  out Ray ray)
        {

            // Matching is by substring. A pointer matched here whose gaze cursor is missing never
            // reaches the else branch, so it gets no ray.
            if (_hololens1RayPointerNames.Any(s => pointer.PointerName.Contains(s)))
            {
                if (CoreServices.InputSystem.GazeProvider.GazeCursor != null)
                {
                    _currentPointerPosition = pointer.Position;

                    var origin = CoreServices.InputSystem.GazeProvider.GazeCursor.Position;
                    var camPos = CameraCache.Main.transform.position;
                    ray = new Ray(camPos, origin - camPos);

                    return true;
                }
            }
            else if (RayPointerNames.Any(s => pointer.PointerName.Contains(s)))
            {
                _currentPointerPosition = pointer.Position;
                var origin = pointer.Position;
                var rotation = pointer.Rotation;
                ray = new Ray(origin, rotation * Vector3.forward);
                return true;
            }

            ray = default;
            return false;
        }
    }
}
