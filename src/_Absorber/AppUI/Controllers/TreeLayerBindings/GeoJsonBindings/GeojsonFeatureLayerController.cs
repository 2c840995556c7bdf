/*
 * Controls one GeoJSON feature row that has a checkbox, an icon and a name. Setup waits for the
 * first `Bind`: it finds the feature in its collection, picks an icon from the geometry type,
 * fills the name label, and subscribes to collection updates and checkbox changes. A checkbox
 * change sets the feature's visibility in the collection. A feature update rewrites the name; it
 * redraws at once when the row is bound, and otherwise sets `_needsRefresh` so the next `Bind`
 * redraws it. `Dispose` detaches every handler and drops all references.
 */
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Infrastructure.Network.FeatureCollections;
using _Absorber.Infrastructure.UI.ContextMenu;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using System.Collections.Generic;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.GeoJsonBindings
{
    [AbsLog]
    public class GeojsonFeatureLayerController : IUlinkController, IDisposable
    {
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<GeojsonFeatureLayerController>());
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<GeojsonFeatureLayerController>());
            }
        }
        
        private CheckBoxIconListViewElement? _element;
        private NetworkFeatureCollection? _collection;
        private ContextOptionGroup? _contextOptions;
        private readonly DynamicFeatureId _featureId;
        public bool RuntimeOnly => true;


        /// <summary>
        /// `_isInit` makes setup run once. `_needsRefresh` records an update that arrived while the
        /// row was unbound. `_isBound` tracks whether the row is currently bound to an element.
        /// </summary>
        private bool _isInit;
        private bool _needsRefresh;
        private bool _isBound;
        private readonly Dictionary<string, string> _smartValueArguments = new()
        {
            {"name", string.Empty}
        };
        public GeojsonFeatureLayerController(CheckBoxIconListViewElement? element, NetworkFeatureCollection? collection, DynamicFeatureId feature, ContextOptionGroup? contextOptions)
        {
            _element = element;
            _collection = collection;
            _contextOptions = contextOptions;
            _featureId = feature;
        }

        public void OnSerialize(VisualElement element){}

        public void Bind()
        {
            _isBound = true;
            // `_isInit` becomes true even when `InitController` returns early for a null
            // collection or a missing feature, so setup is never retried.
            if (!_isInit)
            {
                InitController();
                _isInit = true;
            }
            
            // Right after setup `_needsRefresh` is true, so the first `Bind` also sets the
            // checkbox from the collection's visibility.
            if (_needsRefresh)
            {
                RefreshVisuals();
            }
        }

        public void Unbind()
        {
            _isBound = false;
        }

        private void InitController()
        {
            if (_collection == null) return;
            // A lookup that yields null ends setup with no handlers registered.
            if (_collection.GetDynamicFeatureById(_featureId) is not { } feature) return;
            LocalizedString locale;
            
            if (_element != null)
            {
                // Any geometry type other than point, line or polygon throws
                // `ArgumentOutOfRangeException` from inside `Bind`.
                var sprite = feature.Geometry.GeometryType switch
                {
                    DynamicFeatureGeometryType.Point => Sprite_GeoJSON.GeojsonPoint,
                    DynamicFeatureGeometryType.Line => Sprite_GeoJSON.GeojsonLine,
                    DynamicFeatureGeometryType.Polygon => Sprite_GeoJSON.GeojsonPolygon,
                    _ => throw new ArgumentOutOfRangeException()
                };
                
                _element.SetImageClass(sprite);

                // The row does not take keyboard focus, but it still responds to right-clicks.
                _element.focusable = false;
                _element.RightClicked += OpenContextOptions;
            }
            
            _smartValueArguments["name"] = feature.Properties.NameProperty.Name.ToString();
            locale = Locale_ListElements.GeojsonPlacesLabel.WithArguments(_smartValueArguments);
            if (_element != null) _element.LocalizedText = locale;

            // The collection raises updates for any of its features; `OnFeatureUpdated` filters
            // them by this row's id.
            _collection.OnFeatureUpdated += OnFeatureUpdated;
            _element?.RegisterValueChangedCallback(OnCheckboxChanged);
            _needsRefresh = true;
        }

        private void OnCheckboxChanged(ChangeEvent<bool> state)
        {
            // The checkbox's new value is sent unchanged as the feature's visibility.
            _collection?.ChangeFeatureVisibility(_featureId, state.newValue);
        }
        
        private void OnFeatureUpdated(DynamicFeature? targetFeature)
        {
            // Ignores a null feature and updates meant for other features in the same collection.
            if ((targetFeature == null) || (targetFeature.Id != _featureId)) return;
            
            // The name argument is updated even while the row is unbound, so a deferred refresh
            // shows the latest name.
            _smartValueArguments["name"] = targetFeature.Properties.NameProperty.Name.ToString();

            if (!_isBound)
            {
                _needsRefresh = true;
                return;
            }
            
            RefreshVisuals();
        }

        private void OpenContextOptions(EventBase? evt)
        {
            if (_collection == null) return;
            
            if (_collection.GetDynamicFeatureById(_featureId) is { } feature)
            {
                // The context group receives the collection and feature as one tuple; nothing
                // opens if the feature can no longer be found.
                _contextOptions?.ActivateContextOptionsGroup((_collection, feature));
            }
        }

        private void RefreshVisuals()
        {
            // Falls back to unchecked when there is no collection.
            var visible = _collection?.GetFeatureVisibility(_featureId) ?? false;
            if (_element == null) return;
            
            // Setting the value without notifying keeps `OnCheckboxChanged` from firing and
            // sending the same visibility back to the collection.
            _element.SetValueWithoutNotify(visible);

            _element.LocalizedText.RefreshString();
            // Reached only when an element exists; with a null element `_needsRefresh` stays true.
            _needsRefresh = false;
        }

        public void Dispose()
        {
            _element?.UnregisterValueChangedCallback(OnCheckboxChanged);
            if (_element != null)
            {
                _element.RightClicked -= OpenContextOptions;
            }

            if (_collection != null)
            {
                _collection.OnFeatureUpdated -= OnFeatureUpdated;
            }

            // After these are nulled, the handlers that check `_collection` return early instead
            // of acting on a released collection.
            _element = null;
            _collection = null;
            _contextOptions = null;
        }
    }
}
