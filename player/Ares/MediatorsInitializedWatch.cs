using System;
using CalriNia.VeldeLin.Core.Application;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The player's watch at the end of CalnoDex's "all services initialised" queue: the scene's objects register their
    /// callbacks (the mediators' initialisation) as they wake, and this object wakes last, so its callback runs once every
    /// callback before it has run. The queue stops at the first that throws, so it runs only when none did.
    /// </summary>
    public class MediatorsInitializedWatch : MonoBehaviour
    {
        public Action Reached;

        private void OnEnable()
        {
            CalnoDex.RegisterToAllServicesInitializedEvent(_ => Reached?.Invoke());
        }
    }
}
