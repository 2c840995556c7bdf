/*
 * Image tracking GUI contract: holds a raycast, reacts when a target is found or lost, manages a
 * reference point visualizer, and switches the axes, image, collider and cancel permission.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.Raycast;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.ImageTracking
{
    public interface ICalriNiaImageTrackingGUIController : IGuiController
    {
        ICalriNiaRayCast RayCast { get; set; }
        void SetActive(bool isActive);
        void ImageTargetFound(Transform imageTargetTransform);
        void ImageTargetLost();
        /// <summary>
        /// Unlike the other calls, this one returns a Transform.
        /// </summary>
        Transform SetReferencePointVisualizer(Vector3 position, Quaternion rotation, Vector3 scale);
        void DeleteReferencePointVisualizer();
        void DecommissionProcessVisualizerIfExists();
        void SetCancelTrackingAllowedState(bool isAllowed);
        /// <summary>
        /// Rotation arrives as Euler angles, not a Quaternion.
        /// </summary>
        void SetImageTargetTransform(Vector3 position, Vector3 eulerRotation, Vector3 scale);
        void DisableVisualizerCollider();
        void ShowAxes(bool show);
        void ShowImage(bool show);
    }
}
