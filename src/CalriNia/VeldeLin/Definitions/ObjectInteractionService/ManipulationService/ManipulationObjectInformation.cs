/*
 * Wraps the target of a manipulation, either a hierarchy tree element or a plain transform with
 * its root, and derives renderers, mesh filters, bounds and centers from it. Every geometric query
 * goes through the Transform property, so an element-backed instance always follows the element's
 * current model node. Bounds merges renderer bounds, skipping objects tagged as label boxes and
 * first resizing annotation renderers to their box colliders. The static helpers reduce single
 * objects or lists to a pivot or a geometric center.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using CalriNia.Services.HierarchyService;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService
{
    /// <summary>
    /// Wrapper of objects for manipulation in the MRTK.
    /// </summary>
    /// Internally, we don't support multiple objects being manipulated, but when multiple objects are to
    /// be used in a future design, this skeleton should be usable. MRTK doesn't support multiple either,
    /// so we'd have to edit this anyways.
    public class ManipulationObjectInformation
    {
        /// <summary>
        /// When set, the element takes precedence over _transform and _root; only the element
        /// constructor sets it.
        /// </summary>
        private readonly HierarchyTreeElement _element;

        private readonly Transform _root;
        private readonly Transform _transform;
        /// <summary>
        /// Overwritten by Renderers and Bounds on every call, so it only holds the latest result;
        /// _meshfilters, by contrast, is fixed on first read.
        /// </summary>
        private Renderer[] _renderers;
        private MeshFilter[] _meshfilters;

        public Transform Transform
        {
            get
            {
                if (_element == null)
                {
                    return _transform;
                }

                return _element.ModelNode;
            }
        }

        public Transform Root
        {
            get
            {
                if (_element == null)
                {
                    return _root;
                }

                // The root is the model node of the first node in the element's hierarchy tree.
                return _element.HierarchyTree.HierarchyNodes[0].ModelNode;
            }
        }

        public Renderer[] Renderers
        {
            get
            {
                // A leaf uses only its own renderer; otherwise the search includes the object
                // itself and inactive descendants, because of the includeInactive flag.
                if (Transform.childCount == 0)
                {
                    var renderer = Transform.GetComponent<Renderer>();
                    _renderers = renderer ? new[] { renderer } : new Renderer[] { };
                }
                else
                {
                    _renderers = Transform.GetComponentsInChildren<Renderer>(true);
                }

                return _renderers;
            }
        }

        public MeshFilter[] MeshFilters
        {
            get
            {
                // Cached after the first read, so later changes to the hierarchy are not
                // reflected.
                if (_meshfilters != null)
                {
                    return _meshfilters;
                }

                if (Transform.childCount == 0)
                {
                    // TryGetComponent leaves meshFilter null when absent, which yields an empty
                    // array.
                    Transform.TryGetComponent(out MeshFilter meshFilter);

                    _meshfilters = meshFilter ? new[] { meshFilter } : new MeshFilter[] { };
                }
                else
                {
                    _meshfilters = Transform.GetComponentsInChildren<MeshFilter>(true);
                }

                return _meshfilters;
            }
        }


        public ManipulationObjectInformation(HierarchyTreeElement element)
        {
            _element = element;
        }

        public HierarchyTreeElement HierarchyElementOfManipulationObject()
        {
            return _element;
        }

        public ManipulationObjectInformation(Transform transform, Transform root)
        {
            _transform = transform;
            _root = root;
        }

        public Vector3 CenterOfGeometry()
        {
            Bounds? bounds = Bounds();
            // Falls back to the transform position when Bounds gives null, for example with no
            // renderers or a MeasureObject-tagged renderer.
            return bounds == null ? Transform.position : bounds.Value.center;
        }


        /// <summary>
        /// Same search as the Renderers property, without writing the field.
        /// </summary>
        private Renderer[] GetRenderers()
        {
            Renderer[] renderers;
            if (Transform.childCount == 0)
            {
                var renderer = Transform.GetComponent<Renderer>();
                renderers = renderer ? new[] { renderer } : new Renderer[] { };
            }
            else
            {
                renderers = Transform.GetComponentsInChildren<Renderer>(true);
            }

            return renderers;
        }

        public Bounds? Bounds()
        {
            _renderers = GetRenderers();
            if (_renderers == null || _renderers.Length == 0)
            {
                return null;
            }

            // FirstOrDefault yields a renderer or null, and Unity's bool conversion makes this
            // true when any renderer's object is tagged MeasureObject, in which case no bounds are
            // reported.
            if (_renderers.FirstOrDefault(i => i.gameObject.CompareTag("MeasureObject")))
            {
                return null;
            }

            // A single renderer is returned as it is, before the annotation adjustment and the
            // BoundBox filter apply.
            if (_renderers.Length == 1)
            {
                return _renderers[0].bounds;
            }

            CheckIfAnnotation();
            // The first renderer always seeds the bounds, even if it is tagged BoundBox; only
            // later renderers with that tag are excluded.
            var bounds = _renderers[0].bounds;
            for (int i = 1; i < _renderers.Length; ++i)
            {
                bool isLabelBounding = _renderers[i].gameObject.CompareTag("BoundBox");
                var rendererBounds = _renderers[i].bounds;
                if (!isLabelBounding)
                {
                    bounds.Encapsulate(rendererBounds);
                }
            }
            return bounds;
        }

        // check if the current bound is annotation
        private void CheckIfAnnotation()
        {
            // Each Annotation-tagged renderer is expected to carry a BoxCollider; its bounds are
            // rebuilt around the collider's world center with the collider size scaled per axis by
            // lossyScale, so size (1,2,1) at scale (2,2,2) becomes (2,4,2).
            var annotationRenderers = _renderers.Where(i => i.CompareTag("Annotation")).ToList();
            foreach (var annotationRenderer in annotationRenderers)
            {
                if (!annotationRenderer.CompareTag("Annotation"))
                {
                    continue;
                }

                var annotationLineRenderer = annotationRenderer.GetComponent<BoxCollider>();
                Bounds newBounds = new Bounds
                {
                    center = annotationLineRenderer.bounds.center
                };
                var localScale = annotationRenderer.transform.lossyScale;
                var scaledSize = new Vector3(annotationLineRenderer.size.x * localScale.x, annotationLineRenderer.size.y * localScale.y, annotationLineRenderer.size.z * localScale.z );
                newBounds.size = scaledSize;
                newBounds.extents = newBounds.size / 2;
                // Assigning Renderer.bounds overrides the bounds Unity reports for that renderer,
                // so the merge in Bounds and any later reads use this box.
                annotationRenderer.bounds = newBounds;
            }
        }
        
        private Bounds? MeshBounds(MeshFilter[] meshFilters)
        {
            if (meshFilters == null || meshFilters.Length == 0)
            {
                return null;
            }

            // Encapsulate bounds for each child
            Bounds bounds = new Bounds();
            bool centerSet = false;
            foreach (var meshFilter in meshFilters)
            {
                var vertices = meshFilter.mesh.vertices;

                // transform the local vertices to world space
                Vector3 boundsMin =  meshFilter.transform.TransformPoint(vertices[0]); 
                Vector3 boundsMax = boundsMin;

                for (int i = 1; i < vertices.Length; ++i)
                {
                    Vector3 worldSpaceVertex = meshFilter.transform.TransformPoint(vertices[i]);
                    for (int j = 0; j < 3; ++j)
                    {
                        boundsMax[j] = Mathf.Max(worldSpaceVertex[j], boundsMax[j]);
                        boundsMin[j] = Mathf.Min(worldSpaceVertex[j], boundsMin[j]);
                    }
                }

                Bounds localBounds = new Bounds();
                localBounds.SetMinMax(boundsMin, boundsMax);

                if (!centerSet)
                {
                    bounds.center = localBounds.center;
                    centerSet = true;
                }

                bounds.Encapsulate(localBounds);
            }

            return bounds;
        }

        public Vector3 Pivot
        {
            get
            {
                // The pivot is the transform origin and ignores geometry.
                return Transform.position;
            }
        }


        public static Vector3 GetPivot(ManipulationObjectInformation manipulationObject)
        {
            return manipulationObject.Pivot;
        }

        public static Vector3 GetCenterOfGeometry(ManipulationObjectInformation manipulationObject)
        {
            return manipulationObject.CenterOfGeometry();
        }

        public static Vector3 GetPivot(List<ManipulationObjectInformation> objects)
        {
            // Combines the pivots with the Average extension from TypeUtils.
            return objects.Select(obj => obj.Pivot).Average();
        }

        public static Vector3 GetCenterOfGeometry(List<ManipulationObjectInformation> objects)
        {
            // Objects without bounds are dropped; if none are left, the pivots are used instead,
            // and one box gives its own center.
            List<Bounds?> boundsList = objects.Select(obj => obj.Bounds()).Where(bound => bound != null).ToList();
            if (boundsList.Count == 0)
            {
                return GetPivot(objects);
            }

            if (boundsList.Count == 1)
            {
                return boundsList[0].Value.center;
            }

            // The union of all boxes decides the center: boxes of size 2 at (0,0,0) and (4,0,0)
            // span (-1,-1,-1) to (5,1,1), giving (2,0,0).
            Bounds bounds = boundsList[0].Value;
            foreach (var boundable in boundsList)
            {
                bounds.Encapsulate(boundable.Value);
            }

            return bounds.center;
        }
    }
}
