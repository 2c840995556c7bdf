/*
 * Keeps a grouped list UI in step with the feature collections held by the
 * DynamicFeatureObjectManager singleton, with one group per collection and one toggle item per
 * feature of each non-dynamic collection. Awake subscribes to the manager's collection and feature
 * events, then waits until the network collection manager is spawned before building entries for
 * the collections that already exist. After that, the event handlers add, remove, rename or
 * re-toggle entries, which they find through two dictionaries keyed by layer id and feature id.
 * The menu also imports a GeoJSON file picked in a file browser and uploads its features under the
 * file's name, asks for a name to request an empty collection from the server, and opens context
 * options on right click.
 */
using System;
using System.Collections.Generic;
using System.IO;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Core.Comparer;
using _Absorber.Core.Config;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Network;
using _Absorber.Core.Popup;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Infrastructure.Maps.GeoJson;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures;
using _Absorber.Infrastructure.Maps.GeoJson.Utilities;
using _Absorber.Infrastructure.Network.FeatureCollections;
using _Absorber.Infrastructure.Popup;
using _Absorber.Infrastructure.UI.ContextMenu;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.Infrastructure.Visual.Abstractions;
using Crosstales.FB;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.Maps.Unity;
using Sirenix.OdinInspector;
using UnityEngine;
using ZLogger;

namespace _Absorber.App.Components.UI.Menu.Placemark
{
    [AbsLog]
    public class FeatureLayerMenu : MonoBehaviour
    {
        [SerializeField]
        private ApplicationMode activeApplicationMode;
        /// <summary>
        /// Instantiated through the populator for each collection group built in
        /// CreateCollectionEntry.
        /// </summary>
        [Tooltip("Prefab used for a group of elements")]
        [SerializeField]
        private InterfaceReference<IGenericButton> groupButtonPrefab;
        /// <summary>
        /// Instantiated through the populator for each feature item built in AddFeatureToGroup.
        /// </summary>
        [Tooltip("Prefab used for elements")]
        [SerializeField]
        private InterfaceReference<IGenericButton> itemButtonPrefab;
        [SerializeField]
        private InterfaceReference<IContentPopulator> contentPopulator;
        /// <summary>
        /// May be left unassigned; the right-click handlers then do nothing.
        /// </summary>
        [SerializeField]
        private ContextOptionGroup layerContextOptions;
        [SerializeField]
        private ContextOptionGroup featureContextOptions;

        // Data
        private IContentPopulator ContentPopulator => contentPopulator.Value ??= GetComponent<IContentPopulator>();
        /// <summary>
        /// Maps a collection's LayerId to its group item. It is filled only by
        /// CreateCollectionEntry, and every event handler uses it to find the group, so events for
        /// a layer without an entry are ignored.
        /// </summary>
        private readonly Dictionary<ulong, ContentItem> _collectionToContentLookup = new Dictionary<ulong, ContentItem>();
        /// <summary>
        /// Holds only features of non-dynamic collections that the populator accepted; a repeated
        /// feature id overwrites the older item.
        /// </summary>
        private readonly Dictionary<DynamicFeatureId, ContentItem> _featureLookup = new Dictionary<DynamicFeatureId, ContentItem>();
        
        /// <summary>
        /// The popup is built on the first import failure and the same instance is shown for every
        /// later failure.
        /// </summary>
        private readonly Lazy<PopupData> _readErrorPopup = new Lazy<PopupData>(() => new MessagePopup()
            .SetContent(Locale_Warnings.GeoJsonReadError)
            .SetTitle(Locale_MenuTitles.Error)
            .SetMessageType(PopupMessageType.Warning)
            .SetOkButton("Ok"));
        
        /// <summary>
        /// Shared by every group and item so they all sort the same way.
        /// </summary>
        private IComparer<string> Comparer { get; } = new AlphabeticalComparer();
        
