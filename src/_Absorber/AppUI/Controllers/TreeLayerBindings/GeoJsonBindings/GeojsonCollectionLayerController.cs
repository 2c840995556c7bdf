/*
 * Drives the folder row of a feature collection in the layer tree. The constructor sets the icon
 * and builds a localized label from the collection's layer name. It also sets the checkbox from
 * whether the collection is fully hidden, and subscribes to right-click, checkbox changes, feature
 * updates and the manager's collection updates. Checkbox changes go to the collection as a
 * visibility request, while updates coming back from the collection or manager only refresh the
 * label or checkbox without raising the change callback. Dispose detaches every handler and resets
 * the element.
 */
using System;
using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.Core.Extensions;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures;
using _Absorber.Infrastructure.Network.FeatureCollections;
using _Absorber.Infrastructure.UI.ContextMenu;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.GeoJsonBindings
{
    public class GeojsonCollectionLayerController : IDisposable
    {
        /// <summary>
        /// Shared blank label assigned on Dispose so the element no longer shows this collection's
        /// name.
        /// </summary>
        private static readonly LocalizedString EmptyString = new LocalizedString();

        private CheckBoxIconListViewElement _element;
        private DynamicFeatureObjectManager _manager;
        private NetworkFeatureCollection _collection;
        private ContextOptionGroup _contextOptions;

        /// <summary>
        /// Set to false after the first toggle, so DownloadFeatures is requested at most once per
        /// controller, whether that first toggle shows or hides the collection.
        /// </summary>
        private bool _downloadFeatures = true;

        /// <summary>
        /// The same dictionary instance is given to the label in the constructor;
        /// OnCollectionUpdated rewrites its name entry and refreshes the string instead of building
        /// a new label.
        /// </summary>
        private readonly Dictionary<string, string> _smartValueArguments = new()
        {
            { "name", string.Empty }
        };

        public GeojsonCollectionLayerController(CheckBoxIconListViewElement element,
            NetworkFeatureCollection collection, ContextOptionGroup contextOptions)
        {
            _collection = collection;
            _contextOptions = contextOptions;
            _element = element;
            _manager = DynamicFeatureObjectManager.Instance;

            _element.SetImageClass(Sprite_Folders.FoldersFolder);
            _element.focusable = false;

            // Create our context options from the connected group
            _element.RightClicked += OpenContextOptions;
            _collection.OnFeatureUpdated += OnCollectionModified;

            _smartValueArguments["name"] = collection.LayerName;
            var locString = Locale_ListElements.GeojsonPlacesLabel.WithArguments(_smartValueArguments);

            _element.LocalizedText = locString;
            _element.MarkDirtyRepaint();

            _manager.OnCollectionUpdated += OnCollectionUpdated;
            _element.RegisterValueChangedCallback(OnToggled);
            // Without notify, so setting the initial state does not call OnToggled and send a
            // visibility request.
            _element.SetValueWithoutNotify(!_collection.IsFullyHidden);
        }

        /// <summary>
        /// Sends an event to the owning collection to change the state of its children
        /// </summary>
        private void OnToggled(ChangeEvent<bool> evt)
        {
            // Request to the owning NetworkCollection
            _collection.ChangeFeatureCollectionVisibility(evt.newValue);
            if (_downloadFeatures)
            {
                _collection.DownloadFeatures();
                _downloadFeatures = false;
            }
        }

        private void OnCollectionUpdated(NetworkFeatureCollection collection)
        {
            // The manager raises this for every collection, so events for other collections are
            // filtered out by reference comparison.
            if (collection != _collection)
            {
                return;
            }

            _smartValueArguments["name"] = collection.LayerName;
            _element.LocalizedText.RefreshString();
        }

        /// <summary>
        /// Populate context options and open menu.
        /// </summary>
        private void OpenContextOptions(EventBase evt)
        {
            _contextOptions.ActivateContextOptionsGroup(_collection);
        }

        private void OnCollectionModified(DynamicFeature index)
        {
            _element.SetValueWithoutNotify(!_collection.IsFullyHidden);
        }

        public void Dispose()
        {
            _element.RightClicked -= OpenContextOptions;
            _element.UnregisterValueChangedCallback(OnToggled);
            // Resets the checkbox and label without firing callbacks, so the element carries
            // nothing of this collection after disposal.
            _element.SetValueWithoutNotify(false);
            _element.LocalizedText = EmptyString;

            if (_manager != null)
            {
                _manager.OnCollectionUpdated -= OnCollectionUpdated;
            }

            if (_collection != null)
            {
                _collection.OnFeatureUpdated -= OnCollectionModified;
            }

            _collection = null;
            _contextOptions = null;
            _element = null;
            _manager = null;
        }
    }
}
