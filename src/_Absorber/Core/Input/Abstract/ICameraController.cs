/*
 * Camera control contract. Input handlers call skew, zoom, move, pivot and focus methods, and the
 * owner drives the per-frame and physics-step updates. Update takes the frame's delta time, so it
 * is not Unity's parameterless Update message and has to be called explicitly.
 */
using _Absorber.Core.Maps.Locations;
using System;
using UnityEngine;

namespace _Absorber.Core.Input.Abstract
{
    public interface ICameraController
    {
        float RelativeZoomPosition { get; set; }
        void Skew(Vector2 direction);
        void Zoom(float direction, bool canZoomMap, bool directMapZoom);
        void SetMousePosition(Vector3 hitPositionSurface);
        void SetPivotPoint(Vector3 hitPositionSurface);
        /// <summary>
        /// The overload with a Location lets the caller supply the map coordinates of the pivot
        /// along with its surface point.
        /// </summary>
        void SetPivotPoint(Vector3 hitPositionSurface, Location mapLocation);
        bool Move(Vector2 mousePosition);
        /// <summary>
        /// usePivot defaults to true when the caller leaves it out.
        /// </summary>
        bool Move(Vector3 hitPositionSurface, bool usePivot = true);
        void ResetCamera();
        void Update(float deltaTime);
        void FixedUpdate();
        void FocusOn(Vector3 hitLocation);
        void OnViewModeButtonPressed(bool isOrtho);
        void ResetHeading();
        void SetFollowCamera(Camera userCamera);
        /// <summary>
        /// This is a property with a setter, not an event, so assigning it replaces any earlier
        /// handler instead of adding to it.
        /// </summary>
        Action<bool> ViewModeChanged { set; get; }
    }
}