        /// <summary>
        /// Subscription is synchronous, while AwakeAsync keeps running on its own after Awake
        /// returns, so the initial build of existing collections happens on a later frame.
        /// </summary>
        private void Awake()
        {
            RegisterToUpdates();
            AwakeAsync().Forget();
        }

        /// <summary>
        /// Unsubscribes from the same singleton events Awake registered, so the manager holds no
        /// handlers of a destroyed menu.
        /// </summary>
        private void OnDestroy()
        {
            WithdrawFromUpdates();
        }
        
        private async UniTaskVoid AwakeAsync()
        {
            // Polls on every Update until the network manager reports spawned;
            // destroyCancellationToken ends the wait if this component is destroyed first.
            await UniTask.WaitUntil(() => AbsorberNetworkSingleton<NetworkFeatureCollectionManager>.Instance.IsSpawned, PlayerLoopTiming.Update, destroyCancellationToken);
            foreach (var collection in MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance.AllFeatureCollections)
            {
                CreateCollectionEntry(collection);
            }

            // One Refresh after all existing groups have been added, not one per group.
            ContentPopulator.Refresh();
        }
        
        #region Event Functions
        
        /// <summary>
        /// Starts an import; the result arrives later through the file browser's completion event.
        /// </summary>
        public void ImportGeoJson()
        {
            OpenFolderDialog();
        }

        /// <summary>
        /// On OK the entered text goes to CreateNewCollection; cancelling does nothing in this
        /// class.
        /// </summary>
        public void CreateNewLayer()
        {
            new InputPopup()
                .PerformOnResult(CreateNewCollection)
                .SetInputHint(Locale_InputHints.NewLayerName)
                .SetTitle(Locale_MenuTitles.CreateLayer)
                .SetCancelButton("Cancel", false)
                .SetOkButton(Locale_Buttons.Create)
                .Show();
        }
        
        #endregion

        #region OpenFile
        
        private void OpenFolderDialog()
        {
            // A listener is added for each dialog opened and removed as soon as that dialog
            // completes, so each completion is handled once. The "*" filter allows any file.
            FileBrowser.Instance.OnOpenFilesCompleted.AddListener(ImportGeoJsonFromFile);
            FileBrowser.Instance.OpenSingleFileAsync("*");
        }

        /// <summary>
        /// Bridges the event's synchronous signature to the async import, whose errors are handled
        /// inside it.
        /// </summary>
        private void ImportGeoJsonFromFile(bool selected, string path, string fileList)
        {
            ImportGeoJsonFromFileAsync(selected, path, fileList).Forget();
        }
        
        private async UniTaskVoid ImportGeoJsonFromFileAsync(bool selected, string path, string fileList)
        {
            // Unhooking comes before the selected check so that a dismissed dialog also drops the
            // listener.
            FileBrowser.Instance.OnOpenFilesCompleted.RemoveListener(ImportGeoJsonFromFile);
            if (!selected)
            {
                return;
            }
            
            // A missing path shows a warning popup naming it, logs an error and uploads nothing.
            if (!File.Exists(path))
            {
                new MessagePopup()
                    .SetContent(Locale_Warnings.FileNotFound.WithArguments(path))
                    .SetTitle(Locale_MenuTitles.Error)
                    .SetMessageType(PopupMessageType.Warning)
                    .SetOkButton("Ok")
                    .Show();
                Logger.ZLogError($"File not found at {path}");
                return;
            }

            // Any exception from reading, parsing, conversion or upload, and also the
            // ArgumentOutOfRangeException for an unknown status, ends in the catch below and shows
            // the shared read-error popup.
            try
            {
                var json = await File.ReadAllTextAsync(path);

                var geoJsonFeatureCollection = json.Deserialize()
                    .ToDynamicFeatureCollection();

                // The upload is named after the file without its extension, e.g.
                // "C:/data/roads.geojson" gives "roads".
                var fileName = Path.GetFileNameWithoutExtension(path);
                // The writer is disposed when the method leaves this scope, after the Error case
                // has read its UploadStatusCodeMessage.
                using var writer = new NetworkFeatureCollectionTransporterWriter();
                var code = await writer.UploadFeatures(geoJsonFeatureCollection.Values, fileName, destroyCancellationToken);
                // Each status maps to a popup; only Error uses the warning type and the writer's
                // own message text.
                switch (code)
                {
                    case NetworkFeatureCollectionTransporterWriter.UploadStatusCode.Success:
                        new MessagePopup()
                            .SetContent(Locale_Warnings.UploadSuccess)
                            .SetOkButton("Ok")
                            .Show();
                        break;
                    case NetworkFeatureCollectionTransporterWriter.UploadStatusCode.Cancelled:
                        new MessagePopup()
                            .SetContent(Locale_Warnings.UploadCancelled)
                            .SetOkButton("Ok")
                            .Show();
                        break;
                    case NetworkFeatureCollectionTransporterWriter.UploadStatusCode.Error:
                        new MessagePopup()
                            .SetContent(writer.UploadStatusCodeMessage)
                            .SetMessageType(PopupMessageType.Warning)
                            .SetOkButton("Ok")
                            .Show();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(code), code, null);
                }
            }
            catch (Exception e)
            {
                _readErrorPopup.Value.Show();
                Logger.ZLogError($"Could not read GeoJson file! Check that it is formatted correctly: {e}");                
            }
        }

