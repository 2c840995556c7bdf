/*
 * Manages a set of two-point world-space LineRenderers, each drawn as a separate "Line" GameObject
 * with its own copy of a shared unlit material. A caller first calls InitLines to create one
 * renderer per segment. It then calls a DrawLinesBetweenColliders overload each frame to place the
 * endpoints. OverWriteColors recolours the lines, HideLines deactivates them, and Cleanup destroys
 * them and empties the list. The renderer list is the only shared state, and every drawing call
 * indexes into it by position.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CalriNia.Assembly.Attachments
{
    internal class LineDrawer
    {
        /// <summary>
        /// Property IDs are looked up once and cached, so the material setup does not hash the
        /// property names on each construction.
        /// </summary>
        private static readonly int DirectionalLight = Shader.PropertyToID("_DirectionalLight");
        private static readonly int SpecularHighlights = Shader.PropertyToID("_SpecularHighlights");

        /// <summary>
        /// With the list created at declaration, this is true once InitLines has added at least one
        /// renderer, and false again after Cleanup clears the list.
        /// </summary>
        public bool IsInitialized => _lineRenderers == null || _lineRenderers.Any();

        private List<LineRenderer> _lineRenderers = new List<LineRenderer>();
        private Material _material;
        private Color _defaultColor = Color.white;

        public LineDrawer()
        {
            // This template material is never shown directly. CreateLineRenderer copies it for
            // each line, so per-line colour changes do not leak between lines.
            _material = new Material(Shader.Find("Mixed Reality Toolkit/Standard"));
            _material.SetFloat(DirectionalLight, 0f); // 0 means lighting is not affected
            _material.SetFloat(SpecularHighlights, 0f);
        }

        internal void InitLines(int count, Color? color = null)
        {
            // An explicit colour wins; otherwise the last colour stored by OverWriteColors is
            // used, starting from white.
            Color _flatColor = color ?? _defaultColor;
            for (int i = 0; i < count; i++)
            {
                _lineRenderers.Add(CreateLineRenderer(_flatColor));
            }
        }

        /// <summary>
        /// The assignment to _defaultColor sits inside the loop, so it only takes effect when at
        /// least one line exists. Later InitLines calls without a colour then reuse it.
        /// </summary>
        internal void OverWriteColors(Color color)
        {
            foreach (var line in _lineRenderers)
            {
                _defaultColor = color;
                line.startColor = color;
                line.endColor = color;
                line.material.color = color;
            }
        }

        private LineRenderer CreateLineRenderer(Color color)
        {
            // The width is in world units, because useWorldSpace is set below.
            float lineWidth = 0.002f; // Default line width

            GameObject lineObject = new GameObject("Line");
            LineRenderer lineRenderer = lineObject.AddComponent<LineRenderer>();
            // A new Material is made from the template, so setting this renderer's colour leaves
            // the template and the other lines unchanged.
            lineRenderer.material = new Material(_material);
            lineRenderer.startColor = color;
            lineRenderer.endColor = color;
            lineRenderer.material.color = color;
            lineRenderer.startWidth = lineWidth;
            lineRenderer.endWidth = lineWidth;
            lineRenderer.positionCount = 2;
            lineRenderer.useWorldSpace = true;

            return lineRenderer;
        }

        /// <summary>
        /// Segment i goes from startPositions[i] to endPositions[i] and is drawn by renderer i.
        /// endPositions and the renderer list must each hold at least as many entries as
        /// startPositions, or the indexing throws.
        /// </summary>
        internal void DrawLinesBetweenColliders(List<Vector3> startPositions, List<Vector3> endPositions)
        {
            for (int i = 0; i < startPositions.Count; i++)
            {
                _lineRenderers[i].SetPosition(0, startPositions[i]);
                _lineRenderers[i].SetPosition(1, endPositions[i]);
            }
        }

        /// <summary>
        /// This overload reads each Transform's current world position at call time, so calling it
        /// every frame keeps the lines attached to moving objects.
        /// </summary>
        internal void DrawLinesBetweenColliders(List<Transform> startPositions, List<Transform> endPositions)
        {
            for (int i = 0; i < startPositions.Count; i++)
            {
                _lineRenderers[i].SetPosition(0, startPositions[i].position);
                _lineRenderers[i].SetPosition(1, endPositions[i].position);
            }
        }

        /// <summary>
        /// Every renderer gets the same segment. Each one is reactivated first, which undoes an
        /// earlier HideLines.
        /// </summary>
        internal void DrawLinesBetweenColliders(Vector3 startPositions, Vector3 endPositions)
        {
            for (int i = 0; i < _lineRenderers.Count; i++)
            {
                _lineRenderers[i].gameObject.SetActive(true);
                _lineRenderers[i].SetPosition(0, startPositions);
                _lineRenderers[i].SetPosition(1, endPositions);
            }
        }

        /// <summary>
        /// The null check skips renderers whose GameObjects Unity has already destroyed. Clearing
        /// the list afterwards makes IsInitialized false, so the next InitLines starts fresh.
        /// </summary>
        internal void Cleanup()
        {
            foreach (LineRenderer lineRenderer in _lineRenderers)
            {
                if (lineRenderer != null)
                {
                    Object.Destroy(lineRenderer.gameObject);
                }
            }
            _lineRenderers.Clear();
        }

        /// <summary>
        /// Lines are only deactivated, not destroyed, so the same renderers can be shown and reused
        /// later.
        /// </summary>
        internal void HideLines()
        {
            foreach (LineRenderer lineRenderer in _lineRenderers)
            {
                lineRenderer.gameObject.SetActive(false);
            }
        }
    }
}
