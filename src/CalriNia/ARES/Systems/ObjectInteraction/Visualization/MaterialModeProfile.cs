using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    /// <summary>
    /// Visualization profile which uses a simple example shader and material for presentation purpose. <see cref="CalriNiaBaseVisualizationMode"/>
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Object Visualizer/Material Mode Profile", fileName = "Material Visualization Mode Profile", order = 26)]
    public class MaterialModeProfile : VisualizationModeProfile
    {
        /// <summary>
        /// The mode material set on the asset, exposed read-only.
        /// </summary>
        [SerializeField] private Material _modeMaterial;

        public Material ModeMaterial => _modeMaterial;
    }
}
