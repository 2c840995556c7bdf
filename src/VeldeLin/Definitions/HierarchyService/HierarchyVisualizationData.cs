using UnityEngine;

namespace VeldeLin.Definitions.HierarchyService
{
    /// <summary>
    /// Class that helps saving incoming data from the hierarchy service widget.
    /// </summary>
    public class HierarchyVisualizationData
    {       
        /// <summary>
        /// The visualization mode.
        /// </summary>
        public CalriNia.Services.HierarchyService.HierarchyVisualizationModes HierarchyVisualizationModes;
        /// <summary>
        /// Colors for the xray visualization mode.
        /// </summary>
        public CalriNia.Services.HierarchyService.XRayColorMode XRayColorMode = CalriNia.Services.HierarchyService.XRayColorMode.Color;
        /// <summary>
        /// Color of the outlines of the edges. 
        /// </summary>
        public Color EdgeOutlineColor = Color.yellow;
        /// <summary>
        /// Thickness of the outlines of the edges.
        /// </summary>
        public float EdgeOutlineThickness = 0.001f;


        /// <summary>
        /// The field initializers match SetDefaultValue, except the mode, which keeps its type's
        /// default instead of being set to Off explicitly.
        /// </summary>
        public HierarchyVisualizationData()
        {

        }

        /// <summary>
        /// Copy constructor. All fields are value types, so later changes to either instance don't
        /// affect the other. The source must not be null.
        /// </summary>
        public HierarchyVisualizationData(HierarchyVisualizationData visualizationData)
        {
            HierarchyVisualizationModes = visualizationData.HierarchyVisualizationModes;
            XRayColorMode = visualizationData.XRayColorMode;
            EdgeOutlineColor = visualizationData.EdgeOutlineColor;
            EdgeOutlineThickness = visualizationData.EdgeOutlineThickness;
        }

        /// <summary>
        /// Keep these values in step with the field initializers above.
        /// </summary>
        public void SetDefaultValue()
        {
            HierarchyVisualizationModes = CalriNia.Services.HierarchyService.HierarchyVisualizationModes.Off;
            XRayColorMode = CalriNia.Services.HierarchyService.XRayColorMode.Color;
            EdgeOutlineColor = Color.yellow;
            EdgeOutlineThickness = 0.001f;
        }
    }
}