        private void CreateNewCollection(string collectionName)
        {
            // Only sends the request; the list gains no group here, since groups appear when the
            // manager raises OnCollectionAdded.
            AbsorberNetworkSingleton<NetworkFeatureCollectionManager>.Instance.CreateEmptyFeatureCollection_ServerRpc(collectionName);
        }
        
        #endregion
        
        #region MapSync

        private void RegisterToUpdates()
        {
            // Seven events are subscribed here and the same seven are withdrawn below; a new
            // handler needs both lines.
            MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance.OnCollectionAdded += OnCollectionAdded;
            MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance.OnCollectionRemoved += OnCollectionRemoved;
            MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance.OnCollectionUpdated += OnCollectionUpdated;
            MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance.OnFeatureVisibilityChanged += OnFeatureVisibilityChanged;
            MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance.OnFeatureAdded += OnFeatureAdded;
            MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance.OnFeatureUpdated += OnFeatureUpdated;
            MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance.OnFeatureRemoved += OnFeatureRemoved;
        }
        
        private void WithdrawFromUpdates()
        {
            MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance.OnCollectionAdded -= OnCollectionAdded;
            MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance.OnCollectionRemoved -= OnCollectionRemoved;
            MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance.OnCollectionUpdated -= OnCollectionUpdated;
            MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance.OnFeatureVisibilityChanged -= OnFeatureVisibilityChanged;
            MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance.OnFeatureAdded -= OnFeatureAdded;
            MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance.OnFeatureUpdated -= OnFeatureUpdated;
            MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance.OnFeatureRemoved -= OnFeatureRemoved;
        }
        
        #endregion
        
        #region UI Management
        
        private void CreateCollectionEntry(NetworkFeatureCollection collection)
        {
            // The group identifier is the LayerId string, while the visible text is LayerName, so
            // renaming a layer never changes the key used for lookup or removal.
            var contentCreationArgs = new ContentGroupCreationArguments(
                groupButtonPrefab.Value,
                collection.LayerId.ToString(),
                null,
                false,
                pressable: true,
                comparer: Comparer);
            
            var group = ContentPopulator.AddGroup(contentCreationArgs);
            // When no group is built, a warning is logged and the layer gets no lookup entry, so
            // all later events for it are ignored.
            if (group == null)
            {
                Logger.Warning(this, $"Failed to build UI item for network collection {collection.LayerName}, ID {collection.LayerId}");
                return;
            }
            
            group.ItemBehavior.SetText(collection.LayerName);
            // A right click opens the layer context options for this collection, while a normal
            // press calls DownloadFeatures on it.
            group.ItemBehavior.RegisterRightClickInteraction(() => { OnCollectionRightClick(collection); });
            group.ItemBehavior.RegisterInteraction(_ => { collection.DownloadFeatures(); });
            _collectionToContentLookup[collection.LayerId] = group;
            
            // Dynamic collections get only a group, and their features are never listed; every
            // feature event handler below returns early for them as well.
            if (!AbsorberNetworkSingleton<NetworkFeatureCollectionManager>.Instance.IsNetworkFeatureCollectionDynamic(collection.LayerId))
            {
                CreateFeatureEntries(collection, group, collection.FeatureCollection);
            }
        }
        
