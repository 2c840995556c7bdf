/*
 * Implements ICalriNiaRayCast with Unity physics queries and gives mesh renderers colliders so
 * those queries can hit them. Each query returns false with a null result when nothing is hit, and
 * otherwise returns the hit Transforms. Collider setup runs as a coroutine in two stages. It first
 * collects every MeshRenderer under the roots, then ensures a MeshCollider on each one, yielding
 * whenever a time budget is used up and reporting progress through the supplied handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Utilities.ComponentUtils;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.Raycast
{
    public class UnityRaycast : ICalriNiaRayCast
    {
        public void InitializeColliders(List<Transform> rootTransforms, EventHandler<SelectionPreparationEventArgs> progressFeedback)
        {
            // Returns at once. The colliders are added later as the routine is stepped, and the
            // handler receives a progress of 1 when all are done.
            CalnoDex.RemoteStartCoroutine(InitializeRootsRoutine(rootTransforms, progressFeedback));
        }

        public bool RayCastAll(Ray ray, float distance, out Transform[] result)
        {
            result = null;

            var hits = Physics.RaycastAll(ray, distance);
            if (hits == null || hits.Length == 0)
            {
                return false;
            }

            // Transforms keep the order Physics.RaycastAll returns; nothing here sorts them by
            // distance.
            result = hits.Select(h => h.transform).ToArray();
            return true;
        }

        public bool RayCast(Ray ray, float distance, out CalriNiaRayCastHit result)
        {
            result = default;
            bool success = Physics.Raycast(ray, out RaycastHit raycastHit, distance);
            if (!success)
            {
                return false;
            }
            
            // Only the closest hit's point and transform are kept.
            result = new CalriNiaRayCastHit()
            {
                HitPoint = raycastHit.point,
                HitObject = raycastHit.transform
            };
            
            return true;
        }

        public bool OverlapSphere(Vector3 position, float radius, out Transform[] result)
        {
            Collider[] hitColliders = Physics.OverlapSphere(position, radius);
            bool successfulHit = ProcessHit(hitColliders, out Transform[] hitObjects);
            result = successfulHit ? hitObjects : null;
            return successfulHit;
        }

        public bool OverlapBox(Vector3 position, Vector3 extends, Quaternion rotation, out Transform[] result)
        {
            // Unity reads extends as half extents, so (1,1,1) tests a 2×2×2 box.
            Collider[] hitColliders = Physics.OverlapBox(position, extends, rotation);
            bool successfulHit = ProcessHit(hitColliders, out Transform[] hitObjects);
            result = successfulHit ? hitObjects : null;
            return successfulHit;
        }

        private bool ProcessHit(Collider[] hitColliders, out Transform[] hitObjects)
        {
            if (hitColliders.Length == 0)
            {
                hitObjects = default;
                return false;
            }

            // One Transform per collider, so an object with several colliders appears more than
            // once.
            hitObjects = GetGameObjectsFromHitColliders(hitColliders);
            return true;
        }

        private Transform[] GetGameObjectsFromHitColliders(Collider[] hitColliders)
        {
            var hitObjects = new Transform[hitColliders.Length];
            for (int i = 0; i < hitColliders.Length; i++)
            {
                hitObjects[i] = hitColliders[i].transform;
            }
            return hitObjects;
        }

        private IEnumerator InitializeRootsRoutine(List<Transform> rootTransforms, EventHandler<SelectionPreparationEventArgs> progressFeedback)
        {
            // The budget is read once at the start and stays fixed for the whole run. At 60 frames
            // per second it allows about 16.7 ms of work before each yield.
            float deltaTime = Time.deltaTime * 1000; // seconds to milliseconds
            Stopwatch watch = new Stopwatch();
            watch.Start();
            
            List<MeshRenderer> meshRenderers = new List<MeshRenderer>();
            foreach (Transform root in rootTransforms)
            {
                meshRenderers.AddRange(root.GetComponentsInChildren<MeshRenderer>());
                if (watch.ElapsedMilliseconds > deltaTime)
                {
                    watch.Restart();
                    yield return null;
                }
            }

            // The same stopwatch and budget are passed on, so time already spent collecting counts
            // toward the next yield.
            yield return InitializeCollidersRoutine(rootTransforms, meshRenderers, watch, deltaTime, progressFeedback);
        }

        private IEnumerator InitializeCollidersRoutine(List<Transform> roots, List<MeshRenderer> renderers, Stopwatch watch, float deltaTime, EventHandler<SelectionPreparationEventArgs> progressFeedback)
        {
            float done = 0;
            int todo = renderers.Count;
            
            foreach (MeshRenderer meshRenderer in renderers)
            {
                meshRenderer.EnsureComponent<MeshCollider>();

                if (watch.ElapsedMilliseconds > deltaTime)
                {
                    watch.Restart();
                    progressFeedback.Invoke(this, new SelectionPreparationEventArgs(roots, done / todo));
                    yield return null;
                }
                
                // Counted after the progress check, so a reported fraction excludes the renderer
                // just handled.
                done++;
            }
            
            progressFeedback.Invoke(this, new SelectionPreparationEventArgs(roots, 1));
        }
    }
}
