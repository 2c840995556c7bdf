/*
 * Serializable GUI container whose inspector chooses which IModelTrackingController type drives
 * the model tracking GUI; it hands that chosen type to its base class.
 */
using System;
using CalriNia.ARES.GlobalGUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{

    [Serializable]
    public class ModelTrackingGUIContainer : ARESBaseCalriNiaGUIContainer<ModelTrackingGUIProfile>
    {
        /// <summary>
        /// Implements limits the inspector's type picker to types that implement
        /// IModelTrackingController, listed flat by namespace.
        /// </summary>
        [SerializeField, Implements(typeof(IModelTrackingController), TypeGrouping.ByNamespaceFlat)]
        private SystemType _GUIController;
        protected override SystemType GetGUIControllerType => _GUIController;
    }
}
