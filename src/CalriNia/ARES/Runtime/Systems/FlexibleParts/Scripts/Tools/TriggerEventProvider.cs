/*
 * Relays Unity's OnTriggerEnter on this GameObject as a TriggerEntered event carrying the entering
 * collider, raised through an overridable protected method.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts.Tools
{
    public class TriggerEventProvider : MonoBehaviour
    {
#pragma warning disable CS0067
        public event Action<Collider> TriggerEntered;
#pragma warning restore CS0067

        #region Unity API methods
        private void OnTriggerEnter(Collider other) => OnTriggerEntered(other);
        #endregion

        protected virtual void OnTriggerEntered(Collider other) => TriggerEntered?.Invoke(other);
    }
}
