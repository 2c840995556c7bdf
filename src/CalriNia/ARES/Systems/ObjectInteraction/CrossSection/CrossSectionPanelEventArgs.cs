using System;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public class CrossSectionPanelEventArgs : EventArgs
    {
        public readonly VisualizationMethodType MethodType;
        public readonly object[] Parameters;

        /// <summary>
        /// Copies the fields only. The Parameters array is shared with the source rather than
        /// cloned, so changing its items affects both.
        /// </summary>
        public CrossSectionPanelEventArgs(CrossSectionPanelEventArgs copy)
        {
            MethodType = copy.MethodType;
            Parameters = copy.Parameters;
        }

        public CrossSectionPanelEventArgs(VisualizationMethodType methodType, object[] parameters)
        {
            MethodType = methodType;
            Parameters = parameters;
        }
    }
}
