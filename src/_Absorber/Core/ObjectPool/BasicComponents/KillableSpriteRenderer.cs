/*
 * Resets a sprite renderer and its transform to defaults when its KillableDestroy hook runs, for
 * example when a KillableComponentController calls it on each of its components.
 */
using System.Collections.Generic;
using _Absorber.Core.ObjectPool.Abstract;
using Microsoft.Extensions.Logging;
using UnityEngine;

namespace _Absorber.Core.ObjectPool.BasicComponents
{
    [AbsLog]
    public class KillableSpriteRenderer : MonoBehaviour, IKillableComponent
    {
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private List<Material> defaultSharedMaterial = new();

        [HideInInspector]
        public SpriteRenderer SpriteRenderer => spriteRenderer;

        void IKillableComponent.KillableDestroy()
        {
            spriteRenderer.sortingOrder = 0;
            spriteRenderer.sprite = null;
            // An empty list leaves the renderer's current materials in place instead of clearing
            // them.
            if (defaultSharedMaterial.Count > 0)
            {
                spriteRenderer.SetSharedMaterials(defaultSharedMaterial);
            }
            // Position and rotation are reset relative to the parent, not in world space.
            transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            transform.localScale = Vector3.one;
        }
    }
}
