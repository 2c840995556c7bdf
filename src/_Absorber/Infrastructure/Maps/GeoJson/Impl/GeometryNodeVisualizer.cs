/*
 * Lets a selected map node be dragged across the map surface. On pointer down it records how far
 * the pointer sits from the node's surface-level screen position, and on each drag it raycasts the
 * offset pointer onto the active map to find a new location. Selection swaps the renderer between
 * the default and selected materials and also gates dragging, while right-button drags are
 * ignored. _dragLoc is shared by selection, pointer down and drag, so a drag whose raycast misses
 * reapplies the last known location.
 */
using _Absorber.Core.Extensions;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility;
using MathUtils = _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using Microsoft.Geospatial;
using UnityEngine;
using UnityEngine.EventSystems;

namespace _Absorber.Infrastructure.Maps.GeoJson.Impl
{
    [AbsLog]
    public class GeometryNodeVisualizer : StaticGeometryNodeVisualizer
    {
        [SerializeField]
        private Renderer targetRenderer;

        [SerializeField]
        private Material defaultMaterial;

        [SerializeField]
        private Material selectedMaterial;

        [SerializeField]
        private bool allowAltControl;

        private bool _isSelected;
        /// <summary>
        /// Last location found under the pointer. It starts at the node's true location on select
        /// and is cleared on destroy.
        /// </summary>
        private NetworkLocation? _dragLoc;
        /// <summary>
        /// Added to the pointer's render point so the raycast aims at where the node meets the
        /// surface, not at where the pointer grabbed it.
        /// </summary>
        private Vector2 _screenSpaceOffset;

        /// <summary>
        /// Tearing the node down drops any pending drag location and restores the default material.
        /// </summary>
        protected override void KillableDestroy()
        {
            base.KillableDestroy();
            _dragLoc = null;
            if (targetRenderer != null)
                targetRenderer.material = defaultMaterial;
        }

        public override void OnPointerDown(PointerEventData data)
        {
            base.OnPointerDown(data);
            CalcScreenOffset(data);
            CalcDragLoc(data);
        }

        public override void OnDrag(PointerEventData eventData)
        {
            // Only a node that is currently selected follows the pointer.
            if (!_isSelected)
                return;

            if (eventData.button == PointerEventData.InputButton.Right)
                return; //Reserved button for altitude control

            base.OnDrag(eventData);

            CalcDragLoc(eventData);
            if (_dragLoc == null)
                return;

            // Works on a copy so _dragLoc keeps the raw raycast altitude, and repeated drag events
            // never stack the extra metre.
            NetworkLocation adjusted = _dragLoc.Value;
            adjusted.Altitude++; //When selected, the node height extends 1m
            UpdateLocation(adjusted, true);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            if (targetRenderer != null)
                targetRenderer.material = selectedMaterial;
            _isSelected = true;
            // Seeds the drag location so that a drag whose first raycast misses still has a
            // position to apply.
            _dragLoc = TrueLocation;
            base.OnSelect(eventData);
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            if (targetRenderer != null)
                targetRenderer.material = defaultMaterial;
            _isSelected = false;
            base.OnDeselect(eventData);
        }

        public override void SetManualSelected(bool isSelected)
        {
            base.SetManualSelected(isSelected);

            if (targetRenderer == null)
                return;

            // Only the material follows manual selection. _isSelected is left unchanged, so
            // calling this alone does not enable dragging.
            targetRenderer.material = isSelected ? selectedMaterial : defaultMaterial;
        }

        private void CalcDragLoc(PointerEventData eventData)
        {
            // Without primary raycaster data a screen point cannot be mapped to render space, so
            // the previous _dragLoc is kept.
            if (MathUtils.CanvasToTextureRaycasterData.PrimaryData == null)
                return;

            Vector2 renderPoint = MathUtils.CanvasToTextureRaycasterData.PrimaryData.TransformScreenPointToRenderPoint(eventData.position);
            renderPoint += _screenSpaceOffset;
            ActiveMapExtensions.MapRaycastResult result = ActiveMap.ActiveMap.Current.RaycastMapFromCanvasPoint(renderPoint);
            // A raycast that misses the map, or hits no surface, leaves _dragLoc unchanged.
            if (result.location == null || result.surface == null)
                return;

            _dragLoc = result.location.Value;
        }

        private void CalcScreenOffset(PointerEventData eventData)
        {
            if (MathUtils.CanvasToTextureRaycasterData.PrimaryData == null)
                return;

            float altitude = (float)MonoBehaviourSingleton<LocationMapService>.Instance.GetSurfaceAltitudeAtLocation(VisualLocation);

            // When the node already sits at surface altitude, the pointer position is used without
            // any offset.
            if (Mathf.Approximately(altitude, VisualLocation.Altitude))   //A very frequent case bc of hierachy.
            {
                _screenSpaceOffset = Vector2.zero;
                return;
            }

            // Projects the node's true position, lowered to surface altitude, into screen space.
            // The offset is that point minus the pointer's render point: a marker at (400,300)
            // with the pointer at (390,320) gives (10,-20).
            NetworkLocation atSurfaceAlt = TrueLocation;
            atSurfaceAlt.Altitude = altitude;
            Vector3 worldSpacePosition = ActiveMap.ActiveMap.Current.TransformLatLonAltToWorldPoint((LatLonAlt)atSurfaceAlt);
            Vector3 screenSpaceMarkerPos = Camera.main.WorldToScreenPoint(worldSpacePosition);
            Vector2 renderPoint = MathUtils.CanvasToTextureRaycasterData.PrimaryData.TransformScreenPointToRenderPoint(eventData.position);

            _screenSpaceOffset = (Vector2)screenSpaceMarkerPos - renderPoint;
        }
    }
}
