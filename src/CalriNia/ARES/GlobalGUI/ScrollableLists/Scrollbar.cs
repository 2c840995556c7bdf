/*
 * Holds a scroll value and reports it in one of two ways. SetScrollValue raises
 * OnScrollValueChanged by default, or OnScrollValueSet when the caller turns off the change event.
 * The second route lets listeners such as a slider follow a value that was set from outside.
 * ScaleScrollbar forwards a size and orientation to every IScrollbarScalableObject found beneath
 * it.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    public class Scrollbar : MonoBehaviour, IScrollbar
    {
        public event EventHandler<ScrollConcreteValueEventArgs> OnScrollValueChanged;

        public event EventHandler<ScrollConcreteValueEventArgs> OnScrollValueSet;

        private float _scrollValue;

        public float ScrollValue => _scrollValue;

        public bool IsActive => gameObject.activeSelf;

        private IScrollbarScalableObject[] _scalableObjects;

        /// <summary>
        /// Returns early when the active state already matches, so repeated calls leave the object
        /// alone.
        /// </summary>
        public void SetActive(bool value)
        {
            if (value == IsActive)
            {
                return;
            }

            gameObject.SetActive(value);
        }

        public void SetScrollValue(float value, bool invokeChangedEvent = true)
        {
            _scrollValue = value;
            if  (invokeChangedEvent)
            {
                OnScrollValueChanged?.Invoke(this, new ScrollConcreteValueEventArgs(_scrollValue));
            }
            else
            {
                OnScrollValueSet?.Invoke(this, new ScrollConcreteValueEventArgs(_scrollValue));
            }

        }

        private void SetupScalableObjects()
        {
            if (_scalableObjects != null)
            {
                return;
            }

            // The objects are looked up once and then reused; by default only active children are
            // searched, so objects added or activated later are not scaled.
            _scalableObjects = GetComponentsInChildren<IScrollbarScalableObject>();
        }

        public void ScaleScrollbar(Vector2 scale, ScrollableListOrientation orientation)
        {
            SetupScalableObjects();

            // could also be implemented with a callback but this looks pretty fine.
            if (_scalableObjects != null)
            {
                foreach (var scalableObject in _scalableObjects)
                {
                    scalableObject.ScaleObject(scale, orientation);
                }
            }
        }
    }
}
