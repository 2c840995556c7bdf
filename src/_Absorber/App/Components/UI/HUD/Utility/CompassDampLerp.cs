/*
 * Scrolls the compass texture with the heading. Start gives the renderer its own copy of the
 * material and records the starting offset. Each LateUpdate shifts the horizontal offset by
 * Direction / 360, so 90 degrees moves it a quarter of the texture width.
 */
using System.Collections;
using UnityEngine;
using Microsoft.MixedReality.Toolkit.UI;

namespace _Absorber.App.Components.UI.HUD.Utility
{
    public class CompassDampLerp : MonoBehaviour
    {
        [SerializeField] private CompassController compass;
        [SerializeField] private Transform      meshTransform;

        private Material _matInstance;
        private Vector2  _initOffset;

        IEnumerator Start()
        {
            var renderer = meshTransform.GetComponentInChildren<Renderer>();
            if (renderer == null)
                yield break;

            _matInstance = new Material(renderer.material);
            renderer.material = _matInstance;
            _initOffset = _matInstance.GetTextureOffset("_MainTex");
           
        }

        private void LateUpdate()
        {
            var dir = _initOffset + new Vector2(compass.Direction / 360f, 0f);
            _matInstance.SetTextureOffset("_MainTex", dir);
        }
       
    }
}
