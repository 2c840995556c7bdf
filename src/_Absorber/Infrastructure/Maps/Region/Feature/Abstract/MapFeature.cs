/*
 * Holds one geographic feature as a ScriptableObject: its name, description, outline points,
 * GeoJSON properties and the blueprint used to show it. CalculateTileId must run first, because it
 * fills the bounding box that BuildVisuals and MoveMapToRegionTile read. BuildVisuals has the
 * locatable factory build an object at the box centre and passes this feature to every
 * MapFeatureVisualization in that object. Each visualization waits until its locatable is fully
 * built, draws itself and its label, and then keeps correcting its height in a loop until it is
 * destroyed or the active map becomes invalid.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using _Absorber.Core.Maps.Absorber;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Services.Camera;
using _Absorber.Infrastructure.Extensions.Locations;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.Marker.Abstract;
using _Absorber.Infrastructure.Managers.Network.Render;
using Cysharp.Threading.Tasks;
using Microsoft.Geospatial;
using NetTopologySuite.Features;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Region.Feature.Abstract
{
    public abstract class MapFeature : SerializedScriptableObject
    {
        #region Config

        public string featureName = "";

        public string description = "";

        public MapLocatableFactoryBlueprint featureVisualizationBlueprint;

        #endregion Config

        /// <summary>
        /// Holds the tile chosen by CalculateTileId and stays at its default value until that
        /// method runs.
        /// </summary>
        protected TileId _ownerTileId;

        /// <summary>
        /// Stays null until CalculateTileId runs; MoveMapToRegionTile checks for null, but
        /// BuildVisuals reads it directly.
        /// </summary>
        protected GeoBoundingBox _boundingBox;

        public IAttributesTable featureProperties { get; protected set; }

        public List<Location> featurePoints = new List<Location>();

        public TileId OwnerTileId => _ownerTileId;

        public Location Center { get; protected set; }

        #region Map

        [NonSerialized] protected AbsorberMap _activeMap;

        /// <summary>
        /// The setter discards any value, so the map can only be set through SetActiveMap or
        /// FindMapInScene.
        /// </summary>
        [SerializeField]
        public AbsorberMap ActiveMap
        {
            get => _activeMap;
            set { }
        }

        /// <summary>
        /// Is the feature visualization built?
        /// </summary>
        public bool IsBuilt { get; protected set; }

        /// <summary>
        /// The tile level where CalculateTileId starts its search.
        /// </summary>
        public virtual short minZoom => 10;

        #endregion Map

        #region

        public void CalculateTileId()
        {
            var builder = new GeoBoundingBoxBuilder(featurePoints.Select(x => x.LocationToGeoLatLon()));
            _boundingBox = builder.ToGeoBoundingBox();

            // Searches from minZoom down to level 6 and keeps the first tile covered at each
            // level. It stops at the first level where the box fits in one tile. For example, with
            // minZoom 10, a box spanning two tiles at levels 10 and 9 but one tile at level 8 gets
            // the level-8 tile. If no level fits, the first tile at level 6 is kept. With minZoom
            // 5 or lower the loop never runs.
            for (short i = minZoom; i > 5; i--)
            {
                var tileIds = _boundingBox.GetCoveredTileIds(new TileLevelOfDetail(i));
                _ownerTileId = tileIds.FirstOrDefault();
                if (tileIds.Count() <= 1)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Fetches the visualization from the resources and builds it
        /// around the center of the feature's bounding box
        /// </summary>
        public virtual void BuildVisuals()
        {
            // IsBuilt is set before the factory runs, so it stays true even if building throws.
            IsBuilt = true;
            Center = new Location()
            {
                Longitude = _boundingBox.Center.LongitudeInDegrees,
                Latitude = _boundingBox.Center.LatitudeInDegrees
            };
            var factory = MapLocatableFactory.Instance;
            var locatable = factory.BuildLocatable(featureVisualizationBlueprint, Center, featureName, 0L);
            // Each visualization in the built hierarchy is handed this feature and reads its name,
            // description and properties from it.
            foreach (var viz in locatable.GetComponentsInChildren<MapFeatureVisualization>())
            {
                viz.Init(this, locatable);
            }
        }

        /// <summary>
        /// Sets the map to use for positioning
        /// </summary>
        /// <param name="activeMap"></param>
        public void SetActiveMap(AbsorberMap activeMap)
        {
            _activeMap = activeMap;
        }

        /// <summary>
        /// Attempts to find the map in the scene
        /// </summary>
        public void FindMapInScene()
        {
            var foundMap = UnityEngine.Object.FindFirstObjectByType<AbsorberMap>();
            _activeMap = foundMap;
        }

        /// <summary>
        /// puts the attached map into the position of the map feature's tile id
        /// </summary>
        public void MoveMapToRegionTile()
        {
            // Looks up the map lazily. It returns quietly when no map exists or CalculateTileId
            // has not run.
            if (_activeMap == null) FindMapInScene();
            if (_activeMap == null || _boundingBox == null) return;
            var pos = _boundingBox.Center;
            // CenterMap takes latitude first, which is the reverse of the longitude-first order
            // used in the WMS box.
            _activeMap.CenterMap(pos.LatitudeInDegrees, pos.LongitudeInDegrees);
        }

        /// <summary>
        /// Loads the properties attached to the geoJson file
        /// </summary>
        /// <param name="data"></param>
        public void LoadPropertyData(IAttributesTable data)
        {
            featureProperties = data;
        }

    #endregion
    }

    public abstract class MapFeatureVisualization : SerializedMonoBehaviour
    {
        [SerializeField] public GameObject labelPrefab = default;
        [SerializeField] public GameObject descPrefab = default;
        public float labelUpOffset = 0.05f;
        public float labelSize = 10f;
        public float descMult = 0.65f;

        /// <summary>
        /// Must be a component type derived from ModelScaleToZoomBase, because AddScaler calls
        /// SetData on the cast result.
        /// </summary>
        public Type modelScaleToZoomType;

        /// <summary>
        /// Added as a component to the label container by AddHider.
        /// </summary>
        public Type hideWhenOutOfBoundsType;

        /// <summary>
        /// Geometry like country borders are attached to the ground
        /// on by default
        /// </summary>
        public bool forceMidHeight = false;

        protected GameObject labelContainer;
        protected GameObject label;
        protected GameObject description;
        protected UniversalMapLocatable owner;
        public MapFeature feature { get; protected set; }

        public abstract void BuildVisualization();

        /// <summary>
        /// Initializes the visuals with the map feature they represent
        /// </summary>
        /// <param name="ownerFeature"></param>
        /// <param name="ownerLocatable"></param>
        public virtual void Init(MapFeature ownerFeature, UniversalMapLocatable ownerLocatable)
        {
            feature = ownerFeature;
            owner = ownerLocatable;
            // The token is tied to this component's lifetime, so the waiting and the height loop
            // stop when it is destroyed.
            AwaitMapLoading(this.GetCancellationTokenOnDestroy()).Forget();
        }

        /// <summary>
        /// Ensures that the map has completed loading everything
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private async UniTaskVoid AwaitMapLoading(CancellationToken token)
        {
            // Polled once per Update until the owner locatable reports that it is fully built.
            await UniTask.WaitUntil(
                () => owner.IsFullyBuilt,
                PlayerLoopTiming.Update,
                token);
                
            // Waits five more frames before drawing. A label is built only when labelPrefab is
            // set, and always after BuildVisualization.
            await UniTask.DelayFrame(5,PlayerLoopTiming.Update,token);
            if (token.IsCancellationRequested) return;
            BuildVisualization();
            if (labelPrefab != null)
            {
                BuildLabel();
            }
            SyncToMidPoint(token).Forget();
        }

        public async UniTaskVoid SyncToMidPoint(CancellationToken token)
        {
            // Runs until the component is destroyed or the active map is invalid.
            while (!token.IsCancellationRequested &&
                   !ActiveMap.ActiveMap.IsInvalid)
            {
                // Resetting to the parent's position first makes every pass convert from the same
                // base, so earlier height offsets do not add up.
                transform.localPosition = Vector3.zero;
                var newPosition = transform.position;
                newPosition = CamHeightData.Instance.WorldPosToAltPos(newPosition);
                transform.position = newPosition;
                // Random.Range with int bounds excludes the maximum, so each wait lasts 100 to 549
                // ms and differs per instance and per pass.
                var delay = 50 + UnityEngine.Random.Range(50,500);
                await UniTask.SwitchToThreadPool();
                await UniTask.Delay(delay,false,
                    PlayerLoopTiming.Update, token);
                // Returns to the main thread before the next pass touches the transform.
                await UniTask.SwitchToMainThread(token);
            }
        }

        /// <summary>
        /// Builds nothing when featureName is empty. Otherwise it builds a container under the
        /// owner's UI container and gives it the owner's render layer, a position follower, a hider
        /// and a scaler. The label and an optional description go inside that container.
        /// </summary>
        public virtual void BuildLabel()
        {
            if (string.IsNullOrEmpty(feature.featureName))
            {
                return;
            }
            labelContainer = new GameObject("LabelContainer");
            labelContainer.transform.SetParent(owner.UIContainer.transform, false);
            //setup model handler
            AddHider(hideWhenOutOfBoundsType);
            var container = labelContainer.AddComponent<RenderLayerElement>();
            var labelRenderer = owner.RenderContainer.GetComponent<RenderLayerElement>();
            // The label takes its render layer and parent from the owner's render container, so it
            // draws on the same layer as the model.
            container.ChangeLayer(labelRenderer.RenderLayerName);
            container.SetElementParent(labelRenderer);
            container.AutoPopulateChildRenderers();

            var locationMatch = labelContainer.AddComponent<MatchPosition>();
            locationMatch.MatchType = MatchLogic.TransformToTarget;
            // Follows the owner's chaser target, offset upward by labelUpOffset (0.05 units by
            // default).
            locationMatch.SetTarget(owner.ChaserTarget.transform, Vector3.up * labelUpOffset);
            AddScaler(modelScaleToZoomType);
            label = UnityEngine.Object.Instantiate(labelPrefab, labelContainer.transform,false);
            label.transform.localScale = Vector3.one * labelSize;
            var text = label.GetComponentInChildren<TextMeshPro>();
            if (text)
            {
                text.text = feature.featureName;
            }

            if (string.IsNullOrEmpty(feature.description))
            {
                return;
            }

            var descHolder = new GameObject("DescriptionContainer");
            descHolder.transform.SetParent(this.label.transform, false);
            // descMult scales the description against the label, so the defaults of 10 and 0.65
            // give an overall scale of 6.5. The description is placed 2 local units below the
            // label.
            descHolder.transform.localScale = Vector3.one * descMult;
            descHolder.transform.localPosition += Vector3.down * 2;
            // The description is built only when both the description text and descPrefab are set.
            if (descPrefab)
            {
                description = UnityEngine.Object.Instantiate(descPrefab, descHolder.transform,false);
                text = description.GetComponentInChildren<TextMeshPro>();
                if (text)
                {
                    text.text = feature.description;
                }
            }
        }

        void AddScaler(Type modelScaleToZoomType)
        {
            var baseType = (labelContainer.AddComponent(modelScaleToZoomType) as ModelScaleToZoomBase);
            baseType!.SetData(0.001f, 0.005f, 0,labelContainer.transform);
        }

        /// <summary>
        /// Called with hideWhenOutOfBoundsType, despite the parameter's name.
        /// </summary>
        void AddHider(Type modelScaleToZoomType)
        {
            labelContainer.AddComponent(modelScaleToZoomType);
        }


        /// <summary>
        /// subdivides a line to have more points for shine/highlight effects
        /// or just some reason to have more points.
        /// </summary>
        /// <param name="points">list of points to subdivide</param>
        /// <param name="loop">does the line return to itself?</param>
        /// <returns></returns>
        protected static Vector3[] SubdividePoints(Vector3[] points, bool loop = true)
        {
            // With loop true, points A,B,C become A,AB,B,BC,C,CA, which includes the midpoint that
            // closes the shape. With loop false, newLength is 2 and the array A,AB,B,BC has its
            // last slot replaced by C, giving A,AB,B,C. With loop false, an empty array gives a
            // negative length and throws.
            var newLength = points.Length;
            if (!loop) newLength--;
            var newArr = new Vector3[newLength * 2];
            for (var i = 0; i < newLength; i++)
            {
                newArr[i * 2] = points[i];
                var nextPos = points[(i + 1) % points.Length];
                var middle = (points[i] + nextPos) / 2;
                newArr[i * 2 + 1] = middle;
            }

            if (!loop) {
                newArr[newArr.Length - 1] = points[newLength];
            }

            return newArr;
        }

    #region **Extensions

        /// <summary>
        /// gets the color of the geo, uses the color in the properties if
        /// one is listed. whole colors key and part of the opacity key
        /// </summary>
        /// <param name="colorKey">color key in properties</param>
        /// <param name="opacityKey">opacity key in properties</param>
        /// <param name="defaultOpacity"></param>
        /// <returns></returns>
        protected Color GetColorFromProperties(string colorKey, string opacityKey, float defaultOpacity = 0.5f)
        {
            // Transparent black is the "no colour" marker. A missing key, a colour that cannot be
            // parsed, or a parsed colour of exactly (0,0,0,0) all fall through to the picker.
            Color col = new Color(0, 0, 0, 0);
            // When the colour parses but the opacity key is missing, the parsed alpha is kept.
            // "#000000" gives opaque black, but adding opacity "0" turns it into the marker and a
            // picker colour is used instead.
            if (feature.featureProperties.TryGetValue(colorKey, out string rCol) &&
                ColorUtility.TryParseHtmlString(rCol, out col) &&
                feature.featureProperties.TryGetValue(opacityKey, out string strOpacity))
            {
                // Opacity is only read when a valid color is present. It is read with the invariant
                // culture, and text that can't be read leaves the color's own alpha.
                if (float.TryParse(strOpacity, NumberStyles.Float, CultureInfo.InvariantCulture, out var opacity))
                {
                    col.a = opacity;
                }
            }

            if (col == new Color(0, 0, 0, 0))
            {
                // Each colour from the picker gets defaultOpacity, which is 0.5 unless the caller
                // passes another value.
                col = ColorPicker.GetColor();
                col.a = defaultOpacity;
            }
            return col;
        }

        public static class ColorPicker
        {
            private static readonly Color[] colorList = { Color.yellow, Color.blue, Color.green, Color.red, Color.cyan, Color.magenta, Color.gray };

            /// <summary>
            /// This index is static, so every visualization shares one rotation.
            /// </summary>
            private static int colorIndex = 0;

            public static Color GetColor()
            {
                // The index moves forward before it is read, so the first call returns blue. Later
                // calls give green, red, cyan, magenta, gray, yellow, and then blue again.
                colorIndex = ((colorIndex + 1) % colorList.Length);
                return colorList[colorIndex];
            }
        }

        #endregion

    }
}

namespace _Absorber.Infrastructure.Maps.Region.Component
{
    #region Components

    public abstract class HideWhenOutOfSceneBase : SerializedMonoBehaviour
    {
    }

    public abstract class LinePulseBase : SerializedMonoBehaviour
    {
        /// <summary>
        /// This flag is only declared here and is never set in this class.
        /// </summary>
        public bool isRunning = false;

        public abstract void Init();
    }

    #endregion
}
