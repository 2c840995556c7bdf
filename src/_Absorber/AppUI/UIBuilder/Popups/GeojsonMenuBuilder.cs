/*
 * Drives the popup menu for creating new point, line and polygon map features and for editing
 * existing ones. A creation request from the buttons or the create stream first makes sure a
 * default feature collection exists, then opens a menu in Preview mode. An open-feature stream
 * message cancels any open menu and reopens it in Edit mode for the given feature. Opening builds,
 * in order, an edit tool, a geometry visualizer, the list of writable layers, and the matching
 * menu element and controller inside a popup. Confirm, cancel and popup close all end in
 * CloseWindow, which disposes that state and returns to the idle mode so another menu can open.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.AppUI.Builder.Elements.Geojson;
using _Absorber.AppUI.Components.Property.UserPreference;
using _Absorber.AppUI.Controllers.Geojson;
using _Absorber.AppUI.Views;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures;
using _Absorber.Infrastructure.Maps.GeoJson.Utilities.Tools;
using _Absorber.Infrastructure.Network.FeatureCollections;
using CoordinateSharp;
using Cysharp.Threading.Tasks;
using Plugins.Doozy.Runtime.SignalUtility;
using static Doozy.Runtime.Signals.StreamId;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.AppUI.UIBuilder.Popups
{
    [AbsLog]
    public class GeojsonMenuBuilder : MonoBehaviour
    {
        /// <summary>
        /// None means no menu is open, Preview means a new feature is being created, and Edit means
        /// an existing feature is being changed; OnLeftMouseDown opens a menu only from None.
        /// </summary>
        private enum MenuFunctionalityMode
        {
            None,
            Preview,
            Edit
        }

        private static readonly LocalizedString PointTitle = Locale_Titles.DefaultPointTitle;
        private static readonly LocalizedString LineTitle = Locale_Titles.DefaultLineTitle;
        private static readonly LocalizedString PolygonTitle = Locale_Titles.DefaultPolygonTitle;

        /// <summary>
        /// Used where a geometry type has no user preference for label scale or stroke width, so
        /// those values stay fixed at 1.
        /// </summary>
        private const float DefaultUneditableLabelScale = 1f;
        private const float DefaultUneditableStrokeWidth = 1f;
        private const DynamicFillStyle DefaultUneditableStrokeStyle = DynamicFillStyle.Solid;

        /// <summary>
        /// Carries the collection and feature to open for editing; the handler reads both tuple
        /// items.
        /// </summary>
        private readonly SignalProcessor<DataStream,
            (NetworkFeatureCollection owner, DynamicFeature? feature)> _openFeatureStream = new(DataStream.DynamicLayer_OpenFeature);
        private readonly SignalProcessor<Doozy.Runtime.Signals.StreamId.Popup, DynamicFeatureGeometryType> _createFeatureStream = new(Doozy.Runtime.Signals.StreamId.Popup.CreateGeojson);
        
        [SerializeField] private Texture2D? cursorTexture;
        
        /// <summary>
        /// Last location reported by the geometry visualizer, or the first position of a feature
        /// opened for editing; CreateFeature uses it as the position when no preview feature
        /// exists.
        /// </summary>
        private NetworkLocation? _currentLocation = null;

        private MenuFunctionalityMode _menuMode = MenuFunctionalityMode.None;
        private DynamicFeatureGeometryType _menuType = DynamicFeatureGeometryType.Point;

        private BaseFeatureObjectEditTool? _currentEditTool = null;
        private FeatureObjectInteractionHandler? _featureVisualHandler = null;

        private IFeatureCreationMenuController? _menuController = null;
        private FeatureCreationMenuBaseElement? _menuVisuals = null;
        
        /// <summary>
        /// Set when a creation request starts and cleared only by CloseWindow, so repeated button
        /// presses or create signals are ignored until the current menu closes.
        /// </summary>
        private bool _isCreating = false;

        /// <summary>
        /// Maps each layer name offered in the menu to its layer id; the controller only sees the
        /// names, and CreateFeature turns the chosen name back into an id.
        /// </summary>
        private readonly Dictionary<string, ulong> _collectionIdDict = new();
        private IPopupData? _currentPopup = null;

        public void Start()
        {
            // Both handlers are removed again in OnDestroy.
            _openFeatureStream.DataReceived += OpenFeatureStreamOnDataReceived;
            _createFeatureStream.DataReceived += CreateFeatureStreamOnDataReceived;

        }

        public void OnDestroy()
        {
            _openFeatureStream.DataReceived -= OpenFeatureStreamOnDataReceived;
            _createFeatureStream.DataReceived -= CreateFeatureStreamOnDataReceived;
        }

        public void OnPointCreationButtonPressed()
        {
            // Ignores the press while a creation is in progress; the other two buttons and the
            // create stream use the same guard.
            if (_isCreating)
            {
                return;
            }

            _isCreating = true;
            StartPlacemark(DynamicFeatureGeometryType.Point);
        }

        public void OnLineCreationButtonPressed()
        {
            if (_isCreating)
            {
                return;
            }
            
            _isCreating = true;
            StartPlacemark(DynamicFeatureGeometryType.Line);
        }

        public void OnPolygonCreationButtonPressed()
        {
            if (_isCreating)
            {
                return;
            }
            
            _isCreating = true;
            StartPlacemark(DynamicFeatureGeometryType.Polygon);
        }

        private void StartPlacemark(DynamicFeatureGeometryType geomType)
        {
            // Stored in a field because the async placement and the menu setup both read the
            // geometry type from it rather than from a parameter.
            _menuType = geomType;
            
            // Runs fire-and-forget, so the caller returns before the default collection is
            // available.
            StartPlacemarkPlace_Async().Forget();
            
        }

        private async UniTaskVoid StartPlacemarkPlace_Async()
        {
            // When no default collection exists yet, one is requested once from the server and the
            // loop below polls every frame until it appears; there is no timeout, so the menu
            // waits as long as that takes.
            var owner = NetworkFeatureCollectionManager.Instance.GetDefaultCollection();
            if (!owner)
            {
                //Create the collection, then try until it's created.
                NetworkFeatureCollectionManager.Instance.CreateEmptyFeatureCollection_ServerRpc("Dynamic Layer");
            }

            while (!owner)
            {
                await UniTask.NextFrame();
                owner = NetworkFeatureCollectionManager.Instance.GetDefaultCollection();
            }
            
            //AddFeature to context with selection tool.
            Cursor.SetCursor(cursorTexture, new Vector2(cursorTexture.width / 2f, cursorTexture.height / 2f), CursorMode.Auto);
            // The cursor hotspot is the texture centre, for example (16, 16) for a 32 by 32
            // texture; the menu then opens immediately instead of waiting for a map click.
            OnLeftMouseDown();
        }
        private void LeftMouseClicked(PointerEventData data)
        {
            // Only left-button clicks open the menu; right and middle clicks are dropped.
            if (data.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            OnLeftMouseDown();
        }

        private void OnLeftMouseDown()
        {
            // A menu that is already in Preview or Edit mode is left as it is.
            if (_menuMode != MenuFunctionalityMode.None)
            {
                return;
            }

            _menuMode = MenuFunctionalityMode.Preview;
            OpenPlacemarkCreationMenu();
        }

        /// <summary>
        /// Called with no owner or feature for a new feature in Preview mode, and with both for
        /// Edit mode; _menuMode must already be set, because GetEditTool throws for None.
        /// </summary>
        private void OpenPlacemarkCreationMenu(NetworkFeatureCollection? owner = null, DynamicFeature? feature = null)
        {
            // Cleared first so layers from a previously opened menu are not offered again.
            _collectionIdDict.Clear();
            
            var menuTitle = _menuType switch
            {
                DynamicFeatureGeometryType.Point => PointTitle,
                DynamicFeatureGeometryType.Line => LineTitle,
                DynamicFeatureGeometryType.Polygon => PolygonTitle,
                _ => throw new ArgumentOutOfRangeException()
            };
            
            // Each geometry type reads its own colour preference and falls back to its
            // controller's default colour.
            var defaultColor = _menuType switch
            {
                DynamicFeatureGeometryType.Point => UserPreferenceColors.Instance.GetPreference(UserPreferenceColorKey.PointColor,
                    PointCreationMenuController.DefaultColor),
                DynamicFeatureGeometryType.Line => UserPreferenceColors.Instance.GetPreference(UserPreferenceColorKey.LineColor,
                    LineCreationMenuController.DefaultColor),
                DynamicFeatureGeometryType.Polygon => UserPreferenceColors.Instance.GetPreference(UserPreferenceColorKey.PolygonColor,
                    PolygonCreationMenuController.DefaultColor),
                _ => throw new ArgumentOutOfRangeException()
            };
            
            // Only points take a label scale preference, and only lines take a width and style
            // preference below; the other types use the fixed defaults.
            var pointLabelScale = _menuType switch 
            {
                DynamicFeatureGeometryType.Point => UserPreferenceFloats.Instance.GetPreference(UserPreferenceFloatKey.PointLabelScale, DefaultUneditableLabelScale),
                DynamicFeatureGeometryType.Line => DefaultUneditableLabelScale,
                DynamicFeatureGeometryType.Polygon => DefaultUneditableLabelScale,
                _ => throw new ArgumentOutOfRangeException()
            };;
            
            var strokeWidth = _menuType switch
            {
                DynamicFeatureGeometryType.Line => UserPreferenceFloats.Instance.GetPreference(UserPreferenceFloatKey.LineWidth, DefaultUneditableStrokeWidth),
                DynamicFeatureGeometryType.Point => DefaultUneditableStrokeWidth,
                DynamicFeatureGeometryType.Polygon => DefaultUneditableStrokeWidth,
                _ => throw new ArgumentOutOfRangeException()
            };;
    
            // The stored int is cast to byte and then checked against the defined fill styles; a
            // value that is not a defined style falls back to Solid.
            var lineStrokeStyleIndex = (byte)UserPreferenceInts.Instance.GetPreference(UserPreferenceIntKey.LineFlowAnimationIndex, (int)DynamicFillStyle.LineFlow);
            var strokeStyle = _menuType switch
            {
                DynamicFeatureGeometryType.Line => (DynamicFillStyle)(Enum.IsDefined(typeof(DynamicFillStyle), lineStrokeStyleIndex) ? lineStrokeStyleIndex : (byte)DynamicFillStyle.Solid),
                DynamicFeatureGeometryType.Point => DynamicFillStyle.Solid,
                DynamicFeatureGeometryType.Polygon => DynamicFillStyle.Solid,
                _ => throw new ArgumentOutOfRangeException()
            };;
        
            
            _currentEditTool = GetEditTool(
                new DynamicFeatureProperties()
                {
                    NameProperty = new DynamicFeatureNameProperty(menuTitle.GetLocalizedString(), pointLabelScale),
                    ColorProperty = new DynamicFeatureColorProperty(defaultColor, defaultColor),
                    StrokeProperty = new DynamicFeatureStrokeProperty()
                    {
                        StrokeWidth = strokeWidth,
                        StrokeStyle = strokeStyle
                    }
                }, owner, feature);

            // In Preview mode an empty feature of the chosen type is created so the visualizer has
            // something to draw before any position is set.
            if (_menuMode == MenuFunctionalityMode.Preview)
            {
                //Preview visuals.
                _currentEditTool.CreateFeature(new List<NetworkLocation>(), _menuType);
            }
            
            _featureVisualHandler = new FeatureObjectInteractionHandler(_currentEditTool);
            // A failure here is logged and swallowed, so the popup still opens even when the
            // geometry visualizer cannot be built.
            try
            {
                _featureVisualHandler.OnSelectedNodeLocationChanged += UpdateLocationData;
                _featureVisualHandler.BuildGeometryVisualizer();
            }
            catch(Exception e)
            {
                Logger.Error(this, $"{e}");
            }

            // A read-only owner is the only layer offered, so a feature there can only be shown in
            // its own layer.
            if (owner != null && NetworkFeatureCollectionManager.Instance.IsNetworkFeatureCollectionReadOnly(owner.LayerId))
            {
                _collectionIdDict.Add(owner.LayerName, owner.LayerId);
            }
            else
            {
                foreach (var collection in DynamicFeatureObjectManager.Instance.AllFeatureCollections)
                {
                    if (feature != null) //Check if editing
                    {
                        // While editing, the feature's own layer is left out, so only other
                        // writable layers are offered.
                        if (!owner || collection.LayerId != owner.LayerId) //If we currently own the object (we are editing) do not suggest we can create in our layer.
                        {
                            if (NetworkFeatureCollectionManager.Instance.IsNetworkFeatureCollectionReadOnly(collection.LayerId))
                            {
                                continue;
                            }
                            // Two collections with the same LayerName share one entry, because
                            // layers are keyed by name here.
                            _collectionIdDict[collection.LayerName] = collection.LayerId;    
                        }
                    }
                    else
                    {
                        if (NetworkFeatureCollectionManager.Instance.IsNetworkFeatureCollectionReadOnly(collection.LayerId))
                        {
                            continue;
                        }
                        // When creating, every writable collection is offered; two collections
                        // with the same name keep the id of the last one seen.
                        _collectionIdDict[collection.LayerName] = collection.LayerId;    
                    }
                }
            }
            
            _menuVisuals = _menuType switch
            {
                DynamicFeatureGeometryType.Point => new PointCreationMenuElement(),
                DynamicFeatureGeometryType.Line => new LineCreationMenuElement(),
                DynamicFeatureGeometryType.Polygon => new PolygonCreationMenuElement(),
                _ => throw new ArgumentOutOfRangeException()
            };
            
            _menuController = _menuType switch
            {
                DynamicFeatureGeometryType.Point => new PointCreationMenuController(_currentEditTool, _collectionIdDict.Keys.ToList()),
                DynamicFeatureGeometryType.Line => new LineCreationMenuController(_currentEditTool, _collectionIdDict.Keys.ToList()),
                DynamicFeatureGeometryType.Polygon => new PolygonCreationMenuController(_currentEditTool, _collectionIdDict.Keys.ToList()),
                _ => throw new ArgumentOutOfRangeException()
            };

            if (_menuType == DynamicFeatureGeometryType.Polygon) //Inherit properties for the Polygon
            {
                // Only polygons take the stored height as their surface offset, with 0 when no
                // preference is set.
                _currentEditTool.CurrentFeature?.SetSurfaceOffset(UserPreferenceFloats.Instance.GetPreference(UserPreferenceFloatKey.PolygonHeight, 0));
            }
            
            _currentPopup =
                new ElementPopup(_menuVisuals, _menuController).SetPosition(PopupPosition.Default);

            // Closing the popup directly goes through the same cleanup as confirming or
            // cancelling.
            _currentPopup.ClosePopup += CloseWindow;
            _menuController.CreateFeature += OnCreateOrApplyFeature;
            _menuController.CancelFeature += CancelFeatureCreateOrUpdate;
            _menuController.GeometryUpdated += OnMenuGeometryUpdated;
            
            _currentPopup.Show();

        }

        private void OnMenuGeometryUpdated()
        {
            // Redraws the geometry when the menu changes it; does nothing once CloseWindow has
            // cleared the handler.
            _featureVisualHandler?.UpdateGeometryVisuals();
        }

        private void UpdateLocationData(NetworkLocation location)
        {
            _currentLocation = location;
        }
        
            
        private void OnCreateOrApplyFeature(LayerName layerName)
        {
            // The map click handler is removed before anything else so a click cannot reopen the
            // menu while it closes.
            ActiveMap.EventReceiver.PointerClickEvent -= LeftMouseClicked;

            // Only Preview mode creates a new feature here; in Edit mode this handler just closes
            // the window.
            if (_menuMode == MenuFunctionalityMode.Preview)
            {
                CreateFeature(layerName);
            }

            CloseWindow();
        }

        private void CancelFeatureCreateOrUpdate()
        {
            // In Edit mode cancelling rolls the feature back through the edit tool before cleanup;
            // a preview is simply dropped when the tool is disposed.
            if (_menuMode == MenuFunctionalityMode.Edit)
            {
                if (_currentEditTool is FeatureObjectEditTool editTool)
                {
                    editTool.ResetChangesToFeature();
                }
            }
            CloseWindow();
        }
        
        private void CreateFeature(LayerName layerName)
        {
            if (_menuController == null || _currentEditTool == null)
            {
                return;
            }

            // The chosen layer name must be a key in _collectionIdDict; a name that is not there
            // throws KeyNotFoundException from the indexer.
            var creationTool = new FeatureObjectCreationTool(NetworkFeatureCollectionManager.Instance.GetFeatureCollection(_collectionIdDict[layerName.layerName]));
            
            // With a preview feature present, its geometry and all five properties are copied into
            // the target collection.
            if (_currentEditTool?.CurrentFeature != null)
            {
                creationTool.StrokeProperty = _currentEditTool.StrokeProperty;
                creationTool.ColorProperty = _currentEditTool.ColorProperty;
                creationTool.NameProperty = _currentEditTool.NameProperty;
                creationTool.AssetReferenceProperty = _currentEditTool.AssetReferenceProperty;
                creationTool.DescriptionProperty = _currentEditTool.DescriptionProperty;
                
                creationTool.CreateFeatureFromGeometry(_currentEditTool.CurrentFeature.Geometry);
                }
            else
            {
                creationTool.NameProperty = _currentEditTool.NameProperty;
                creationTool.ColorProperty = _currentEditTool.ColorProperty;
                // Without a preview feature only name and colour are copied and a point is created
                // at the last known location, or at the default location when none was reported.
                creationTool.CreatePointFeature(_currentLocation ?? default);
            }
        }

        private void OpenFeatureStreamOnDataReceived(
            ValueTuple<NetworkFeatureCollection, DynamicFeature?> tuple)
        {   
            // An open menu, whether creating or editing, is cancelled first, which also resets the
            // creation flag.
            if (_menuMode != MenuFunctionalityMode.None) //Close current view and stop the creation process.
            {
                CancelFeatureCreateOrUpdate();
            }
            
            var feature = tuple.Item2;
            var owner = tuple.Item1;

            // The first position of the geometry becomes the current location, and the geometry
            // type drives the title, defaults and menu kind chosen when the menu opens.
            _currentLocation = feature.Geometry.Positions[0];
            _menuMode = MenuFunctionalityMode.Edit;
            _menuType = feature.Geometry.GeometryType;
                
            OpenPlacemarkCreationMenu(owner, feature);
        }

        private void CreateFeatureStreamOnDataReceived(DynamicFeatureGeometryType type)
        {
            // Follows the same guard as the creation buttons, so a signal arriving during a
            // creation is ignored.
            if (_isCreating)
            {
                return;
            }
            _isCreating = true;
            StartPlacemark(type);
        }

        private void RemoveVisuals()
        {
            _currentPopup?.Close();
        }


        /// <summary>
        /// Every exit path ends here; the mode goes back to None last, which lets OnLeftMouseDown
        /// or the open stream start a new menu.
        /// </summary>
        private void CloseWindow()
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);

            _isCreating = false;
            // The controller is unbound before the popup is closed and the tools are disposed.
            _menuController?.Unbind();
            _menuController = null;
            RemoveVisuals();
            _currentPopup = null;
            _menuVisuals = null;
            _currentEditTool?.Dispose();
            _currentEditTool = null;
            _featureVisualHandler?.Dispose();
            _featureVisualHandler = null;
            ActiveMap.EventReceiver.PointerClickEvent -= LeftMouseClicked;
            _menuMode = MenuFunctionalityMode.None;

        }

        private BaseFeatureObjectEditTool GetEditTool(DynamicFeatureProperties defaultProperties, NetworkFeatureCollection? owner = null, DynamicFeature? feature = null)
        {
            // Preview mode builds a fresh tool seeded with the default properties; Edit mode
            // builds a tool bound to the owning collection and ignores those defaults; any other
            // mode throws.
            BaseFeatureObjectEditTool editTool = _menuMode switch
            {
                MenuFunctionalityMode.Preview => new FeatureObjectPreviewTool()
                {
                    NameProperty = defaultProperties.NameProperty,
                    ColorProperty = defaultProperties.ColorProperty,
                    StrokeProperty = defaultProperties.StrokeProperty,
                    AssetReferenceProperty = defaultProperties.AssetProperty
                },
                MenuFunctionalityMode.Edit => new FeatureObjectEditTool(owner),
                _ => throw new ArgumentOutOfRangeException()
            };
        
            // A feature given in either mode is loaded into the tool so the menu starts from its
            // current state.
            if (feature != null)
            {
                editTool.LoadFeatureForEditing(feature);
            }

            return editTool;
        }

        #region Logger
        private static ILogger Logger => _loggerLazy.Value;
        /// <summary>
        /// Created lazily on first use; the runtime-initialize hook below replaces an already
        /// created instance when the Unity subsystems register again, so a logger from an earlier
        /// play session is not reused.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<GeojsonMenuBuilder>());
        // ReSharper disable once InconsistentNaming
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod() {if (_loggerLazy.IsValueCreated){_loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<GeojsonMenuBuilder>());}}
        #endregion
    }

}
