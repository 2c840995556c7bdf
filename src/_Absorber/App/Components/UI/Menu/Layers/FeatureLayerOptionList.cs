/*
 * Holds the concrete context-menu options for feature layers and for single features. Each option
 * narrows IsActive and IsValid with read-only, persistent, disabled, initialized or edit-mode
 * checks, and does its work in ActivateOptionInternal. Actions that rename, create or remove data
 * first show a popup and act only in its result or OK callback, mostly through server RPCs on the
 * collection manager. Export goes through the file browser's async save event. The two navigation
 * options build a geographic bounding box and ask the active map, by RPC, to move smoothly to its
 * center at a clamped zoom.
 */
using System.IO;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Network.FeatureCollections;
using _Absorber.Infrastructure.Popup;
using _Absorber.Infrastructure.UI.ContextMenu;
using Crosstales.Common.Util;
using Crosstales.FB;
using Doozy.Runtime.Signals;
using JetBrains.Annotations;
using NetTopologySuite.Features;
using UnityEngine;
using ZLinq;

namespace _Absorber.App.Components.UI.Menu.Layers
{
    [UsedImplicitly]
    public class CreateNewFeatureLayerContextOption : FeatureLayerContextOption
    {
        protected override void ActivateOptionInternal(bool state)
        {
            // Nothing is created until the user confirms a name in the popup. The entered string
            // is then sent unchanged to the server RPC in CreateNewCollection.
            new InputPopup()
                .PerformOnResult(CreateNewCollection)
                .SetInputHint(Locale_InputHints.NewLayerName)
                .SetTitle(Locale_MenuTitles.CreateLayer)
                .SetCancelButton("Cancel")
                .SetOkButton(Locale_Buttons.Create)
                .Show();
        }

        private void CreateNewCollection(string collectionName)
        {
            NetworkFeatureCollectionManager.Instance.CreateEmptyFeatureCollection_ServerRpc(collectionName);
        }
    }

    [UsedImplicitly]
    public class RenameLayerContextOption : FeatureLayerContextOption
    {
        /// <summary>
        /// Hidden when the manager reports the collection as read-only. It is still valid, meaning
        /// listed, for any initialized collection.
        /// </summary>
        public override bool IsActive => TargetCollection != null && !NetworkFeatureCollectionManager.Instance.IsNetworkFeatureCollectionReadOnly(TargetCollection.LayerId);

        public override bool IsValid => TargetCollection != null && TargetCollection.IsInitialized;

        protected override void ActivateOptionInternal(bool state)
        {
            new InputPopup()
                .PerformOnResult(RenameCollection)
                .SetInputHint(Locale_InputHints.NewLayerName)
                .SetTitle(Locale_MenuTitles.CreateLayer)
                .SetCancelButton("Cancel")
                .SetOkButton(Locale_Buttons.Apply)
                .Show();
        }

        /// <summary>
        /// TargetCollection is read when the popup returns, not when it opened, so it acts on
        /// whatever context is set at confirmation time.
        /// </summary>
        private void RenameCollection(string newName)
        {
            TargetCollection.RenameFeatureCollection(newName);
        }
    }

    [UsedImplicitly]
    public class DeleteLayerContextOption : FeatureLayerContextOption
    {
        /// <summary>
        /// Only persistent collections hide Delete; read-only status is not checked here.
        /// </summary>
        public override bool IsActive => TargetCollection != null && !NetworkFeatureCollectionManager.Instance.IsNetworkFeatureCollectionPersistent(TargetCollection.LayerId);

        public override bool IsValid => TargetCollection != null && TargetCollection.IsInitialized;

        protected override void ActivateOptionInternal(bool state)
        {
            new MessagePopup()
                .SetContent(Locale_Warnings.DeleteLayer)
                .SetTitle(Locale_MenuTitles.DeleteLayer)
                .SetCancelButton("Cancel")
                .SetOkButton(Locale_Buttons.Delete)
                .PerformOnOk(DeleteFeature)
                .Show();
        }

        /// <summary>
        /// Removes the whole collection by layer id on the server, unlike ClearLayerContextOption,
        /// which keeps the layer.
        /// </summary>
        private void DeleteFeature()
        {
            NetworkFeatureCollectionManager.Instance.DestroyFeatureCollection_ServerRpc(TargetCollection.LayerId);
        }
    }

