/*
 * Turns a grabbable clip into a pin for a wire: when its trigger touches a PhysicsPart that is not
 * yet fixed, it fixes that part, turns off dragging for the part and for the clip, and makes its
 * SolverHandler follow the part's transform. Event handlers are subscribed while the clip is
 * enabled and removed while it is disabled. Focus on the clip or on its clipped part shows a
 * delete button, and losing that focus starts the button's hide coroutine. Pressing delete raises
 * Deleted and destroys the clip. Destroying the clip releases the part, and destroying the parent
 * Wire destroys the clip.
 */
using System;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;
using ObjectManipulator = Microsoft.MixedReality.Toolkit.UI.ObjectManipulator;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Core
{
    public class WireClip : MonoBehaviour
    {
        /// <summary>
        /// Raised with this clip as the argument when the user starts manipulating the clip. Once
        /// the clip is attached its manipulator is turned off, so this stops firing.
        /// </summary>
        public event Action<WireClip> Grabbed;
        /// <summary>
        /// Raised only from the delete button, just before Destroy. It is not raised when the clip
        /// goes away because its wire was destroyed.
        /// </summary>
        public event Action<WireClip> Deleted;

        [SerializeField] private ObjectManipulator _objectManipulator;
        [SerializeField] private FlexibleParts.Scripts.Tools.TriggerEventProvider _triggerEventProvider;
        [SerializeField] private FlexibleParts.Scripts.UI.ClipFocusProvider clipFocusProvider;
        [SerializeField] private DeleteButtonBehaviour _deleteButtonBehaviour;
        [SerializeField] private Interactable _deleteButton;
        [SerializeField] private SolverHandler _solverHandler;

        private void Start()
        {
            // Sets the behaviour's Enabled flag first and then hides the button object, so the
            // button starts out invisible until focus shows it.
            _deleteButtonBehaviour.Enabled = true;
            
            _deleteButtonBehaviour.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            RegisterEvents();
        }

        private void OnDisable()
        {
            UnregisterEvents();
        }

        /// <summary>
        /// Unfixes the clipped part so the wire can move freely again. It also drops the Wire
        /// subscription so a destroyed clip is no longer called back.
        /// </summary>
        private void OnDestroy()
        {
            ReleasePart();

            if (_wire != null)
            {
                _wire.Destroyed -= Wire_OnDestroyed;
            }
        }

        private void RegisterEvents()
        {
            // Subscribed in OnEnable and removed in OnDisable, so a disabled clip ignores
            // triggers, focus changes, clicks and grabs.
            _triggerEventProvider.TriggerEntered += TriggerEventProvider_OnTriggerEntered;
            
            clipFocusProvider.FocusEntered += ClipFocusProvider_FocusEntered;
            clipFocusProvider.FocusExit += ClipFocusProvider_FocusExit;

            _deleteButton.OnClick.AddListener(DeleteButton_OnClick);
            
            _objectManipulator.OnManipulationStarted.AddListener(ObjectManipulator_OnManipulationStarted);
        }

        private void UnregisterEvents()
        {
            _triggerEventProvider.TriggerEntered -= TriggerEventProvider_OnTriggerEntered;
            
            clipFocusProvider.FocusEntered -= ClipFocusProvider_FocusEntered;
            clipFocusProvider.FocusExit -= ClipFocusProvider_FocusExit;
            
            _deleteButton.OnClick.RemoveListener(DeleteButton_OnClick);
            
            _objectManipulator.OnManipulationStarted.RemoveListener(ObjectManipulator_OnManipulationStarted);
        }

        /// <summary>
        /// Set once, on the first successful attach. ReleasePart does not clear it.
        /// </summary>
        private PhysicsPart _clippedPart;
        /// <summary>
        /// Parent Wire of the clipped part. It stays null when the part has no Wire parent, and
        /// then the clip does not follow the wire's destruction.
        /// </summary>
        private Wire _wire;

        /// <summary>
        /// A clip holds at most one part. A part that is already fixed, whether it is a chain end
        /// or held by another clip, is ignored and the clip stays free.
        /// </summary>
        private void AttachToPart(PhysicsPart physicPart)
        {
            if (_clippedPart != null)
            {
                Debug.LogError($"This Clip is already clipping a physical part of a flexible object!", this);
                return;
            }
            
            if (!physicPart.IsFixed)
            {
                physicPart.SetFixed(true);
                // Stops the user from dragging a part that is now pinned by the clip.
                physicPart.ObjectManipulator.enabled = false;

                var parent = physicPart.transform.parent;
                if (parent != null && parent.TryGetComponent(out Wire wire))
                {
                    wire.Destroyed += Wire_OnDestroyed;
                    _wire = wire;
                }
                else
                {
                    Debug.LogError($"Expected PhysicsPart to have a Wire as a parent! Wire Clip clean up will not work for this clip.", this);
                }

                // The clip's solvers now track the part's transform, so the clip follows the part
                // as it moves.
                _solverHandler.TransformOverride = physicPart.transform;
                _solverHandler.UpdateSolvers = true;
                
                _clippedPart = physicPart;
                _objectManipulator.enabled = false;
                
                // Ignores further trigger contacts, so nothing can reach the error branch above
                // while the clip stays enabled.
                _triggerEventProvider.TriggerEntered -= TriggerEventProvider_OnTriggerEntered;
            }
        }
        
        private void ReleasePart()
        {
            // Only a part that is still fixed is unfixed and made draggable again.
            if (_clippedPart != null && _clippedPart.IsFixed)
            {
                _clippedPart.SetFixed(false);
                _clippedPart.ObjectManipulator.enabled = true;
            }
        }

        private void TriggerEventProvider_OnTriggerEntered(Collider other)
        {
            // Only a collider whose own GameObject carries a PhysicsPart counts. Colliders on
            // child objects are ignored.
            if (!other.TryGetComponent(out PhysicsPart parentPhysicPart))
            {
                return;
            }
            
            AttachToPart(parentPhysicPart);
        }
        
        private void ClipFocusProvider_FocusExit(GameObject focusedObject)
        {
            // Losing focus on either the clip itself or the part it holds counts as losing focus
            // on the clip.
            if (focusedObject == _objectManipulator.gameObject || (_clippedPart != null && focusedObject == _clippedPart.gameObject))
            {
                _deleteButtonBehaviour.StartHideDeleteButtonCoroutine();
            }
        }
        
        private void ClipFocusProvider_FocusEntered(GameObject focusedObject)
        {
            if (focusedObject == _objectManipulator.gameObject || (_clippedPart != null && focusedObject == _clippedPart.gameObject))
            {
                _deleteButtonBehaviour.ShowDeleteButton();
            }
        }

        private void DeleteButton_OnClick()
        {
            // Deleted is raised before Destroy, so listeners still get a live clip. Unity destroys
            // the object at the end of the frame.
            OnDeleted(this);
            
            Destroy(gameObject);
        }

        private void ObjectManipulator_OnManipulationStarted(ManipulationEventData eventData)
        {
            OnGrabbed(this);
        }

        /// <summary>
        /// Destroying the clip also runs OnDestroy, which releases the clipped part.
        /// </summary>
        private void Wire_OnDestroyed()
        {
            Destroy(gameObject);
        }

        protected virtual void OnGrabbed(WireClip thisClip)
        {
            Grabbed?.Invoke(thisClip);
        }
        
        private void OnDeleted(WireClip thisClip)
        {
            Deleted?.Invoke(thisClip);
        }
    }
}
