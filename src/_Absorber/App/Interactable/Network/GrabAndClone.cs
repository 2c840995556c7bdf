/*
 * Connects a toolbox item's MRTK ObjectManipulator to the grab-and-clone logic of its base class
 * and lets the item sit in content lists as an IContentItemBehavior. While the item is enabled,
 * manipulation start passes the pointer centroid and the toolbox's unit count to OnGrab and pins
 * the toolbox header. Manipulation end passes the centroid to OnRelease. Most content-item methods
 * here are empty, so populating a list mainly sets the toggle flag.
 */
using System;
using _Absorber.App.Components.UI.Menu.Toolbox;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Popup;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Network;
using _Absorber.Infrastructure.Popup;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Serialization;
using Absorber;
using _Absorber.Infrastructure.Visual.Abstractions;
using ZLogger;

namespace _Absorber.App.Interactable.Network
{
    [AbsLog]
    public class GrabAndClone : GrabAndCloneBase, IContentItemBehavior
    {
        private ObjectManipulator _objectManipulator;
        private ToolboxDataHolder        _toolboxDataHolder;

        public string Text => string.Empty;
        
        /// <summary>
        /// Looked up in the children on first use and then cached. OnEnable and OnDisable both go
        /// through this property.
        /// </summary>
        protected ObjectManipulator ObjectManipulator => _objectManipulator ?? (_objectManipulator = GetComponentInChildren<ObjectManipulator>());

        protected ToolboxDataHolder ToolboxDataHolder
        {
            // Resolved from the parent hierarchy on first read and then cached. The setter
            // discards its value, so assigning has no effect.
            get => _toolboxDataHolder ?? (_toolboxDataHolder = GetComponentInParent<ToolboxDataHolder>());
            set { }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Both listeners are removed again in OnDisable, so enabling and disabling repeatedly
            // keeps one listener per event.
            ObjectManipulator.OnManipulationStarted.AddListener(OnManipulationStart);
            ObjectManipulator.OnManipulationEnded.AddListener(OnManipulationEnd);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            ObjectManipulator.OnManipulationStarted.RemoveListener(OnManipulationStart);
            ObjectManipulator.OnManipulationEnded.RemoveListener(OnManipulationEnd);
        }

        protected virtual void OnManipulationEnd(ManipulationEventData eventData)
        {
            OnRelease(eventData.PointerCentroid);
        }

        protected virtual void OnManipulationStart(ManipulationEventData eventData)
        {
            // The unit count comes from the enclosing toolbox, so all items under one
            // ToolboxDataHolder pass the same number.
            OnGrab(eventData.PointerCentroid, ToolboxDataHolder.NumberOfUnits);
            
            // Skipped when the toolbox has no handle.
            ToolboxDataHolder.ToolboxHandle?.ForcePinHeader();
        }

        public bool IsToggled {
            get;
            set;
        }
        public void SetText(string text)
        {
        }

        public GameObject GameObject => gameObject;
        public Behaviour Behaviour => this;

        public void SetImage(Sprite texture)
        {
        }

        public void SetImage(int imageId, Sprite texture)
        {
            SetImage(texture);
        }

        public void Enable()
        {
        }

        public void Disable()
        {
        }

        public void RegisterInteraction(Action<bool> callback)
        {
        }

        public void RegisterRightClickInteraction(Action callback)
        {
        }

        public void InitializeBehavior(IContentItemCreationArguments creationArguments)
        {
            // Falls back from Text to Name to an empty string. SetText ignores the result in this
            // class.
            SetText(creationArguments.Text ?? creationArguments.Name ?? string.Empty);
            SetImage(creationArguments.Image);
            
            // Registers a press only when the item is pressable and has a callback.
            // RegisterInteraction is empty here, so nothing is stored.
            if (creationArguments is {Pressable: true, OnPressed: not null})
            {
                RegisterInteraction(creationArguments.OnPressed);
            }
        
            // The only creation argument this class keeps.
            IsToggled = creationArguments.InitialState;
        }
        
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new (() => ZLog.GetLogger<GrabAndClone>());
        private static Microsoft.Extensions.Logging.ILogger Logger                   => _loggerLazy.Value;
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new (() => ZLog.GetLogger<GrabAndClone>());
            }
        }
    }
}