    [UsedImplicitly]
    public class SaveLayerContextOption : FeatureLayerContextOption
    {
        public override bool IsActive => TargetCollection != null && !TargetCollection.IsDisabled;

        public override bool IsValid => TargetCollection != null && TargetCollection.IsInitialized;

        protected override void ActivateOptionInternal(bool state)
        {
            if (TargetCollection == null)
                return;

            // The listener is attached before the dialog opens so the completion event cannot be
            // missed. ExportGeoJsonToFolder detaches it on its first call, whether the user saved
            // or cancelled.
            var fileBrowserInstance = Singleton<FileBrowser>.Instance;
            fileBrowserInstance.OnSaveFileCompleted.AddListener(ExportGeoJsonToFolder);
            // The layer name becomes the suggested file name, with "geojson" and "json" as the
            // allowed extensions.
            fileBrowserInstance.SaveFileAsync(
                string.Empty,
                string.Empty,
                TargetCollection.LayerName,
                "geojson", "json");
        }

        private void ExportGeoJsonToFolder(bool selected, string path)
        {
            Singleton<FileBrowser>.Instance.OnSaveFileCompleted.RemoveListener(ExportGeoJsonToFolder);
            // A cancelled dialog (selected is false), or a target cleared while the dialog was
            // open, ends here with the listener already removed.
            if (TargetCollection == null || !selected)
                return;

            // The collection is converted to a topographic collection before serializing.
            // File.WriteAllText overwrites any existing file at the path, and write exceptions are
            // not caught here.
            var topographicFeatureCollection = TargetCollection.FeatureCollection.ToTopographicFeatureCollection();
            var geoJson = topographicFeatureCollection.Serialize();

            File.WriteAllText(path, geoJson);
        }
    }

    [UsedImplicitly]
    public class SaveAndUpdateLayerContextOption : FeatureLayerContextOption
    {
        public override bool IsActive => false;

        public override bool IsValid => TargetCollection != null && TargetCollection.IsInitialized;

        protected override void ActivateOptionInternal(bool state)
        {
        }
    }

    [UsedImplicitly]
    public class ClearLayerContextOption : FeatureLayerContextOption
    {
        /// <summary>
        /// Hidden for read-only collections, the same test Rename uses.
        /// </summary>
        public override bool IsActive => TargetCollection != null && !NetworkFeatureCollectionManager.Instance.IsNetworkFeatureCollectionReadOnly(TargetCollection.LayerId);

        public override bool IsValid => TargetCollection != null && TargetCollection.IsInitialized;

        protected override void ActivateOptionInternal(bool state)
        {
            if (TargetCollection == null)
                return;

            new MessagePopup()
                .SetContent(Locale_Warnings.ClearValue.WithArguments(TargetCollection.LayerName))
                .SetTitle(Locale_MenuTitles.ClearLayer)
                .SetCancelButton("Cancel")
                .SetOkButton(Locale_Buttons.Clear)
                .PerformOnOk(DeleteFeature)
                .Show();
        }

        private void DeleteFeature()
        {
            // Empties the collection on the server by layer id; the layer itself stays.
            NetworkFeatureCollectionManager.Instance.ClearFeatureCollection_ServerRpc(TargetCollection.LayerId);
        }
    }

    [UsedImplicitly]
    public class NavigateToFeatureLayerContextOption : FeatureLayerContextOption
    {
        /// <summary>
        /// Needs an enabled collection with at least one feature. ActivateOptionInternal repeats
        /// the empty check in case the count dropped after the menu was built.
        /// </summary>
        public override bool IsActive => TargetCollection != null && !TargetCollection.IsDisabled && TargetCollection.FeatureCollection.Count != 0;

        public override bool IsValid => TargetCollection != null && TargetCollection.IsInitialized;

