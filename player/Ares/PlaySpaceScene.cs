using System;
using CalriNia.ARES.Input;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The ARES scene's play space (MRTK's MixedRealityPlayspace): the parent of the main camera that the fly and teleport
    /// navigation moves, with the listener that reports its moves; the navigation mediator's inspector field names it.
    /// </summary>
    public static class PlaySpaceScene
    {
        /// <param name="sceneComponent">The scene's object holding a component of the type (made once).</param>
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var playSpace = new GameObject("MixedRealityPlayspace");
            playSpace.AddComponent<TransformChangedListener>();
            var camera = GameObject.FindWithTag("MainCamera");
            if (camera != null) camera.transform.SetParent(playSpace.transform, false);
            SerializedData.Set(sceneComponent(typeof(FlyCameraNavigationMediator)), "_objectToMove", playSpace);
        }
    }
}
