namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    /// <summary>
    /// A collection of constant values that are used for configuring the HandCapture-Tool
    /// </summary>
    public static class HandCaptureConstants
    {
        /// <summary>
        /// These are lookup keys, so changing the text breaks every place that relies on the
        /// literal string.
        /// </summary>
        public const string HAND_SNAPSHOT = "HandSnapshot";
        public const string HAND_RECORDING = "HandRecording";
        public const string HAND_SNAPSHOT_PARENT_OBJ = "HandSnapshotParentObject";
        
        /// <summary>
        /// The button width, height is calculated based on this value.
        /// </summary>
        public const float CLOSE_BUTTON_HEIGHT = 0.12f;
        /// <summary>
        /// These hold key strings, not colors; the color values are stored wherever these keys are
        /// resolved.
        /// </summary>
        public const string HANDCAPTURE_UI_SELECTED_COLOR = "HandCaptureUiSelectedColor";
        public const string HAND_ANIMATION_UI_SELECTED_COLOR = "HandAnimationUiSelectedColor";
        public const string HAND_ANIMATION_COLORS = "HandAnimationColors";
    }
}
