/*
 * Top-level asset listing the standard mode, the property-bound modes and the mode-independent
 * visualizer types, plus a color and material for previewing a selection.
 */
using Microsoft.MixedReality.Toolkit;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    /// <summary>
    /// Visualization profile containing required shader and colors for the fundamental visualization mode behaviours. <see cref="CalriNiaBaseVisualizationMode"/>
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Object Visualizer/Visualization Profile",
        fileName = "Visualization Profile", order = 15)]
    public class VisualizationProfile : ScriptableObject
    {
        [SerializeField]
        private BaseVisualizationMode _standardMode;

        /// <summary>
        /// Each entry binds one IHierarchyElementProperty type to its own mode settings.
        /// </summary>
        [SerializeField] private List<PropertyVisualizationMode> _visualizeModes = new List<PropertyVisualizationMode>();
        [SerializeField] private List<NoModeSpecificVisualizerSetupContainer> _noModeSpecificVisualizer = new ();


        /// <summary>
        /// Header only groups the following fields under a caption in the inspector, with no effect
        /// at runtime.
        /// </summary>
        [Header("Preview selection settings")]
        [SerializeField] private Color _previewColorForSelection = Color.yellow;
        /// <summary>
        /// Has no default, so it stays null until assigned in the inspector.
        /// </summary>
        [SerializeField] private Material _previewMaterialForSelection;

        public BaseVisualizationMode StandardMode => _standardMode;

        public List<PropertyVisualizationMode> VisualizeModes => _visualizeModes;

        public List<NoModeSpecificVisualizerSetupContainer> NoModeSpecificVisualizer => _noModeSpecificVisualizer;

        public Color PreviewColorForSelection => _previewColorForSelection;
        public Material PreviewMaterialForSelection => _previewMaterialForSelection;
    }
}
