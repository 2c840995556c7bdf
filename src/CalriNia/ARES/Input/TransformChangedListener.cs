/*
 * Raises OnChanged at most once per frame, in LateUpdate, when the transform changed, clearing the
 * flag before invoking handlers.
 */
using System;

using UnityEngine;

namespace CalriNia.ARES.Input
{
    public class TransformChangedListener : MonoBehaviour
    {
        public event Action OnChanged;

        private void LateUpdate()
        {
            if (transform.hasChanged)
            {
                transform.hasChanged = false;
                OnChanged?.Invoke();
            }
        }
    }
}
