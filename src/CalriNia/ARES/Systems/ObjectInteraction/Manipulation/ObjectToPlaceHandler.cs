/*
 * Base component for objects placed in the scene. It tracks whether placement is active, raises
 * events for mode and state changes, and defers self-destruction until placement has ended.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    public abstract class ObjectToPlaceHandler : CalriNiaGUIElement
    {
        #region Events

        /// <summary>
        /// Raised by the IsActive setter before the new value is stored, so a handler that reads
        /// IsActive still sees the old value.
        /// </summary>
        public virtual event EventHandler<bool> InTaptoPlaceMode;
        public event EventHandler<bool> OnActiveStateChanged;

        #endregion

        #region Fields

        [SerializeField]
        private Transform _placingObject;

        /// <summary>
        /// When set, Update destroys the GameObject on the first frame that IsActive is false.
        /// </summary>
        public bool _waitForDestroy;

        protected bool _isActive;

        public int ID;

        #endregion

        #region Properties

        public virtual Transform PlacingObject
        {
            // Without an assigned object, the handler places its own transform.
            get => _placingObject ? _placingObject : transform;
            set => _placingObject = value;
        }
        public virtual bool IsActive
        {
            get => _isActive;
            set
            {
                InTaptoPlaceMode?.Invoke(this, value);
                _isActive = value;
            }

        }
        public virtual bool AutoRelease { get; set; }

        public abstract bool HasManipulationPrivilege { get; set; }

        #endregion

        #region Methods

        protected virtual void Update()
        {
            if (!IsActive)
            {
                if (_waitForDestroy)
                {
                    // The flag set by Destroy() takes effect here, once placement has ended.
                    Destroy(gameObject);
                }
                return;
            }
        }

        public void Destroy()
        {
            _waitForDestroy = true;
        }

        /// <summary>
        /// Passing true activates the GameObject and false deactivates it.
        /// </summary>
        public void Hide(bool value)
        {
            gameObject.SetActive(value);
        }

        /// <summary>
        /// Does nothing in the base class; subclasses may override it.
        /// </summary>
        public virtual void SetSpawnPosition(float distance)
        {
            return;
        }

        public void DestroyImmediate()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Lets subclasses raise OnActiveStateChanged, because an event can only be invoked from
        /// the class that declares it.
        /// </summary>
        protected void OnActivateStateChangedCall(bool value)
        {
            OnActiveStateChanged?.Invoke(this, value);
        }

        #endregion
    }
}