        protected override void ActivateOptionInternal(bool state)
        {
            if (TargetCollection == null || TargetCollection.FeatureCollection.Count == 0)
                return;

            // Only the first position of each feature's geometry is used, so a line or polygon
            // adds just its first vertex to the bounds. Example: points at lon 10/lat 50 and lon
            // 12/lat 52 give a box centered on lon 11/lat 51.
            var positions = TargetCollection.FeatureCollection
                .AsValueEnumerable()
                .Select(x => x.Geometry.Positions[0]);

            var boundsBuilder = new Microsoft.Geospatial.GeoBoundingBoxBuilder();
            foreach (var networkLocation in positions)
                boundsBuilder.Grow(networkLocation.Longitude, networkLocation.Latitude);

            var boundingBox = boundsBuilder.ToGeoBoundingBox();
            var targetLocation = boundingBox.Center;
            // The zoom the map service suggests for the box is clamped to the range 1 to 18.
            var targetZoom = Mathf.Clamp(MonoBehaviourSingleton<LocationMapService>.Instance.GetZoomForBoundingBox(boundingBox), 1f,
                18f);

            // After clamping, a zoom of 5 or lower means the features are spread too widely, so a
            // warning is shown and the map is not moved. For example, a suggestion of 0.4 becomes
            // 1 and warns, 7.5 navigates, and 20 becomes 18 and navigates.
            if (targetZoom <= 5)
            {
                new MessagePopup()
                    .SetContent(Locale_Warnings.BoundingBoxTooLarge.WithArguments(TargetCollection.LayerName))
                    .SetTitle(Locale_MenuTitles.BoundsWarning)
                    .SetMessageType(PopupMessageType.Warning)
                    .Show();

                return;
            }

            // Latitude comes first here, while Grow above takes longitude first.
            ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(
                targetLocation.LatitudeInDegrees,
                targetLocation.LongitudeInDegrees,
                targetZoom,
                true,
                timeScale: 1f,
                curveIndex: -1);
        }
    }

    [UsedImplicitly]
    public class SetAllVisibleFeatureLayerContextOption : FeatureLayerContextOption
    {
        /// <summary>
        /// Shown while any feature is not visible. Validity also requires the collection to be
        /// enabled and initialized, and an empty collection makes activation do nothing.
        /// </summary>
        public override bool IsActive => TargetCollection != null && !TargetCollection.IsFullyVisible;

        public override bool IsValid => TargetCollection != null && !TargetCollection.IsDisabled && TargetCollection.IsInitialized;

        protected override void ActivateOptionInternal(bool state)
        {
            if (TargetCollection == null || TargetCollection.FeatureCollection.Count == 0)
                return;

            TargetCollection.ChangeFeatureCollectionVisibility(true);
        }
    }

    [UsedImplicitly]
    public class SetAllHiddenFeatureLayerContextOption : FeatureLayerContextOption
    {
        /// <summary>
        /// The mirror of the show-all option: shown while any feature is not hidden.
        /// </summary>
        public override bool IsActive => TargetCollection != null && !TargetCollection.IsFullyHidden;

        public override bool IsValid => TargetCollection != null && !TargetCollection.IsDisabled && TargetCollection.IsInitialized;

        protected override void ActivateOptionInternal(bool state)
        {
            if (TargetCollection == null || TargetCollection.FeatureCollection.Count == 0)
                return;

            TargetCollection.ChangeFeatureCollectionVisibility(false);
        }
    }

    [UsedImplicitly]
    public class FeatureLayerDownloadContextOption : FeatureLayerContextOption
    {
        /// <summary>
        /// Valid only before the collection is initialized, the reverse of the other layer options,
        /// so it is offered only until features have been downloaded.
        /// </summary>
        public override bool IsValid => TargetCollection != null && !TargetCollection.IsInitialized;

        protected override void ActivateOptionInternal(bool state)
        {
            if (TargetCollection != null)
                TargetCollection.DownloadFeatures();
        }
    }

    /// <summary>
    /// A two-state toggle that enables or disables a collection. Text and Icon follow _isSelected,
    /// which only GetCurrentState updates, so they show the state from the last GetCurrentState
    /// call.
    /// </summary>
    [UsedImplicitly]
    public class FeatureLayerStateContextOption : FeatureLayerContextOption
    {
        [SerializeField]
        public string UnselectedText;

        [SerializeField]
        public Sprite UnselectedIcon;

        [SerializeField]
        public string SelectedText;

        [SerializeField]
        public Sprite SelectedIcon;

        private bool _isSelected;

        public override string Text => !_isSelected ? UnselectedText : SelectedText;

        public override Sprite Icon => !_isSelected ? UnselectedIcon : SelectedIcon;

