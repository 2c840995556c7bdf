/*
 * Serializable inspector entry holding a type reference limited to implementations of
 * INoModeSpecificVisualizer and listed flat by namespace in the type picker.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    [Serializable]
    public class NoModeSpecificVisualizerSetupContainer
    {
        [SerializeField, Implements(typeof(INoModeSpecificVisualizer), TypeGrouping.ByNamespaceFlat)]
        private SystemType _visualizerType;

        public SystemType VisualizerType => _visualizerType;
    }
}