        private void CreateFeatureEntries(NetworkFeatureCollection collection, ContentItem parent, IList<DynamicFeature> features)
        {
            foreach (var feature in features)
            {
                AddFeatureToGroup(collection, parent, feature);
            }
        }
        
        private void AddFeatureToGroup(NetworkFeatureCollection owner, ContentItem item, DynamicFeature feature)
        {
            // A feature whose visibility is unknown (null) starts toggled on.
            var toggled = owner.GetFeatureVisibility(feature.Id) ?? true;
            // Joins geometry type, feature name and the Guid with underscores; the Guid keeps two
            // features with the same type and name apart.
            var guid = $"{feature.Geometry.GeometryType.ToString()}_{feature.Properties.NameProperty.Name}_{feature.Id.Guid.ToString()}";
            // Toggling the item passes the new state to the owner's ChangeFeatureVisibility; the
            // item shows the feature's name.
            var contentCreationArgs = new ContentItemCreationArguments(
                itemButtonPrefab.Value,
                guid,
                null,
                toggled,
                true,
                state => { owner.ChangeFeatureVisibility(feature.Id, state); },
                feature.Properties.NameProperty.Name.ToString(),
                Comparer);

            // A rejected or null item is not tracked, so later update, removal and visibility
            // events for that feature are skipped.
            if (!ContentPopulator.TryAddToGroup(item.Identifier, contentCreationArgs, out var content) || content == null)
            {
                return;
            }

            content.ItemBehavior.RegisterRightClickInteraction(() => { OnLayerRightClick(owner, feature); });

            // The icon goes into image slot 1 only when the visuals asset has a sprite for this
            // geometry type.
            if (ScriptableObjectSingleton<FeatureObjectEditVisuals>.Instance.TryGetFeatureTypeSprite(feature.Geometry.GeometryType, out var sprite))
            {
                content.ItemBehavior.SetImage(1, sprite);    
            }

            _featureLookup[feature.Id] = content;
        }
        
        #endregion

        #region Reactive UI Logic
        
        private void OnFeatureAdded(NetworkFeatureCollection collection, DynamicFeature feature)
        {
            // Features are added only under a group that is already tracked, and never for dynamic
            // collections.
            if (!_collectionToContentLookup.TryGetValue(collection.LayerId, out var contentGroup))
            {
                return;
            }

            if (AbsorberNetworkSingleton<NetworkFeatureCollectionManager>.Instance.IsNetworkFeatureCollectionDynamic(collection.LayerId))
            {
                return;
            }
            
            AddFeatureToGroup(collection, contentGroup, feature);
        }
        
        private void OnFeatureRemoved(NetworkFeatureCollection collection, DynamicFeature feature)
        {
            if (!_collectionToContentLookup.TryGetValue(collection.LayerId, out var contentGroup))
            {
                return;
            }
            
            if (AbsorberNetworkSingleton<NetworkFeatureCollectionManager>.Instance.IsNetworkFeatureCollectionDynamic(collection.LayerId))
            {
                return;
            }
            
            // Remove with out both drops the tracking entry and returns the item; an untracked
            // feature ends here.
            if (!_featureLookup.Remove(feature.Id, out var entry))
            {
                return;
            }
            
            // The populator addresses the removal by the group's and item's names.
            ContentPopulator.RemoveFromGroup(contentGroup.Name, entry.Name);
        }
        
