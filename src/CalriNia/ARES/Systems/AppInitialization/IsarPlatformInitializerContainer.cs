/*
 * Holds a platform initialization setup assigned in the Unity inspector and exposes it read-only
 * through Setup.
 */
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using System;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.AppInitialization
{
    [Serializable]
    public class IsarPlatformInitializerContainer
    {
        [SerializeField]
        private CalriNiaPlatformInitializationSetup _setup;

        public CalriNiaPlatformInitializationSetup Setup
        {
            get => _setup;
        }
    }
}
