/*
 * Provides a Unity ObjectPool of UI Toolkit elements that hides elements on release and makes them
 * visible again when taken. New elements get a dynamic-transform usage hint, and elements the pool
 * destroys are disposed if they implement IDisposable.
 */
using System;
using UnityEngine.Pool;
using UnityEngine.UIElements;
using _Absorber.AppUI.Utility.Style;

namespace _Absorber.AppUI.Controllers._Abstract
{
    public class VisualElementPool<T> : ObjectPool<T> where T : VisualElement, new()
    {
        /// <summary>
        /// With maxSize at 10000, a release that finds 10000 elements already pooled sends the
        /// element to OnDestroy instead of keeping it.
        /// </summary>
        public VisualElementPool( 
            bool collectionCheck = true, 
            int defaultCapacity = 20, 
            int maxSize = 10000)
            : base(CreateElement, OnGet, OnRelease, OnDestroy, collectionCheck, defaultCapacity, maxSize)
        {
        }

        private static T CreateElement()
        {
            var element = new T();
            element.usageHints = UsageHints.DynamicTransform;
            return element;
        }

        private static void OnGet(T element)
        {
            element.SetVisibility(Visibility.Visible);
        }

        private static void OnRelease(T element)
        {
            element.SetVisibility(Visibility.Hidden);
        }

        private static void OnDestroy(T element)
        {
            if (element is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }
    }
}
