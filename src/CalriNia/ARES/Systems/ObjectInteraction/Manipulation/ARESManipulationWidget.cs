/*
 * Scales a manipulation widget with its distance from the camera and forwards manipulation start,
 * update and end events to a set of GUI callbacks. Initialize must receive
 * ARESManipulationWidgetArgs so that the callbacks are stored; with any other args type, the later
 * event calls do nothing. Subclasses report manipulation through the three protected On... methods
 * and can add per-frame work in OnLateUpdate, which LateUpdate calls after the scaling step. If
 * the widget is destroyed while still manipulating, the end callback is sent first.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.InputService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    internal abstract class ARESManipulationWidget : BaseManipulationWidget
    {

        #region Fields

        /// <summary>
        /// Scaling only runs while no manipulation is in progress, so the widget keeps its size
        /// while it is being dragged.
        /// </summary>
        [SerializeField, Tooltip(" Shall the widget be scaled according to the distance from the camera?")]
        protected bool _scaleByDistance = true;
        /// <summary>
        /// With 0.15 and a distance of 2 units, the widget's scale becomes (0.3, 0.3, 0.3).
        /// </summary>
        [SerializeField, Tooltip("Factor to be used when scaling the widget according to the distance from the camera.\nIn 1 Unity unit distance from the Camera the widget will have the scale Vector3.one * DisplayScale")] protected float _displayScale = 0.15f;
        /// <summary>
        /// Lower bound on the uniform scale; the default of 0 lets the widget shrink freely.
        /// </summary>
        [SerializeField]
        protected float _minScale = 0f;

        /// <summary>
        /// Set in Initialize; stays null when the args are of the wrong type, and the
        /// null-conditional calls then skip every callback.
        /// </summary>
        private ManipulationGUIActions _guiActions;

        #endregion
        #region Methods

        private void LateUpdate()
        {
            // part 2 of display scaling
            // Update the scale of the widgets according to the distance from the camera
            if (!IsManipulating && _scaleByDistance)
            {
                // Distance between the widget and the camera, both measured in world space.
                float distanceFromCamera = Vector3.Distance(transform.position, _camera.transform.position);

                //set the view distance to clip 
                if (distanceFromCamera <= _camera.nearClipPlane)
                {
                    //skip this until distance is sufficient
                    return;
                }

                // The factor grows linearly with distance, so the widget keeps roughly the same
                // size on screen.
                Vector3 scale = _displayScale * distanceFromCamera * Vector3.one;

                // The scale is uniform, so checking the x component is enough.
                if (scale.x < _minScale)
                {
                    scale = new Vector3(_minScale, _minScale, _minScale);
                }

                transform.localScale = scale;
            }
            // The early return at the near clip plane skips this hook too.
            OnLateUpdate();
        }
        protected override void Initialize(BaseManipulationWidgetArgs args)
        {
            base.Initialize(args);

            // Base initialization has already run at this point, even when the type check fails.
            if (!(args is ARESManipulationWidgetArgs))
            {
                Debug.LogError("Wrong args type! Expected PivotAxesWidgetArgs", this);
                return;
            }

            _guiActions = ((ARESManipulationWidgetArgs)args).GUIActions;
        }
        public virtual void AddWidget(ARESManipulationWidgetArgs args)
        {
            // Copies pose, input handlers, target objects and reference position into plain base
            // args; the GUI callbacks are not passed on.
            var widgetInformation = args.WidgetInfo;

            List<ManipulationObjectInformation> relObjs = widgetInformation.ManipulationModel.ObjectsToManipulate;

            BaseManipulationWidgetArgs widgetArgs = new BaseManipulationWidgetArgs(widgetInformation.Position, widgetInformation.Rotation, widgetInformation.InputHandlers, relObjs, args.ManipulationModel.ReferencePosition);

            base.AddWidget(widgetArgs);
        }
        public override void OnDestroy()
        {
            if (IsManipulating)
            {
                // Sends the end callback so listeners are not left waiting in the started state.
                OnManipulationEnded();
            }

            base.OnDestroy();
        }
        protected virtual void OnLateUpdate()
        {

        }
        protected void OnManipulationStarted(ManipulationEventArgs args)
        {
            _guiActions?.OnStartManipulation?.Invoke(this, args);
        }
        protected void OnManipulating(ManipulationEventArgs args)
        {
            _guiActions?.OnUpdateManipulation?.Invoke(this, args);
        }
        protected void OnManipulationEnded()
        {
            _guiActions?.OnEndManipulation?.Invoke(this);
        }
        public virtual void UpdateWidget(ManipulationModel state)
        {

        }

        #endregion
    }
}
