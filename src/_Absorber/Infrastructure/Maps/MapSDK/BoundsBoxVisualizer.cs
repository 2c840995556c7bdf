/*
 * Keeps a set of tagged child pieces framed around the footprint of a box collider, both in the
 * editor and in play. Awake sorts the children by tag into corner, top edge and bottom edge lists.
 * Every Update copies the collider's horizontal size into an optional second collider, places the
 * pieces at the collider's half extents pushed out by a margin, and refits a flat bounds transform
 * to the collider's footprint. In play, the bounds are also refit once the map reports that it has
 * fully loaded.
 */
using System.Collections.Generic;
using _Absorber.Core.Maps.Absorber;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.MapSDK
{
    [ExecuteAlways]
    public class BoundsBoxVisualizer : MonoBehaviour
    {
        [SerializeField] private BoxCollider mapBoxCollider;
        [SerializeField] private float colliderSize = 1.25f;
        [SerializeField] private BoxCollider largerBoxCollider;
        /// <summary>
        /// Fraction of the map's baseboard height at which the top edges and the upper four corners
        /// sit; with the default 0.7 and a baseboard height of 0.2, they sit at 0.14.
        /// </summary>
        [SerializeField] private float offsetFromBottomPercentage = .7f;
        [SerializeField] private Transform _northIcon;
        [SerializeField] private Transform _mapBounds;
        private List<Transform> corners = new(), topEdges = new(), bottomEdges = new();

        [SerializeField] private AbsorberMap _map;

        /// <summary>
        /// Margin added outward on each side, so the pieces sit just outside the collider's half
        /// extents.
        /// </summary>
        [SerializeField] private float offset;

        private void Awake()
        {
            // The result includes inactive children and this object itself; the lists keep
            // hierarchy order, which decides which piece each index in the setters moves.
            var children = GetComponentsInChildren<Transform>(true);
            // Falls back to the first map found in the scene when none is assigned in the
            // inspector.
            if (_map == null) _map = FindObjectOfType<AbsorberMap>();

            // The lists are filled only here, so pieces that are tagged or added later are never
            // placed.
            foreach (var child in children)
                if (child.CompareTag("Corner"))
                    corners.Add(child);
                else if (child.CompareTag("Top"))
                    topEdges.Add(child);
                else if (child.CompareTag("Bottom")) bottomEdges.Add(child);
        }

        private void Start()
        {
            StartAsync(this.GetCancellationTokenOnDestroy()).Forget();
        }

        private async UniTaskVoid StartAsync(System.Threading.CancellationToken cancelToken)
        {
            // In edit mode the component still runs, but the wait for map loading is skipped.
            if (!Application.isPlaying) return;

            // Polls once per frame until the map is loaded; the token ends the wait if this object
            // is destroyed first.
            await UniTask.WaitUntil(() => _map.IsMapFullyLoaded, PlayerLoopTiming.Update, cancelToken);
            if (cancelToken.IsCancellationRequested) return;

            ScaleBoundsToMap();
        }

        [ExecuteAlways]
        private void Update()
        {
            UpdateBoundBoxVisuals();
        }

        private void SetBottomEdges(Vector3 mapDimensions)
        {
            // With fewer than four bottom pieces, none of them is moved.
            if (bottomEdges.Count < 4) return;
            // Indices 0 and 2 run along x on the +z and -z sides; 1 and 3 are turned 90 degrees to
            // run along z on the +x and -x sides.
            bottomEdges[0].localPosition = new Vector3(-offset, 0, mapDimensions.z + offset);
            bottomEdges[0].localRotation = Quaternion.Euler(0, 0, 0);

            bottomEdges[1].localPosition = new Vector3(mapDimensions.x + offset, -offset, -offset);
            bottomEdges[1].localRotation = Quaternion.Euler(0, 90, 0);

            bottomEdges[2].localPosition = new Vector3(-offset, 0, -mapDimensions.z - offset);
            bottomEdges[2].localRotation = Quaternion.Euler(0, 0, 0);

            bottomEdges[3].localPosition = new Vector3(-mapDimensions.x - offset, -offset, -offset);
            bottomEdges[3].localRotation = Quaternion.Euler(0, 90, 0);
        }

        private void SetTopEdges(Vector3 mapDimensions)
        {
            if (topEdges.Count < 4) return;

            // Uses the same height as the upper ring of corners.
            var height = offsetFromBottomPercentage * _map.GetBaseBoardHeight();
            topEdges[0].localPosition = new Vector3(-offset, height, mapDimensions.z + offset);
            topEdges[0].localRotation = Quaternion.Euler(0, 0, 0);

            topEdges[1].localPosition = new Vector3(mapDimensions.x + offset, height, -offset);
            topEdges[1].localRotation = Quaternion.Euler(0, 90, 0);

            topEdges[2].localPosition = new Vector3(-offset, height, -mapDimensions.z - offset);
            topEdges[2].localRotation = Quaternion.Euler(0, 0, 0);

            topEdges[3].localPosition = new Vector3(-mapDimensions.x - offset, height, -offset);
            topEdges[3].localRotation = Quaternion.Euler(0, 90, 0);
        }

        private void SetCorners(Vector3 mapDimensions)
        {
            // The first four corners form the upper ring; the next four, when present, form the
            // ring at floor level.
            if (corners.Count < 4) return;
            var height = _map.GetBaseBoardHeight();
            //Far Left
            corners[0].localPosition = new Vector3(-mapDimensions.x - offset,
                offsetFromBottomPercentage * height, -mapDimensions.z - offset);
            corners[0].localRotation = Quaternion.Euler(0, 0, 0);

            //Far Right
            corners[1].localPosition = new Vector3(mapDimensions.x + offset,
                offsetFromBottomPercentage * height, -mapDimensions.z - offset);
            corners[1].localRotation = Quaternion.Euler(0, -90, 0);

            //Close Right
            corners[2].localPosition = new Vector3(mapDimensions.x + offset,
                offsetFromBottomPercentage * height, mapDimensions.z + offset);
            corners[2].localRotation = Quaternion.Euler(0, 180, 0);

            //Close Left
            corners[3].localPosition = new Vector3(-mapDimensions.x - offset,
                offsetFromBottomPercentage * height, mapDimensions.z + offset);
            corners[3].localRotation = Quaternion.Euler(0, 90, 0);

            // With four to seven corners, only the upper ring is placed.
            if (corners.Count < 8) return;
            //Far Left
            corners[4].localPosition = new Vector3(-mapDimensions.x - offset, 0f, -mapDimensions.z - offset);
            // The 180 degree turn about X flips the lower pieces upside down relative to the upper
            // ones.
            corners[4].localRotation = Quaternion.Euler(180, -90, 0);

            //Close Left
            corners[5].localPosition = new Vector3(-mapDimensions.x - offset, 0f, mapDimensions.z + offset);
            corners[5].localRotation = Quaternion.Euler(180, 0, 0);

            //Close Right
            corners[6].localPosition = new Vector3(mapDimensions.x + offset, 0f, mapDimensions.z + offset);
            corners[6].localRotation = Quaternion.Euler(180, 90, 0);

            //Far Right
            corners[7].localPosition = new Vector3(mapDimensions.x + offset, 0f, -mapDimensions.z - offset);
            corners[7].localRotation = Quaternion.Euler(180, 180, 0);
        }

        private void ScaleBoundsToMap()
        {
            var scale = mapBoxCollider.size;
            var center = mapBoxCollider.center;

            // The collider's center is taken through world space into this object's local space,
            // so the collider may sit on a different transform.
            var worldPos = mapBoxCollider.transform.TransformPoint(center);
            var localPos = transform.InverseTransformPoint(worldPos);

            // The height is flattened so the bounds cover only the footprint; the size is copied
            // in the collider's own units, without its transform's scale.
            scale.y = 1;
            localPos.y = 0;

            _mapBounds.localScale = scale;
            _mapBounds.localPosition = localPos;
        }

        private void UpdateBoundBoxVisuals()
        {
            // Half extents are passed to the setters, which mirror them to both sides of this
            // object's origin.
            var halfSize = mapBoxCollider.size / 2;

            if (largerBoxCollider != null)
            {
                // Only x and z follow the map collider; the larger collider keeps its own height
                // and vertical center.
                var newSize = new Vector3(mapBoxCollider.size.x, largerBoxCollider.size.y, mapBoxCollider.size.z);
                largerBoxCollider.size = newSize;

                var newPos = new Vector3(mapBoxCollider.center.x, largerBoxCollider.center.y, mapBoxCollider.center.z);
                largerBoxCollider.center = newPos;
            }

            SetCorners(halfSize);
            SetTopEdges(halfSize);
            SetBottomEdges(halfSize);
            // This also runs every frame, so the bounds keep up with collider changes in edit
            // mode.
            ScaleBoundsToMap();
        }
    }
}
