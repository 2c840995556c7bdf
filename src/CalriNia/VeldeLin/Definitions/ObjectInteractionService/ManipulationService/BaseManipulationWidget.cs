/*
 * Base GUI widget that follows the objects being manipulated. AddWidget runs Initialize, which
 * takes the main camera, the input handlers, the starting pose and the list of related objects.
 * SetManipulating then records whether a manipulation is running and, once it stops, snaps the
 * widget back to an origin that ManipulationUtilities computes from those objects. Initialize has
 * to run before SetManipulating(false), because ResetTransforms reads the stored object list.
 */
using CalriNia.VeldeLin.Utilities.ObjectInteractionUtils.ManipulationUtils;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.InputService;
using Microsoft.MixedReality.Toolkit.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    public abstract class BaseManipulationWidget : CalriNiaGUIElement
    {
        [SerializeField]
        [Header("BaseManipulationWidget")]
        protected Camera _camera;

        private ICalriNiaInteractionPointerInputHandler[] _inputHandlers;

        /// <summary>
        /// Static, so one flag is shared by every widget instance of every subclass: setting it
        /// from one widget changes what all the others see.
        /// </summary>
        protected static bool IsManipulating;
        private List<ManipulationObjectInformation> _relatedManipulationObjects;

        protected virtual void ResetTransforms(ReferenceSpace referenceSpace, ReferencePosition referencePosition)
        {
            transform.position = ManipulationUtilities.GetManipulationOriginPosition(referencePosition, _relatedManipulationObjects);
            transform.localScale = Vector3.one;

            if (referenceSpace == ReferenceSpace.Local)
            {
                transform.localRotation = Quaternion.identity;
            }
            else
            {
                // World space copies the first related object's rotation, so the list must hold at
                // least one entry when this branch runs.
                transform.rotation = _relatedManipulationObjects[0].Transform.rotation;
            }
        }

        public virtual void SetManipulating(bool manipulating, bool isActiveWidget, ReferenceSpace referenceSpace, ReferencePosition referencePosition)
        {
            IsManipulating = manipulating;
            if (!manipulating)
            {
                ResetTransforms(referenceSpace, referencePosition);
            }
        }
        
        protected virtual void Initialize(BaseManipulationWidgetArgs args)
        {
            _camera = CameraCache.Main;
            _inputHandlers = args.InputHandlers;
            UpdateTransform(args.Position, args.Rotation);
            _relatedManipulationObjects = args.RelatedManipulationObjects;
        }

        public void UpdateTransform(Vector3 position, Quaternion rotation)
        {
            transform.position = position;
            transform.rotation = rotation;
        }

        public virtual void AddWidget(BaseManipulationWidgetArgs args)
        {
            Initialize(args);
        }
    }
}
