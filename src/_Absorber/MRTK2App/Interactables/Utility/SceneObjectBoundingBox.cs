/*
 * Swaps the bounding box renderer's shared material on manipulator events. Hover enter and
 * manipulation end show the hover material, and manipulation start shows the grab material.
 * Nothing switches the material back on hover exit.
 */
using System;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using Object = System.Object;

namespace _Absorber.MRTK2App.Interactables.Utility
{
    /// <summary>
    /// Simple material switcher for VR interactable bounding box
    /// </summary>
    public class SceneObjectBoundingBox : MonoBehaviour
    {
        [SerializeField] private ObjectManipulator objectManipulator;
        [SerializeField] private MeshRenderer boundingBoxRenderer;
        [SerializeField] private Material materialHover;
        [SerializeField] private Material materialGrab;

        private void SwitchToHoverMaterial(Object metadata)
        {
            // Assigning sharedMaterial sets the renderer's material without creating a
            // per-renderer instance.
            boundingBoxRenderer.sharedMaterial = materialHover;
        }

        private void SwitchToGrabMaterial(Object metadata)
        {
            boundingBoxRenderer.sharedMaterial = materialGrab;
        }

        private void Awake()
        {
            // Without an assigned manipulator, the nearest one on this object or its parents is
            // used. If none is found, the component does nothing.
            if (objectManipulator == null)
            {
                objectManipulator = GetComponentInParent<ObjectManipulator>();
            }

            if (objectManipulator == null)
            {
                return;
            }

            objectManipulator.OnHoverEntered.AddListener(SwitchToHoverMaterial);
            objectManipulator.OnManipulationStarted.AddListener(SwitchToGrabMaterial);
            objectManipulator.OnManipulationEnded.AddListener(SwitchToHoverMaterial);
        }
    }
}