        private void OnFeatureUpdated(NetworkFeatureCollection collection, DynamicFeature feature)
        {
            if (!_collectionToContentLookup.TryGetValue(collection.LayerId, out var group))
            {
                return;
            }
            
            if (AbsorberNetworkSingleton<NetworkFeatureCollectionManager>.Instance.IsNetworkFeatureCollectionDynamic(collection.LayerId))
            {
                return;
            }
            
            if (!_featureLookup.TryGetValue(feature.Id, out var entry))
            {
                return;
            }

            // Only the shown name changes; the item's identifier and icon stay as they were when
            // it was built.
            entry.ItemBehavior.SetText(feature.Properties.NameProperty.Name.ToString());
        }
        
        /// <summary>
        /// Mirrors a visibility change made elsewhere into the item's toggle, found by group name
        /// and item name.
        /// </summary>
        private void OnFeatureVisibilityChanged(NetworkFeatureCollection collection, DynamicFeature feature, bool isVisible)
        {
            if (!_featureLookup.TryGetValue(feature.Id, out var entry))
            {
                return;
            }

            if (AbsorberNetworkSingleton<NetworkFeatureCollectionManager>.Instance.IsNetworkFeatureCollectionDynamic(collection.LayerId))
            {
                return;
            }
            var contentGroup = _collectionToContentLookup[collection.LayerId];
            
            ContentPopulator.SetChildItemToggleState(contentGroup.Name, entry.Name, isVisible);
        }
        
        private void OnCollectionAdded(NetworkFeatureCollection collection)
        {
            // Each added non-dynamic collection also builds its feature items through CreateCollectionEntry
            // before the list is refreshed.
            CreateCollectionEntry(collection);

            ContentPopulator.Refresh();
        }
        
        /// <summary>
        /// Removes the group by name and refreshes; unknown layers are ignored.
        /// </summary>
        private void OnCollectionRemoved(NetworkFeatureCollection collection)
        {
            if (!_collectionToContentLookup.TryGetValue(collection.LayerId, out var contentItem))
            {
                return;
            }
            
            ContentPopulator.Remove(contentItem.Name);
            ContentPopulator.Refresh();
        }
        
        /// <summary>
        /// A rename changes only the displayed text, since the group is keyed by LayerId.
        /// </summary>
        private void OnCollectionUpdated(NetworkFeatureCollection collection)
        {
            if (!_collectionToContentLookup.TryGetValue(collection.LayerId, out var contentItem))
            {
                return;
            }

            contentItem.ItemBehavior.SetText(collection.LayerName);
        }
        
        #endregion

        #region Right Click
        
        /// <summary>
        /// The collection itself is passed as the context target.
        /// </summary>
        private void OnCollectionRightClick(NetworkFeatureCollection target)
        {
            if (layerContextOptions == null)
            {
                return;
            }
            
            layerContextOptions.ActivateContextOptionsGroup(target);
        }
        
        /// <summary>
        /// Feature options receive a tuple of the owning collection and the feature as their
        /// target.
        /// </summary>
        private void OnLayerRightClick(NetworkFeatureCollection owner, DynamicFeature feature)
        {
            if (featureContextOptions == null)
            {
                return;
            }
            
            featureContextOptions.ActivateContextOptionsGroup((owner, feature));
        }
        #endregion
        
        #region Logging

        /// <summary>
        /// The logger is created on first use and then reused.
        /// </summary>
        private static ILogger Logger  => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FeatureLayerMenu>());
        
        // ReSharper disable once UnusedMember.Local
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // With domain reload off, static fields keep their values between play sessions, so an
            // already-created logger is replaced by a new Lazy at subsystem registration.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() =>
                    ZLog.GetLogger<FeatureLayerMenu>());
            }
        }

        #endregion
    }
}
