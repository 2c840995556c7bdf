using System.Linq;

namespace _Absorber.Core.Config
{
    public static class AbsConstants
    {
        public const string NetworkMapperName = "NetworkBlueprintMapperFull";
        public const string DroneMapperName = "DeviceSensorIdPrefabData";
        public const string RegionMapperName = "MapRegionMapper";

        /// <summary>
        /// Shared path values
        /// </summary>
        public const string BaseMapFolder = "BaseMap";
        public const string ElevationTileFolder = "ElevationTiles";
        public const string TextureTileFolder = "TextureTiles";
        public const string RegionFolder = "CustomLayers";

        public const string FavoritePlacesFolder = "FavoritePlaces";

        /// <summary>
        /// The map name is hard-coded on the server for now
        /// </summary>
        public const string MapName = "OnlineAbsorberMap";

        /// <summary>
        /// This tag identifies unique objects added to the map
        /// </summary>
        public const string FeatureUUIDTagName = "id";

        /// <summary>
        /// Commandline tag used when default fonts are needed
        /// </summary>
        public const string FeatureTagName = "AbsTag";

        /// <summary>
        /// These are the known layer names, with the lowercase deliberate as
        /// that's how the server sees them
        /// </summary>
        public const string MapillaryLayerName = "mapillary";
        public const string LabelLayerName = "point";
        public const string AssetsLayerName = "maplocatable";
        public const string CameraLayerName = "camera";

        public const string FavoritePinLayerName = "favorites";

        public const string TilesetPinLayerName = "tilesets";

        public const string DefaultRenderLayerName = "Default";

        public const string AssetPreviewRenderLayerName = "AssetPreview";

        public const string CameraTag = "camera";

        public const string ToolboxTag = "toolbox";

        public const string DrawingTag = "drawing";

        public const string GroupTag = "grouping";

        /// <summary>
        /// These strings identify various blueprint names. Those found in the
        /// BlueprintAuthoring folder will be tagged as either a blueprint or a
        /// simpleblueprint, those in BlueprintAuthoring->Resources will be plain blueprint
        /// </summary>
        public const string MockModelName = "Prefabs/MockAbsorberModel";
        public const string HeadlessModelName = "HeadlessAbsorberModel";
        public const string ModelSkeleton = "AbsorberModelSkeleton";
        public const string MockHomePinName = "MockHomePin";
        public const string MarkerSkeletonName = "Prefabs/MarkerSkeleton";
        public const string BoundingBoxComponentName = "BoundingBoxComponent";

        public const string PaintingObjectName = "PaintedObject";

        /// <summary>
        /// This name must exactly match the location marker prefab in the client resources folder
        /// The object server will use this to build a pin that will be shown to the other clients
        /// as representative of anothe user's held position
        /// </summary>
        public const string LocationMarkerBlueprintName = "LocationMarker";

        public const string TooltipDetailName = "TooltipDetailLookUp";

        public const string AudioSourcePrefabName = "Prefabs/AudioSource";

        public const string ManipStartName = "MRTK_Move_Start_Trimmed";

        public const string ManipEndName = "Grab_Release";

        public const string DepthColorConvertMatName = "DepthToColorPassthrough";

        public const string DepthColorRenderTexName = "DepthToColorConvert";

        public const string KeyboardPrefabsName = "Prefabs/Keyboards/";

        // For now, always handle it on the client.
        public const bool ServerTraversal = false;

        /// <summary>
        /// The constant value emitted from the sub register process. A partner process (in this case
        /// a simulation) has controller that can read this constant, then map the
        /// </summary>
        public const int NetworkChannelSubRegisterHash = 274593030;

        public const int NetworkFeatureCollectionMessageHash = 1822206639;

        /// <summary>
        /// Pairs with a network channel sub register value, gets added to later
        /// </summary>
        public const int NetworkChannelMessageHash = 567246443;

        /// <summary>
        /// GeoServer feature value, not currently used, but can be set to clamp 
        /// </summary>
        public const string GeoServerZOrderKey = "z_order";

        /// <summary>
        /// GeoServer styling property stuff
        /// </summary>
        public const string NamePropertyKey = "name";
        public const string NameEnPropertyKey = "name_en";
        public const string FillPropertyKey = "fill";
        public const string FillOpacityPropertyKey = "fill-opacity";
        public const string StrokePropertyKey = "stroke";
        public const string StrokeOpacityPropertyKey = "stroke-opacity";
        public const string StrokeWidthPropertyKey = "stroke-width";
        public const string SidcPropertyKey = "sidc";
        public const string AltitudeAglPropertyKey = "altitude_agl";

        /// <summary>
        /// What distance (in m) should a jump-in-place move players, since this provides
        /// more obvious feedback about navigating spaces
        /// </summary>
        public const float FeaturePointOffset = 1.0f;

        /// <summary>
        /// Known localization keys for display in the GUI
        /// </summary>
        public const string PrimaryLocalizationKey = "name";
        public const string BatteryLocalizationKey = "battery";
    }
}
