/*
 * Picks a level-of-detail index for one mesh object from a Unity CullingGroup that tracks a single
 * bounding sphere against distance bands, then reports that index to the owning DRCM. The
 * constructor or SetupLODs fills cullDists with the cullDist of each MeshData entry. Init builds
 * the group from those distances and the renderer bounds, and UpdateCullGroup keeps the sphere on
 * the renderer. Unity raises OnLODChanged when the band or visibility changes, and CleanUp
 * disposes the group.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DynamicRaycastJobs
{
    [System.Serializable]
    public class DRCLOD
    {
        [Tooltip("If this toggle is enabled, the meshes loaded into LOD slots below will be used to replace the one that the MeshRenderer/SkinMeshRenderer object is using. The effect is that you will get different meshes visible in the scene based on the culling distance and current active LOD level!")]
        public bool swapLODMeshes;

        [Tooltip("This option will force the culling group to use the lowest LOD level if the object is culled ( when not visible to the culling camera, e.g. behind the player in a FPS shooter game or in case the player is looking up or down ). The point is that originally if the object is behind the culling camera it still might use the highest LOD level if it's close enough. Where this helps !? DRCS provides OverlapBox and OverlapSphere methods which can use the BBOX or the mesh for intersection tests. In case you use the mesh for intersection with these methods and not the BBOX you will probably want to use the lowest LOD. This is kind of optimization which might not be that useful in every case. But having it enabled is not a bad idea !")]
        public bool lowestLODWhenIsCulled;

        [Tooltip("Toggle this option to force using the mesh data for specific slot only for intersection tests.")]
        public bool forceSingleIntersectionSlot;

        [Tooltip("The slot ID to be used for intersection tests when 'forceSingleIntersectionSlot' is ON")]
        public uint forcedIntersectionSlotID;

        public bool isCulled;
        public bool isCulledByDist;
        public bool isInitialized;

        /// <summary>
        /// Band index from the last callback, used as a MeshData index; culled objects get the
        /// choice made in OnLODChanged.
        /// </summary>
        public int currentLOD_ID;

        public readonly static Color[] lodColors = new Color[]{
                new Color(0.483f, 0.621f, 0.022f, 1.0f),
                new Color(0.28f, 0.408f, 0.583f, 1.0f),
                new Color(0.207f, 0.533f, 0.655f, 1.0f),
                new Color(0.533f, 0.16f, 0.028f, 1.0f),
                new Color(0.382f, 0.288f, 0.523f, 1.0f),
                new Color(0.8f, 0.442f, 0.0f, 1.0f),
                new Color(0.448f, 0.408f, 0.05f, 1.0f),
                new Color(0.775f, 0.637f, 0.025f, 1.0f)
            };

        [SerializeField] public CullingGroup cullGroup;
        [SerializeField] public BoundingSphere[] cullingSphere;

        public float[] minMaxDists = new float[] { 10, 100 };
        public List<float> cullDists = new List<float>();

        /// <summary>
        /// Radius of the culling sphere, computed once in Init from the renderer bounds.
        /// </summary>
        private float cullSphereSize;

        private Renderer objectRend;

        [SerializeField] private DRCM drcmObject;

        public DRCLOD()
        {
        }

        /// <summary>
        /// Copies each mesh slot's distance in slot order, then builds the group right away.
        /// </summary>
        public DRCLOD(DRCM _drcmObject, DRCMO meshObject, Camera _tagetCamera)
        {
            drcmObject = _drcmObject;

            cullDists = new List<float>();

            for (int i = 0; i < meshObject.MeshData.Count; i++)
            {
                cullDists.Add(meshObject.MeshData[i].cullDist);
            }

            Init(_drcmObject, _tagetCamera);
        }

        public void CleanUp()
        {
            if (cullGroup != null)
            {
                cullGroup.Dispose();
                cullGroup = null;
            }

            isInitialized = false;
        }

        /// <summary>
        /// Only rebuilds the distance list; the group keeps its old bands until Init runs again.
        /// Needs drcmObject set, or MeshObject returns null.
        /// </summary>
        public void SetupLODs()
        {
            cullDists = new List<float>();

            for (int i = 0; i < MeshObject.MeshData.Count; i++)
            {
                cullDists.Add(MeshObject.MeshData[i].cullDist);
            }
        }

        public void Init(DRCM _drcmObject, Camera _tagetCamera)
        {
            // Disposes any previous group so a second Init does not leave the old one registered.
            CleanUp();

            drcmObject = _drcmObject;

            objectRend = _drcmObject.renderComponent;

            // The radius is the largest half-extent, e.g. extents (1, 3, 2) give 3.
            cullSphereSize = Mathf.Max(Mathf.Max(objectRend.bounds.extents.x, objectRend.bounds.extents.y), objectRend.bounds.extents.z);

            cullGroup = new CullingGroup();

            cullingSphere = new BoundingSphere[]
            {
                new BoundingSphere(objectRend.bounds.center, cullSphereSize)
            };

            // Sorted ascending in place, as the bands need. With {10, 50, 100}, band 0 is under
            // 10, band 2 is 50 to 100, and band 3 is beyond 100.
            cullDists.Sort();

            cullGroup.SetBoundingDistances(cullDists.ToArray());
            cullGroup.SetBoundingSpheres(cullingSphere);
            cullGroup.SetBoundingSphereCount(cullingSphere.Length);
            cullGroup.onStateChanged = OnLODChanged;
            cullGroup.targetCamera = _tagetCamera;
            // Distances are measured from the camera transform, so bands follow the camera as it
            // moves.
            cullGroup.SetDistanceReferencePoint(_tagetCamera.transform);

            isInitialized = true;
        }

        public void SetTargetCamera(Camera _cam)
        {
            if (cullGroup != null)
            {
                cullGroup.targetCamera = _cam;
            }
        }

        /// <summary>
        /// Writes the new centre into the array the group was given, so the sphere follows a moving
        /// renderer. Does nothing before Init or after CleanUp.
        /// </summary>
        public void UpdateCullGroup()
        {
            if (cullingSphere != null && isInitialized)
            {
                cullingSphere[0].position = objectRend.bounds.center;
            }
        }

        private void OnLODChanged(CullingGroupEvent evt)
        {
            // A band equal to the slot count is past the last distance. With 3 slots, band 3
            // counts as culled even when the sphere is visible.
            isCulled = !evt.isVisible || evt.currentDistance == MeshObject.MeshData.Count;

            if (!isCulled)
            {
                currentLOD_ID = evt.currentDistance;
            }
            else
            {
                if (lowestLODWhenIsCulled)
                {
                    // The last index is the farthest distance, i.e. the lowest detail.
                    currentLOD_ID = cullDists.Count - 1;
                }
                else
                {
                    // If the sphere was already past the last distance, fall back to the farthest
                    // slot. Otherwise keep the band it had before it was culled.
                    if (evt.previousDistance == MeshObject.MeshData.Count)
                    {
                        currentLOD_ID = cullDists.Count - 1;
                    }
                    else
                    {
                        currentLOD_ID = evt.previousDistance;
                    }
                }
            }

            // Unity's object check, so a destroyed DRCM is not called.
            if (drcmObject)
            {
                drcmObject.OnLODChanged(currentLOD_ID);
            }
        }

        public int LODsCount
        {
            get
            {
                return MeshObject.MeshData.Count;
            }
        }

        /// <summary>
        /// Returns null without a DRCM, and LODsCount, SetupLODs and OnLODChanged then throw on
        /// MeshData.
        /// </summary>
        public DRCMO MeshObject
        {
            get
            {
                if (drcmObject != null)
                {
                    return drcmObject.meshObject;
                }

                return null;
            }
        }

    }
}
