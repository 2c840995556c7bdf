/*
 * Builds the selection ray for handheld devices and filters which pointer events the fallback
 * handler reacts to. A ray is made only for pointers whose name contains an entry of
 * RayPointerNames, and only while a gaze cursor exists. The ray starts at the main camera and
 * points toward the gaze cursor. Pointer events are accepted only from "Other"-type sources whose
 * source name matches one of the same entries.
 */
using System;
using System.Linq;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Input
{
    public class ARESFallbackInputHandler_Handheld : BaseARESFallbackInputHandler
    {
        protected override bool GetRay(IMixedRealityPointer pointer, out Ray ray)
        {
            bool rayPointerPresent = RayPointerNames.Any(s => pointer.PointerName.Contains(s));

            // Without a gaze cursor, no ray is made and the method returns false even for a
            // matching pointer.
            if (rayPointerPresent && CoreServices.InputSystem.GazeProvider.GazeCursor != null)
            {
                // The pointer's own position goes into the shared field, although the ray itself
                // comes from the gaze cursor.
                _currentPointerPosition = pointer.Position;
                var position = CoreServices.InputSystem.GazeProvider.GazeCursor.Position;
                var cameraPosition = CameraCache.Main.transform.position;
                // The direction is left unnormalized because Unity's Ray constructor normalizes
                // it.
                ray = new Ray(cameraPosition, position - cameraPosition);
                return true;
            }

            ray = default;
            return false;
        }
        
        //is not non hand or controller pointer but an internal pointer
        protected override bool IgnoreCallback(MixedRealityPointerEventData eventData)
        {
            // Returning true ignores the event, so events without a pointer or without a source
            // are dropped.
            if (eventData.Pointer == null || eventData.Pointer.InputSourceParent == null)
            {
                return true;
            }
            return !(eventData.Pointer.InputSourceParent.SourceType == InputSourceType.Other && RayPointerNames.Any(s => eventData.Pointer.InputSourceParent.SourceName.Contains(s)));
        }
    }
}
