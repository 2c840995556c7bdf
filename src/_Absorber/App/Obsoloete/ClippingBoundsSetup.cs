/*
 * Singleton component that caches the ClippingBox required on its object during Awake and adds any
 * renderer passed to RegisterFrustrum to that box.
 */
using System;
using Microsoft.MixedReality.Toolkit.Utilities;
using _Absorber.Core.Singleton;
using UnityEngine;
namespace _Absorber.App.Obsoloete
{
    [Obsolete]
    [RequireComponent(typeof(ClippingBox))]
    public class ClippingBoundsSetup : MonoBehaviourSingleton<ClippingBoundsSetup>
    {
        private ClippingBox _box;

        public override void Awake()
        {
            base.Awake();
            _box = GetComponent<ClippingBox>();
        }

        public void RegisterFrustrum(Renderer render)
        {
            // The null-conditional skips the add if a renderer arrives before Awake has cached the
            // box.
            _box?.AddRenderer(render);
        }
    }
}
