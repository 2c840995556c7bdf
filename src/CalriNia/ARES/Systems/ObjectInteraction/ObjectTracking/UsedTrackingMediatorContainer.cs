using System;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    /// <summary>
    /// The scene mediators the VisionLib tracking works with: the model tracking window for its
    /// settings, and the manipulation panel it takes over while it moves a model.
    /// </summary>
    [Serializable]
    public class UsedTrackingMediatorContainer
    {
        [SerializeField]
        private ModelTrackingMediator _modelTrackingMediator;

        [SerializeField]
        private ManipulationPanelMediator _manipulationMediator;

        public ModelTrackingMediator ModelTrackingMediator => _modelTrackingMediator;

        public ManipulationPanelMediator ManipulationMediator => _manipulationMediator;
    }
}
