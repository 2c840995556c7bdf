// Own code: the stream ids that Doozy's stream database generates for this project (one enum per
// stream category, one member per stream name), written from the streams the project sends and
// listens to. The database itself is not in the repository.
namespace Doozy.Runtime.Signals
{
    /// <summary>
    /// Nested enums group the ids by category. Each member's value comes from its position,
    /// starting at 0, so inserting or reordering members changes the values of all members after
    /// it.
    /// </summary>
    public static class StreamId
    {
        /// <summary>
        /// Example: AddedCamera is 0 and RemovedCamera is 3.
        /// </summary>
        public enum Cesium
        {
            AddedCamera,
            CesiumCameraEndTick,
            CesiumCameraStartTick,
            RemovedCamera
        }

        /// <summary>
        /// Members follow ordinal, case-sensitive order, where upper-case letters sort before
        /// lower-case ones, so CAMERA_RESET comes before ClearMapSelection. A name added in that
        /// order shifts the values of every name after it.
        /// </summary>
        public enum CommandStream
        {
            AvatarToggle,
            CAMERA_RESET,
            COMMANDPALETTE,
            ClearMapSelection,
            CloseKeyboard,
            FadeScreen,
            FollowCamera,
            FollowCameraChanged,
            Keyboard,
            OpenSaveMenu,
            RESET_HEADING,
            RecordingCameraRequest,
            Screenshot,
            StartClientPipeRecording,
            StopClientPipeRecording,
            VirtualInputField
        }

        /// <summary>
        /// CAMERA_POSITION and CameraPosition are separate members with the values 1 and 2; they
        /// are not aliases.
        /// </summary>
        public enum DataStream
        {
            ATTRIBUTION,
            CAMERA_POSITION,
            CameraPosition,
            CloseContextMenu,
            DynamicLayer_OpenFeature,
            GameUIToggleDeviceControlPanel,
            MapZoom,
            MuteMicrophone,
            ORTHO_MODE,
            OnAdjustTileset,
            OpenFavoritesEditor,
            POPUP_SHOWING,
            PointerPosition,
            PointerToggle,
            SHOW_POINTER,
            TilesetMenu,
            UIClientCursorPoint,
            UnmuteMicrophone
        }

        public enum MapLocatables
        {
            CloseVideoPlayerSignalSignal,
            MapLocatableVideoCanvas,
            PlayStream,
            SelectMapLocatableProjection,
            SignalResetFloorCamera,
            SignalSetFloorCamera,
            StopStream,
            StreamPlayState,
            TogglePlayVideoStreamSignal,
            ToggleStreamToSignalR,
            ToggleUIVideo,
            VideoData
        }

        /// <summary>
        /// Open and Close stand first, outside the order the other members follow, so Open is 0 and
        /// Close is 1.
        /// </summary>
        public enum Popup
        {
            Open,
            Close,
            CloseAll,
            CreateAsset,
            CreateGeojson,
            EditAsset,
            EditMapSettings,
            MapLocatableEditor,
            MapLocatableMenu,
            MapLocatableSelectPopup,
            MapSettingsMenu
        }

        /// <summary>
        /// Single member with the value 0.
        /// </summary>
        public enum User
        {
            SPECTATOR_STATE
        }
    }
}
