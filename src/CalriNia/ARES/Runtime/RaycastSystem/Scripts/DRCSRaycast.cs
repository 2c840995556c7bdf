/*
 * Prepares scene models for a job-based raycast library and answers ray, ray-all, box and sphere
 * queries against it, turning the library's hit records into Unity transforms. InitializeColliders
 * hands a coroutine to CalnoDex.RemoteStartCoroutine. That coroutine first maps every Renderer
 * under each root to that root, then attaches and initializes a mesh component on each renderer.
 * It spreads the work over frames, yielding whenever a stopwatch passes the frame time measured at
 * the start. Progress goes to the caller's handler during the second pass and ends with a value of
 * 1; the query methods return false with a null or default result when nothing is hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Definitions.Raycast;
using CalriNia.VeldeLin.Utilities.ComponentUtils;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace CalriNia.ARES.Runtime.RaycastSystem.Scripts
{
    public class DRCSRaycast: ICalriNiaRayCast
    {
        public void InitializeColliders(List<Transform> rootTransforms, EventHandler<SelectionPreparationEventArgs> onDoneCallback)
        {
            CalnoDex.RemoteStartCoroutine(InitializeRootsRoutine(rootTransforms, onDoneCallback));
        }

        /// <summary>
        /// Returns the transforms of the renderers the library reports as hit, and on a miss result
        /// stays null. The empty array is only a starting value passed by ref, for the library to
        /// replace or fill.
        /// </summary>
        public bool RayCastAll(Ray ray, float distance, out Transform[] result)
        {
            result = null;
            var drcRay = new DynamicRaycastJobs.DRCRay(ray);
            var hits = new DynamicRaycastJobs.DRCHitInfo[] { };
            if (!DynamicRaycastJobs.DRCS.RayCastAll(drcRay, distance,
                    ref hits, true, default(LayerMask)))
                return false;
            
            result = hits.Select(h => h.hitObjectRenderer.transform).ToArray();
            return true;
        }

        /// <summary>
        /// On a hit, copies the hit point and the hit renderer's transform; on a miss, result is
        /// the default struct.
        /// </summary>
        public bool RayCast(Ray ray, float distance, out CalriNiaRayCastHit result)
        {
            result = default;
            var drcRay = new DynamicRaycastJobs.DRCRay(ray);
            DynamicRaycastJobs.DRCHitInfo hit = null;
            if (!DynamicRaycastJobs.DRCS.RayCast(drcRay, distance,
                    ref hit, true, default(LayerMask)))
                return false;
            
            result = new CalriNiaRayCastHit()
            {
                HitPoint = hit.hitPoint,
                HitObject = hit.hitObjectRenderer.transform
            };
            return true;
        }

        /// <summary>
        /// Both overlap queries go through ProcessHit, so a null or empty hit array yields false
        /// and a null result rather than an empty array.
        /// </summary>
        public bool OverlapBox(Vector3 position, Vector3 extends, Quaternion rotation, out Transform[] result)
        {
            DynamicRaycastJobs.DRCM[] hitObjects = null;
            DynamicRaycastJobs.DRCS.OverlapBox(position, extends, rotation, ref hitObjects, true, true);
            return ProcessHit(hitObjects, out result);
        }

        public bool OverlapSphere(Vector3 position, float radius, out Transform[] result)
        {
            DynamicRaycastJobs.DRCM[] hitObjects = null;
            DynamicRaycastJobs.DRCS.OverlapSphere(position, radius, ref hitObjects, false, true);
            return ProcessHit(hitObjects, out result);
        }

        private IEnumerator InitializeRootsRoutine(List<Transform> rootTransforms, EventHandler<SelectionPreparationEventArgs> progressFeedback)
        {
            // Per-frame budget in milliseconds, fixed from the frame that starts the routine: at
            // 60 fps Time.deltaTime is about 0.0167 s, giving about 16.7 ms of work before a
            // yield.
            var deltaTime = Time.deltaTime * 1000;
            var watch = new System.Diagnostics.Stopwatch();
            watch.Start();

            // Create a Dictionary where the key is the Renderer component and the value is the root object
            Dictionary<Renderer, Transform> rendererToTransformMap = new Dictionary<Renderer, Transform>();

            // Collect all renderers under the root and map them to the root object
            foreach (var root in rootTransforms)
            {
                var renderers = root.GetComponentsInChildren<Renderer>();
                foreach (var renderer in renderers)
                {
                    // Dictionary.Add throws if the renderer is already a key, so the roots must
                    // not contain one another; a renderer under two listed roots stops the
                    // routine.
                    rendererToTransformMap.Add(renderer, root);
                }

                // Checked once per root, not per renderer, so one large root can run past the
                // budget within a single frame.
                if (watch.ElapsedMilliseconds > deltaTime)
                {
                    watch.Restart();
                    yield return null;
                }
            }

            // Yielding the nested enumerator makes Unity run the second pass inside this
            // coroutine, so it starts only after every renderer has been collected.
            yield return InitializeCollidersRoutine(rootTransforms, rendererToTransformMap, watch, deltaTime, progressFeedback);

        }
        
        private IEnumerator InitializeCollidersRoutine(List<Transform> roots,
            Dictionary<Renderer, Transform> rendererToTransformMap, Stopwatch watch, float deltaTime, EventHandler<SelectionPreparationEventArgs> progressFeedback)
        {
            var progress = 0f;
            // Denominator for the reported fraction. If it is zero the loop never runs, and only
            // the final value 1 is reported.
            var count = rendererToTransformMap.Count;

            // Now that all renderers are collected, add DRC components
            foreach (var (renderer, rootTransform) in rendererToTransformMap)
            {
                switch (renderer)
                {
                    case MeshRenderer _:
                    {
                        // Static meshes get SRCMesh and skinned meshes get DRCMesh; other renderer
                        // types get neither but still get the marker component below. Initialize
                        // receives the topmost transform of the hierarchy, which can sit above the
                        // listed root.
                        var drc = renderer.EnsureComponent<DynamicRaycastJobs.SRCMesh>();
                        if (drc.Initialized == false)
                            drc.Initialize(renderer, rootTransform.root);
                        break;
                    }
                    case SkinnedMeshRenderer _:
                    {
                        var drc = renderer.EnsureComponent<DynamicRaycastJobs.DRCMesh>();
                        if (drc.Initialized == false)
                            drc.Initialize(renderer, rootTransform.root);
                        break;
                    }
                    default:
                        break;
                }

                renderer.gameObject.AddComponent<AresModelRenderer>();

                if (watch.ElapsedMilliseconds > deltaTime)
                {
                    watch.Restart();
                    // Progress is read before this renderer is counted: with 200 renderers, a
                    // yield on the 50th reports 49/200 = 0.245. The handler is invoked directly,
                    // so it must not be null.
                    progressFeedback.Invoke(this, new SelectionPreparationEventArgs(roots, progress/count));
                    yield return null;
                }

                progress++;
            }

            progressFeedback.Invoke(this, new SelectionPreparationEventArgs(roots, 1));
        }

        private T AddDrcComponent<T>(Renderer renderer) where T : Component
        {
            T drc = renderer.GetComponent<T>();
            if (!drc)
                drc = renderer.gameObject.AddComponent<T>();
            return drc;
        }

        /// <summary>
        /// Returns false and null for a null or empty array; otherwise returns true with one
        /// transform per hit component, in the library's order.
        /// </summary>
        private bool ProcessHit(DynamicRaycastJobs.DRCM[] hitObjects, out Transform[] result)
        {
            if (hitObjects == null || hitObjects.Length == 0)
            {
                result = null;
                return false;
            }
                
            result = GetGameObjectsFromDRCM(hitObjects);
            return true;
        }

        private Transform[] GetGameObjectsFromDRCM(IEnumerable<DynamicRaycastJobs.DRCM> hitObjects)
        {
            return hitObjects.Select(drcm => drcm.transform).ToArray();
        }
    }
}
