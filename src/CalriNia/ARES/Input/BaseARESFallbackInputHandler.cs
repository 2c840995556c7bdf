/*
 * Supplies pointer rays for named pointers, tracks a select press from stylus sources, and relays
 * action start and end callbacks as events. GetRay stores the pointer position in an inherited
 * field and builds a forward ray. OnInputDown and OnInputUp form a press pair keyed by source ID
 * through inherited fields. The action callbacks mark each event as used after raising it.
 */
using System.Collections.Generic;
using System.Linq;

using CalriNia.VeldeLin.Definitions.InputService;
using CalriNia.Services.InputService;

using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;

using UnityEngine;

namespace CalriNia.ARES.Input
{
    public class BaseARESFallbackInputHandler : BaseCalriNiaInteractionPointerInputHandler, IMixedRealityInputHandler, ICalriNiaInputActionHandler
    {
        /// <summary>
        /// Serialized, so a list set in the inspector replaces these defaults; entries are matched
        /// as substrings of the pointer name.
        /// </summary>
        [SerializeField]
        private List<string> _rayPointerNames = new List<string>() {
            "DefaultControllerPointer",
            "GrabPointer",
            "ShellHandRayPointer",
        };

        protected List<string> RayPointerNames => _rayPointerNames;

        #region ICalriNiaInputActionHandler Implementations

        public event CalriNiaInputActionEventHandler<InputActionEventArgs> OnActionStartedEvent;

        public event CalriNiaInputActionEventHandler<InputActionEventArgs> OnActionEndedEvent;

        #endregion

        /// <summary>
        /// Set by a qualifying select down and cleared by the matching up, so an up without a prior
        /// down is ignored.
        /// </summary>
        private bool _isInputDown;

        protected override bool GetRay(IMixedRealityPointer pointer,  out Ray ray)
        {
            if (RayPointerNames.Any(s => pointer.PointerName.Contains(s)))
            {
                _currentPointerPosition = pointer.Position;
                var origin = pointer.Position;
                var rotation = pointer.Rotation;
                // The direction is the pointer's local forward rotated by its world rotation, so
                // the ray points where the pointer faces.
                ray = new Ray(origin, rotation * Vector3.forward);
                return true;
            }

            ray = default;
            return false;
        }

        protected bool IgnoreCallbackForMixedRealityInputHandler(InputEventData eventData)
        {
            // Returns true, meaning ignore, for any source whose name lacks the substring, so only
            // stylus sources reach the press logic.
            return !eventData.InputSource.SourceName.Contains("Stylus");
        }

        #region IMixedRealityInputHandler<INPUT_TYPE> Implementations

        /// <inheritdoc />
        public void OnInputDown(InputEventData eventData)
        {
            if (eventData.MixedRealityInputAction.Description != "Select")
            {
                return;
            }

            if (IgnoreCallbackForMixedRealityInputHandler(eventData))
            {
                return;
            }

            _isInputDown = true;

            // Records which source pressed so that OnInputUp can reject releases from other
            // sources.
            _currentSourceID = eventData.SourceId;
            _currentSourceIDAssigned = true;
        }

        /// <inheritdoc />
        public void OnInputUp(InputEventData eventData)
        {
            // The source check comes first, so a release from a different source returns before
            // any other test.
            if (_currentSourceID != eventData.SourceId)
            {
                return;
            }

            if (eventData.MixedRealityInputAction.Description != "Select")
            {
                return;
            }

            if (IgnoreCallbackForMixedRealityInputHandler(eventData))
            {
                return;
            }

            if (!_isInputDown)
            {
                return;
            }

            _isInputDown = false;

            _currentSourceIDAssigned = false;
        }

        #endregion IMixedRealityInputHandler<INPUT_TYPE> Implementations

        #region ICalriNiaInputActionHandler Implementations

        /// <inheritdoc />
        public void OnActionStarted(BaseInputEventData eventData)
        {
            OnActionStartedEvent?.Invoke(this, new InputActionEventArgs()
            {
                BaseInputEventData = eventData,
                MixedRealityInputAction = eventData.MixedRealityInputAction
            });

            // Marks the event as used after listeners run, so handlers further along the input
            // system see it as already handled.
            eventData.Use();
        }

        /// <inheritdoc />
        public void OnActionEnded(BaseInputEventData eventData)
        {
            OnActionEndedEvent?.Invoke(this, new InputActionEventArgs()
            {
                BaseInputEventData = eventData,
                MixedRealityInputAction = eventData.MixedRealityInputAction
            });

            eventData.Use();
        }

        #endregion ICalriNiaInputActionHandler Implementations
    }
}
