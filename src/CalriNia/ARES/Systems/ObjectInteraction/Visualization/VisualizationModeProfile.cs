/*
 * Asset holding the selection and preview colors, shaders and comparison materials that
 * CalriNiaBaseVisualizationMode reads in its constructor. SetInitialMode writes the colors into
 * each material, and the shaders replace the original shaders of imported materials.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    /// <summary>
    /// Visualization profile containing required shader and colors for the fundamental visualization mode behaviours. <see cref="CalriNiaBaseVisualizationMode"/>
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Object Visualizer/Base Mode Profile", fileName = "Base Visualization Mode Profile", order = 26)]
    public class VisualizationModeProfile : ScriptableObject
    {
        [SerializeField] private Color _selectionColor = Color.yellow;
        /// <summary>
        /// Defaults to red 1, green 0.7 and blue 0, which lies between yellow and orange.
        /// </summary>
        [SerializeField] private Color _ancestorSelectionColor = new Color(1.0f, 0.7f, 0.0f);
        [SerializeField] private Color _previewSelectedColor = Color.cyan;
        [SerializeField] private Color _ancestorPreviewSelectedColor = Color.cyan;
        [SerializeField] private Color _previewUnselectedColor = Color.red;
        [SerializeField] private Color _ancestorPreviewUnselectedColor = Color.red;

        /// <summary>
        /// Chosen for materials whose color alpha is exactly 1 or that have no _Color property.
        /// </summary>
        [SerializeField] private Shader _shader;
        /// <summary>
        /// Chosen for materials whose color alpha differs from 1.
        /// </summary>
        [SerializeField] private Shader _shaderTransparent;
        [SerializeField] private Shader _xRayShader;
        [SerializeField] private Shader _edgeDetectionShader;

        /// <summary>
        /// Public fields are serialized without SerializeField and are writable from code. A mode
        /// copies both references once in its constructor, so later changes here do not reach an
        /// existing mode.
        /// </summary>
        public Material ComparingAMode;
        public Material ComparingBMode;

        public Color SelectionColor => _selectionColor;
        public Color AncestorSelectionColor => _ancestorSelectionColor;
        public Color PreviewSelectedColor => _previewSelectedColor;
        public Color AncestorPreviewSelectedColor => _ancestorPreviewSelectedColor;
        public Color PreviewUnselectedColor => _previewUnselectedColor;
        public Color AncestorPreviewUnselectedColor => _ancestorPreviewUnselectedColor;
        public Shader Shader => _shader;
        public Shader ShaderTransparent => _shaderTransparent;
        public Shader XRayShader => _xRayShader;
        public Shader EdgeDetectionShader => _edgeDetectionShader;
    }
}
