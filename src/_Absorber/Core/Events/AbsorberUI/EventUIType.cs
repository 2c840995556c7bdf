/*
 * Gives every UI event kind an explicit uint number, grouped into blocks of hundreds by area.
 * Because every number is written out, adding or reordering members never shifts existing values,
 * which matters because the type is serializable and a stored value maps back by its number. Any
 * new member needs a number that no other member uses, placed in the block for its area.
 */
namespace _Absorber.Core.Events.AbsorberUI
{
    [System.Serializable]
    public enum EventUIType : uint
    {
        /// <summary>
        /// Zero, so a default or unset event field reads as Invalid rather than as a real event.
        /// </summary>
        Invalid = 0,

        /// <summary>
        /// General app actions, numbered from 1: network save, dialogs, cameras, menus, restart,
        /// snapshots, names, room and layers.
        /// </summary>
        SaveNetwork = 1,
        DialogToggle = 2,
        ZedCameraToggle = 3,
        ResetMagCall = 4,
        OpenSettingsMenu = 5,
        RestartApp = 6,
        XRReset = 7,
        SaveFPVSettings = 8,
        OpenNavigationMenu = 9,
        AlignementVisualStates = 10,
        ConnectCall = 11,
        HostCall = 12,
        OpenKeyboard = 13,
        CloseKeyboard = 14,
        OrthoCamToggle = 15,
        TakeSnapShot = 16,
        ToggleSpout = 17,
        RenderLayerMenu = 18,
        SaveMenu = 19,
        SnapShotCamera = 20,
        ChangeName = 21,
        RoomUpdated = 22,
        ReloadLayers = 23,

        /// <summary>
        /// Map view toggles, size reset and spatial anchor alignment, in the 100 block.
        /// </summary>
        MapFollowToggle = 100,
        MapEditToggle = 101,
        MapContourToggle = 102,
        WeatherToggle = 103,
        ResetMapSize = 104,
        AlignSpatialAnchor = 105,
        RoadsToggle = 106,
        LabelsToggle = 107,

        /// <summary>
        /// Simulation playback, time, weather, state and object spawn, move and despawn, in the 200
        /// block.
        /// </summary>
        PlaySimulation = 200,
        PauseSimulation = 201,
        StopSimulation = 202,
        RestartSimulation = 203,
        SetSimulationTime = 204,
        SetSimulationWeather = 205,
        UpdateSimulationState = 206,
        OpenSimulationMenu = 208,
        SpawnObjectSimulation = 209,
        DespawnObjectSimulation = 210,
        MoveObjectSimulation = 211,
        ReceiveSimulationState = 212,
        NightTimeToggle = 213,

        /// <summary>
        /// Profiler, hand, spatial mesh and solver display toggles, plus QR alignment, in the 300
        /// block.
        /// </summary>
        ProfilerToggle = 300,
        HandMeshToggle = 301,
        HandRayToggle = 302,
        SpatialMeshToggle = 303,
        SolversToggle = 304,
        HandJointToggle = 305,
        QRAlignment = 306,

        /// <summary>
        /// First-person view plus the compass, toolbox, drawing, anchor, alignment, mute and
        /// tileset tools, in the 400 block.
        /// </summary>
        ExitFPV = 400,
        CompassToggle = 401,
        ToolBoxToggle = 402,
        EnterFPV = 403,
        DrawingMenuToggle = 404,
        ChangeDrawingColor = 405,
        ChangeDrawingPointSize = 406,
        EraserToggle = 407,
        PaintToggle = 408,
        CreatingAnchorStart = 409,
        CreatingAnchorFinish = 410,
        ManualAlignmentToggle = 411,
        MuteToggle = 412,
        TilesetVisibleToggle = 413,
        TilesetLoadingToggle = 414,

        /// <summary>
        /// Map layer and eye-gaze toggles, numbered from 502.
        /// </summary>
        InfrastructureToggle = 502,
        SymbolicLayerToggle = 503,
        SatelliteLayerToggle = 504,
        DigitalTwinToggle = 505,
        EyeGazeToggle = 506,

        /// <summary>
        /// Menu registration, confirmation menus and popup requests, in the 600 block; each open or
        /// request event sits next to its close event.
        /// </summary>
        MenuRegister = 600,
        MenuDeregister = 601,
        CreateConfirmationMenu = 602,
        DeleteConfirmationMenu = 603,
        ConfirmationMenuClosed = 604,
        RequestPopup = 605,
        PopupClosed = 606,
        RequestClosePopup = 607,
        PriorityPopupOpened = 608,
        PriorityPopupClosed = 609,
        
        /// <summary>
        /// Name and colour changes for a locatable object.
        /// </summary>
        RenameLocatable = 700,
        RecolorLocatable = 701,
        
        /// <summary>
        /// Client mode changes and updates to the client's mouse location and ortho state.
        /// </summary>
        ClientModeChanged = 800,
        UIClientMouseLocationUpdated = 801,
        UIClientOrthoStateUpdated = 802,
        
        /// <summary>
        /// Lobby and learn calls, in the 1000 block.
        /// </summary>
        LobbyCall = 1000,
        LearnCall = 1001,

        /// <summary>
        /// Events added by the app's parts, from 1100.
        /// </summary>
        ACTIVATE_RECOLOR_MENU = 1100,
        /// <summary>
        /// Names in this block run in ordinal alphabetical order with consecutive numbers. Each
        /// number is explicit, so a new member takes an unused number (1137 is next) wherever it
        /// sits in the list.
        /// </summary>
        AllModulesDeactivated = 1101,
        BundleLocatableForSnap = 1102,
        CHANGE_CAMERA_VIEW = 1103,
        CHANGE_COLOR = 1104,
        CONNECTED_TO_HOST = 1105,
        CommsFailureHudText = 1106,
        Edit_MenuToggle = 1107,
        Edit_Start_Set_Target = 1108,
        MicrophoneEnable = 1109,
        ModelTilesetLoading = 1110,
        NetworkSimulationState = 1111,
        OnChangeUserNameRequest = 1112,
        PlayerNameChange = 1113,
        PopupClose = 1114,
        PreviewColorUpdated = 1115,
        PreviewSizeUpdated = 1116,
        PreviewToggleOff = 1117,
        PreviewToggleOn = 1118,
        PriorityMenuRegisterEvent = 1119,
        PriorityMenuUnregisterEvent = 1120,
        QRCodeTrackingUpdate = 1121,
        RenameMenu = 1122,
        ScenarioSimulateState = 1123,
        ShutdownCCRCamera = 1124,
        ShutdownNavigationClient = 1125,
        ShutdownOverSight = 1126,
        SimulationMessageDisplayEvent = 1127,
        SimulationTimeChange = 1128,
        SimulationToggled = 1129,
        TagFPSStatusChanged = 1130,
        TimeInput = 1131,
        ToggleTetheredMap = 1132,
        UI_OnMenuClosed = 1133,
        UserEnteredOrLeftAlignmentSpace = 1134,
        Username = 1135,
        WeatherUpdated = 1136,
    }
}
