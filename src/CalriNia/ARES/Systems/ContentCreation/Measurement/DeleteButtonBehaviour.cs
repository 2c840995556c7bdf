/*
 * Shows and hides a delete button in response to calls from other code. Showing activates the
 * GameObject and cancels any pending hide. Hiding is delayed by a coroutine, and after the wait
 * the button is deactivated only if the primary pointer is not focused on it. Every public call
 * does nothing while Enabled is false. The last started coroutine is tracked so that a later show
 * or the object's destruction can stop it.
 */
using Microsoft.MixedReality.Toolkit;
using System.Collections;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation.Measurement
{
    public class DeleteButtonBehaviour : CalriNiaGUIElement
    {
        [Tooltip("After how many seconds should the delete button hide.")]
        public float _buttonHidingTime = 1.5f;
    
        private Coroutine _currentCoroutine;
    
        public bool Enabled { get; set; }

        /// <summary>
        /// True only when a focus provider and a primary pointer exist and that pointer's focused
        /// object is this very GameObject; focus on a child object does not count.
        /// </summary>
        private bool IsDeleteButtonInFocus
        {
            get
            {
                if (CoreServices.FocusProvider == null)
                    return false;

                var primaryPointer = CoreServices.FocusProvider.PrimaryPointer;
                if (primaryPointer == null)
                    return false;

                var focusedObj = CoreServices.FocusProvider.GetFocusedObject(primaryPointer);

                if (focusedObj == gameObject)
                {
                    return true;
                }

                return false;
            }
        }

        public void ShowDeleteButton()
        {
            if (!Enabled)
                return;
        
            // Stops a hide that is still waiting, so a button shown again during the delay is not
            // switched off when the old timer runs out.
            if (_currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);
            }

            gameObject.SetActive(true);
        }
    
        public void StartHideDeleteButtonCoroutine()
        {
            if (!Enabled)
                return;
        
            // An inactive GameObject cannot run coroutines in Unity, and there is nothing to hide
            // anyway.
            if (!gameObject.activeSelf)
                return;

            _currentCoroutine = StartCoroutine(HideDeleteButtonCoroutine());
        }

        private IEnumerator HideDeleteButtonCoroutine()
        {
            yield return new WaitForSeconds(_buttonHidingTime);

            // If the pointer is on the button when the delay ends, it stays visible until the next
            // StartHideDeleteButtonCoroutine call.
            if (!IsDeleteButtonInFocus)
            {
                HideDeleteButton();
            }
        }
    
        private void HideDeleteButton()
        {
            gameObject.SetActive(false);
        }

        public override void OnDestroy()
        {
            if (_currentCoroutine != null)
            {
                StopCoroutine(_currentCoroutine);
            }
        }
    }
}
