/*
 * Handles pointer input on a dynamic feature's visual. A right click opens a context menu for the
 * feature and its owning collection, which is looked up through DynamicFeatureObjectManager. Other
 * clicks, and drags, are handed back to the active map, so the feature does not swallow input
 * meant for the map. Every click clears the current selection first.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using UnityEngine;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Selection;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures.Visualizers;
using _Absorber.Infrastructure.Network.FeatureCollections;
using _Absorber.Infrastructure.UI.ContextMenu;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures
{
    [AbsLog]
    public class DynamicFeaturePointerHandler : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler
    {
        [SerializeField] private ContextOptionGroup contextOptions;
        [SerializeField] private BaseFeatureVisualizationStrategy visualizationStrategy;

        public void OnPointerClick(PointerEventData eventData)
        {
            SelectionManager.Instance.ClearSelection();
            if (eventData.button != PointerEventData.InputButton.Right)
            {
                // Non-right clicks go on to the map instead of stopping at this object.
                ActiveMap.ActiveMap.Current.EventReceiver.SwapClickTargetToMap(gameObject, eventData);
                return;
            }

            DynamicFeature feature = visualizationStrategy.DynamicFeature;

            if (feature == null)
                return;

            // A feature with no owner entry, such as one already removed, gets no menu.
            if (!DynamicFeatureObjectManager.Instance.TryGetNetworkFeatureCollectionFromFeature(feature, out var collection))
                return;
            
            // The menu receives the collection and the feature as one tuple.
            contextOptions.ActivateContextOptionsGroup((collection, feature));
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // A drag is handed to the map from its start, so a drag that begins on a feature is
            // handled by the map.
            ActiveMap.ActiveMap.Current.EventReceiver.SwapDragTargetToMap(gameObject, eventData);
        }

        /// <summary>
        /// Empty, but implementing IDragHandler is what makes the event system pick this object as
        /// the drag target and call OnBeginDrag.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
        }
        
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<DynamicFeaturePointerHandler>);

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<DynamicFeaturePointerHandler>);
            }
        }
    }
}