        /// <summary>
        /// Listed only for initialized collections that carry the EditMode flag.
        /// </summary>
        public override bool IsValid => TargetCollection != null && TargetCollection.DoesCollectionHaveFlag(NetworkFeatureCollectionManager.FeatureCollectionFlags.EditMode) && TargetCollection.IsInitialized;

        protected override void ActivateOptionInternal(bool state)
        {
            if (TargetCollection == null)
                return;

            // A toggle state of true means enabled, so it is inverted into the disabled status.
            TargetCollection.SetFeatureCollectionDisabledStatus(!state);
        }

        public override bool GetCurrentState()
        {
            // Selected means the collection exists and is not disabled; a null target reads as
            // unselected.
            _isSelected = TargetCollection != null && !TargetCollection.IsDisabled;
            return _isSelected;
        }
    }

    [UsedImplicitly]
    public class EditFeatureContextOption : FeatureContextOption
    {
        /// <summary>
        /// Hidden for collections the manager reports as dynamic.
        /// </summary>
        public override bool IsActive => TargetCollection != null && !NetworkFeatureCollectionManager.Instance.IsNetworkFeatureCollectionDynamic(TargetCollection.LayerId);

        protected override void ActivateOptionInternal(bool state)
        {
            // The collection and feature are handed over by signal to whatever is listening for
            // the open-feature stream.
            Signal.Send(StreamId.DataStream.DynamicLayer_OpenFeature, (TargetCollection, TargetFeature));
        }
    }

    [UsedImplicitly]
    public class DeleteFeatureContextOption : FeatureContextOption
    {
        /// <summary>
        /// Hidden for read-only collections, the same rule as the layer-level Rename and Clear
        /// options.
        /// </summary>
        public override bool IsActive => TargetCollection != null && !NetworkFeatureCollectionManager.Instance.IsNetworkFeatureCollectionReadOnly(TargetCollection.LayerId);

        protected override void ActivateOptionInternal(bool state)
        {
            if (TargetFeature == null || TargetCollection == null)
                return;

            // The confirmation names the feature by its NameProperty, which is dereferenced
            // without a null check.
            new MessagePopup()
                .SetContent(Locale_Warnings.DeleteValue.WithArguments(TargetFeature.Properties.NameProperty.Name.ToString()))
                .SetTitle(Locale_MenuTitles.DeleteFeature)
                .SetCancelButton("Cancel")
                .SetOkButton(Locale_Buttons.Delete)
                .PerformOnOk(DeleteFeature)
                .Show();
        }

        /// <summary>
        /// The null checks are repeated because the targets are read again when the popup's OK
        /// callback runs. The cancel-click sound plays just before the entry is removed.
        /// </summary>
        private void DeleteFeature()
        {
            if (TargetFeature == null || TargetCollection == null)
                return;

            StaticAudioClipLookup.PlayClip(AudioClipType.CancelButtonClick);
            TargetCollection.RemoveFeatureEntry(TargetFeature);
        }
    }

    [UsedImplicitly]
    public class NavigateToFeatureContextOption : FeatureContextOption
    {
        protected override void ActivateOptionInternal(bool state)
        {
            if (TargetFeature == null)
                return;

            // Unlike the layer option, every position of the feature's geometry goes into the
            // bounds, and there is no too-wide warning. A single point gives a zero-size box, and
            // the clamp still keeps the zoom at 18 or less.
            var positions = TargetFeature.Geometry.Positions;
            var boundsBuilder = new Microsoft.Geospatial.GeoBoundingBoxBuilder();

            for (var i = 0; i < positions.Length; i++)
            {
                var networkLocation = positions[i];
                boundsBuilder.Grow(networkLocation.Longitude, networkLocation.Latitude);
            }

            var boundingBox = boundsBuilder.ToGeoBoundingBox();
            var targetLocation = boundingBox.Center;
            var targetZoom = Mathf.Clamp(MonoBehaviourSingleton<LocationMapService>.Instance.GetZoomForBoundingBox(boundingBox), 1f, 18f);

            ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(
                targetLocation.LatitudeInDegrees,
                targetLocation.LongitudeInDegrees,
                targetZoom,
                true,
                timeScale: 1f,
                curveIndex: -1);
        }
    }
}
