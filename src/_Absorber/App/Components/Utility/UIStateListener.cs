/*
 * Toggles renderers, object manipulators together with their colliders, and GameObjects on or off
 * from a boolean UI event. Start optionally fills the renderer and manipulator lists from the
 * children, then subscribes SetVisualState to the configured event type. It then applies the
 * event's stored metadata if that is a bool, or otherwise an off state when startOff is set.
 * OnDestroy unsubscribes the same method. Each state passes through reverseLogic before it is
 * applied.
 */
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Singleton;
using Microsoft.MixedReality.Toolkit.UI;
using Sirenix.OdinInspector;
using UnityEngine;
using static _Absorber.Core.Events.AbsorberUI.AbsorberUIEventHandler;

namespace _Absorber.App.Components.Utility
{
    /// <summary>
    /// Useful for components that listen for events in the UI. Change visual state of components based on UI events.
    /// </summary>
    public class UIStateListener : SerializedMonoBehaviour
    {
        [SerializeField]
        private EventStatusSerialized eventType;

        [SerializeField]
        private List<Renderer> meshRenderers;

        [SerializeField]
        private List<ObjectManipulator> objectManipulators;

        [SerializeField]
        private List<GameObject> gameObjects;

        [SerializeField]
        private bool autoPopulateRenders;

        [SerializeField]
        private bool reverseLogic;

        [SerializeField]
        private bool startOff;

        [SerializeField]
        internal struct EventStatusSerialized
        {
            public EventUIType EventType;
            public bool        DefaultStatus;
        }


        private void Start()
        {
            // Auto-population replaces the serialized renderer and manipulator lists with all
            // matching children, inactive ones included; the gameObjects list is left as
            // serialized.
            if (autoPopulateRenders)
            {
                meshRenderers    = gameObject.GetComponentsInChildren<Renderer>(true).ToList();
                objectManipulators = gameObject.GetComponentsInChildren<ObjectManipulator>(true).ToList();
            }

            MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.SubscribeToEvent(eventType.EventType,
                                                                                     SetVisualState
                                                                                    );

            // Stored metadata lets the listener pick up a state raised before it existed; data
            // that is not a bool falls through to the startOff branch.
            if (MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.TryGetMetadata(eventType.EventType,
                                                                                    out AbsorberUIEventData data
                                                                                   )
             && data.Data is bool)
            {
                SetVisualState(data);
            }
            else if (startOff)
            {
                // This fallback also passes through reverseLogic, so with reverseLogic set it ends
                // up enabling the targets.
                var off = new AbsorberUIEventData
                          {
                              Data = false
                          };
                SetVisualState(off );
            }
        }

        private void OnDestroy()
        {
            MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.UnsubscribeToEvent(eventType.EventType,
                                                                                       SetVisualState
                                                                                      );
        }

        private void SetVisualState(AbsorberUIEventData arg)
        {
            // Null events and non-bool payloads are ignored, leaving the current visual state
            // unchanged.
            if (arg?.Data is not bool active)
            {
                return;
            }

            // XOR flips the state only when reverseLogic is set: true with reverseLogic gives
            // false, and false gives true.
            active ^= reverseLogic;

            foreach (Renderer meshRenderer in meshRenderers)
            {
                meshRenderer.enabled = active;
            }
            foreach (var o in objectManipulators)
            {
                o.enabled = active;
                // The manipulator's collider on the same object is toggled too, so a hidden
                // manipulator also stops receiving physics and pointer hits.
                if (o.TryGetComponent(out Collider collider))
                {
                    collider.enabled = active;
                }
            }

            foreach (var go in gameObjects)
            {
                go.SetActive(active);
            }
        }
    }
}
