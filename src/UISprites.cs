/*
 * Holds fixed class-name strings, each wrapped in its own static StyleEntry and sorted into holder
 * classes whose names start with Sprite_ or Style_. No method runs here: each holder's field
 * initializers run in declaration order, no later than the first read of one of that holder's
 * fields, and holders share no state. Field names follow their strings. Hyphen-separated words are
 * joined in PascalCase, and underscores, double ones included, are kept, so
 * "actions_context-adjust" becomes Actions_contextAdjust. One string can appear in several
 * holders, and because StyleEntry is a record those separate objects still compare equal.
 */
using UnityEngine;
using UnityEngine.UIElements;

/// <summary>
/// Reading either of these two fields first runs the initializers for both, because a class's
/// static field initializers all run together in declaration order.
/// </summary>
public class Sprite_Actions
{
    /// <summary>
    /// The object initializer writes Class into a temporary instance and only then stores it in the
    /// field, so a reader of ActionsSettings never sees an entry whose Class is still null.
    /// </summary>
    public static StyleEntry ActionsSettings = new StyleEntry()
    {
        Class = "actions-settings",
    };

    public static StyleEntry ActionsClose = new StyleEntry()
    {
        Class = "actions-close",
    };
}

/// <summary>
/// Each of the ten strings begins with actions_context-. The underscore in that prefix survives
/// into every field name, and the word after the hyphen is capitalized, so
/// "actions_context-ungroup" becomes Actions_contextUngroup.
/// </summary>
public class Sprite_Actions_Context
{
    public static StyleEntry Actions_contextAdjust = new StyleEntry()
    {
        Class = "actions_context-adjust",
    };

    public static StyleEntry Actions_contextCopy = new StyleEntry()
    {
        Class = "actions_context-copy",
    };

    public static StyleEntry Actions_contextDelete = new StyleEntry()
    {
        Class = "actions_context-delete",
    };

    public static StyleEntry Actions_contextEdit = new StyleEntry()
    {
        Class = "actions_context-edit",
    };

    public static StyleEntry Actions_contextFavorite = new StyleEntry()
    {
        Class = "actions_context-favorite",
    };

    public static StyleEntry Actions_contextGroup = new StyleEntry()
    {
        Class = "actions_context-group",
    };

    public static StyleEntry Actions_contextImport = new StyleEntry()
    {
        Class = "actions_context-import",
    };

    public static StyleEntry Actions_contextPaste = new StyleEntry()
    {
        Class = "actions_context-paste",
    };

    public static StyleEntry Actions_contextSettings = new StyleEntry()
    {
        Class = "actions_context-settings",
    };

    public static StyleEntry Actions_contextUngroup = new StyleEntry()
    {
        Class = "actions_context-ungroup",
    };
}

/// <summary>
/// A string with several hyphenated words capitalizes each one. For example,
/// "assets-security-camera" has two hyphens, which give three words, and these join as
/// AssetsSecurityCamera.
/// </summary>
public class Sprite_Assets
{
    public static StyleEntry AssetsImage = new StyleEntry()
    {
        Class = "assets-image",
    };

    public static StyleEntry AssetsLocation = new StyleEntry()
    {
        Class = "assets-location",
    };

    public static StyleEntry AssetsPin = new StyleEntry()
    {
        Class = "assets-pin",
    };

    public static StyleEntry AssetsSecurityCamera = new StyleEntry()
    {
        Class = "assets-security-camera",
    };

    public static StyleEntry AssetsAsset = new StyleEntry()
    {
        Class = "assets-asset",
    };
}

/// <summary>
/// The holder name Sprite_Buttons_Arrows matches the string prefix buttons_arrows-. The underscore
/// between the two segments stays in each field name, for example Buttons_arrowsRotateLeft.
/// </summary>
public class Sprite_Buttons_Arrows
{
    public static StyleEntry Buttons_arrowsMoveLeft = new StyleEntry()
    {
        Class = "buttons_arrows-move-left",
    };

    public static StyleEntry Buttons_arrowsMoveRight = new StyleEntry()
    {
        Class = "buttons_arrows-move-right",
    };

    public static StyleEntry Buttons_arrowsRotateLeft = new StyleEntry()
    {
        Class = "buttons_arrows-rotate-left",
    };

    public static StyleEntry Buttons_arrowsRotateRight = new StyleEntry()
    {
        Class = "buttons_arrows-rotate-right",
    };
}

/// <summary>
/// The two strings differ only in their last word. Because equality is by value, an entry obtained
/// elsewhere with the string "buttons_checkbox-checked" tests equal to Buttons_checkboxChecked with
/// ==, even though it is a different object.
/// </summary>
public class Sprite_Buttons_Checkbox
{
    public static StyleEntry Buttons_checkboxUnchecked = new StyleEntry()
    {
        Class = "buttons_checkbox-unchecked",
    };

    public static StyleEntry Buttons_checkboxChecked = new StyleEntry()
    {
        Class = "buttons_checkbox-checked",
    };
}

public class Sprite_Buttons_Circles
{
    public static StyleEntry Buttons_circlesAdd = new StyleEntry()
    {
        Class = "buttons_circles-add",
    };

    public static StyleEntry Buttons_circlesInfo = new StyleEntry()
    {
        Class = "buttons_circles-info",
    };

    public static StyleEntry Buttons_circlesNavigate = new StyleEntry()
    {
        Class = "buttons_circles-navigate",
    };
}

/// <summary>
/// A string suffix becomes the end of the field name in the same way as any other word. For
/// example, "buttons_dropdown-closed-rtl" becomes Buttons_dropdownClosedRtl, separate from and
/// unequal to Buttons_dropdownClosed.
/// </summary>
public class Sprite_Buttons_Dropdown
{
    public static StyleEntry Buttons_dropdownClosed = new StyleEntry()
    {
        Class = "buttons_dropdown-closed",
    };

    public static StyleEntry Buttons_dropdownOpen = new StyleEntry()
    {
        Class = "buttons_dropdown-open",
    };

    public static StyleEntry Buttons_dropdownInputLeft = new StyleEntry()
    {
        Class = "buttons_dropdown-input-left",
    };

    public static StyleEntry Buttons_dropdownInputRight = new StyleEntry()
    {
        Class = "buttons_dropdown-input-right",
    };

    public static StyleEntry Buttons_dropdownClosedRtl = new StyleEntry()
    {
        Class = "buttons_dropdown-closed-rtl",
    };
}

/// <summary>
/// These five strings share the capture- prefix. Multi-word suffixes such as "screenshots-gallery"
/// become CaptureScreenshotsGallery.
/// </summary>
public class Sprite_Capture
{
    public static StyleEntry CaptureScreenshot = new StyleEntry()
    {
        Class = "capture-screenshot",
    };

    public static StyleEntry CaptureVideo = new StyleEntry()
    {
        Class = "capture-video",
    };

    public static StyleEntry CaptureScreenshotsGallery = new StyleEntry()
    {
        Class = "capture-screenshots-gallery",
    };

    public static StyleEntry CaptureVideosGallery = new StyleEntry()
    {
        Class = "capture-videos-gallery",
    };

    public static StyleEntry CaptureVideoRecord = new StyleEntry()
    {
        Class = "capture-video-record",
    };
}

/// <summary>
/// These two strings differ only in the word before -track, and their field names differ in the
/// same place.
/// </summary>
public class Sprite_Components_Slider
{
    public static StyleEntry Components_sliderHueTrack = new StyleEntry()
    {
        Class = "components_slider-hue-track",
    };

    public static StyleEntry Components_sliderOpacityTrack = new StyleEntry()
    {
        Class = "components_slider-opacity-track",
    };
}

/// <summary>
/// All six strings share the feedback- prefix. FeedbackOffline and FeedbackOnline are different
/// strings, so they never compare equal.
/// </summary>
public class Sprite_Feedback
{
    public static StyleEntry FeedbackError = new StyleEntry()
    {
        Class = "feedback-error",
    };

    public static StyleEntry FeedbackHelp = new StyleEntry()
    {
        Class = "feedback-help",
    };

    public static StyleEntry FeedbackInfo = new StyleEntry()
    {
        Class = "feedback-info",
    };

    public static StyleEntry FeedbackOffline = new StyleEntry()
    {
        Class = "feedback-offline",
    };

    public static StyleEntry FeedbackOnline = new StyleEntry()
    {
        Class = "feedback-online",
    };

    public static StyleEntry FeedbackWarning = new StyleEntry()
    {
        Class = "feedback-warning",
    };
}

public class Sprite_Folders
{
    public static StyleEntry FoldersAdd = new StyleEntry()
    {
        Class = "folders-add",
    };

    public static StyleEntry FoldersFolder = new StyleEntry()
    {
        Class = "folders-folder",
    };

    public static StyleEntry FoldersMove = new StyleEntry()
    {
        Class = "folders-move",
    };

    public static StyleEntry FoldersUpload = new StyleEntry()
    {
        Class = "folders-upload",
    };
}

/// <summary>
/// Field names come from the strings and not from the holder, so the holder is spelled
/// Sprite_GeoJSON while its fields read GeojsonPoint, GeojsonLine and GeojsonPolygon, matching
/// "geojson-point" and the others.
/// </summary>
public class Sprite_GeoJSON
{
    public static StyleEntry GeojsonPoint = new StyleEntry()
    {
        Class = "geojson-point",
    };

    public static StyleEntry GeojsonLine = new StyleEntry()
    {
        Class = "geojson-line",
    };

    public static StyleEntry GeojsonPolygon = new StyleEntry()
    {
        Class = "geojson-polygon",
    };
}

public class Sprite_Logos
{
    public static StyleEntry LogosGoogle = new StyleEntry()
    {
        Class = "logos-google",
    };

    public static StyleEntry LogosMapbox = new StyleEntry()
    {
        Class = "logos-mapbox",
    };

    public static StyleEntry LogosOversight = new StyleEntry()
    {
        Class = "logos-oversight",
    };
}

/// <summary>
/// This holder has fifteen entries. Three-word suffixes are capitalized word by word, as in
/// "map_actions-line-of-sight", which becomes Map_actionsLineOfSight.
/// </summary>
public class Sprite_Map_Actions
{
    public static StyleEntry Map_actionsCompass = new StyleEntry()
    {
        Class = "map_actions-compass",
    };

    public static StyleEntry Map_actionsFlood = new StyleEntry()
    {
        Class = "map_actions-flood",
    };

    public static StyleEntry Map_actionsFollow = new StyleEntry()
    {
        Class = "map_actions-follow",
    };

    public static StyleEntry Map_actionsLineOfSight = new StyleEntry()
    {
        Class = "map_actions-line-of-sight",
    };

    public static StyleEntry Map_actionsMeasure = new StyleEntry()
    {
        Class = "map_actions-measure",
    };

    public static StyleEntry Map_actionsPaint = new StyleEntry()
    {
        Class = "map_actions-paint",
    };

    public static StyleEntry Map_actionsProject = new StyleEntry()
    {
        Class = "map_actions-project",
    };

    public static StyleEntry Map_actionsRadius = new StyleEntry()
    {
        Class = "map_actions-radius",
    };

    public static StyleEntry Map_actionsSimulation = new StyleEntry()
    {
        Class = "map_actions-simulation",
    };

    public static StyleEntry Map_actionsWeather = new StyleEntry()
    {
        Class = "map_actions-weather",
    };

    public static StyleEntry Map_actionsRss = new StyleEntry()
    {
        Class = "map_actions-rss",
    };

    public static StyleEntry Map_actionsSettings = new StyleEntry()
    {
        Class = "map_actions-settings",
    };

    /// <summary>
    /// "zoom-bar-in" and "zoom-bar-out" share every word except the last, so the two fields differ
    /// only in their final part: In versus Out.
    /// </summary>
    public static StyleEntry Map_actionsZoomBarIn = new StyleEntry()
    {
        Class = "map_actions-zoom-bar-in",
    };

    public static StyleEntry Map_actionsZoomBarOut = new StyleEntry()
    {
        Class = "map_actions-zoom-bar-out",
    };

    public static StyleEntry Map_actionsCamera = new StyleEntry()
    {
        Class = "map_actions-camera",
    };
}

/// <summary>
/// This holder declares no members, so code naming any field on it does not compile. It can still
/// be created through the default constructor.
/// </summary>
public class Sprite_Map_Assets
{
}

/// <summary>
/// Each of the four strings starts with simulation_controls-, and the holder's underscore-joined
/// name mirrors that prefix.
/// </summary>
public class Sprite_Simulation_Controls
{
    public static StyleEntry Simulation_controlsPause = new StyleEntry()
    {
        Class = "simulation_controls-pause",
    };

    public static StyleEntry Simulation_controlsPlay = new StyleEntry()
    {
        Class = "simulation_controls-play",
    };

    public static StyleEntry Simulation_controlsRefresh = new StyleEntry()
    {
        Class = "simulation_controls-refresh",
    };

    public static StyleEntry Simulation_controlsStop = new StyleEntry()
    {
        Class = "simulation_controls-stop",
    };
}

/// <summary>
/// The entries come in off/on pairs of distinct strings. For example, SocialMicrophoneOff and
/// SocialMicrophoneOn never compare equal.
/// </summary>
public class Sprite_Social
{
    public static StyleEntry SocialAvatarOff = new StyleEntry()
    {
        Class = "social-avatar-off",
    };

    public static StyleEntry SocialAvatarOn = new StyleEntry()
    {
        Class = "social-avatar-on",
    };

    public static StyleEntry SocialLaserOff = new StyleEntry()
    {
        Class = "social-laser-off",
    };

    public static StyleEntry SocialLaserOn = new StyleEntry()
    {
        Class = "social-laser-on",
    };

    public static StyleEntry SocialMicrophoneOff = new StyleEntry()
    {
        Class = "social-microphone-off",
    };

    public static StyleEntry SocialMicrophoneOn = new StyleEntry()
    {
        Class = "social-microphone-on",
    };
}

/// <summary>
/// Video_controlsPause and Video_controlsPlay here hold different strings from
/// Simulation_controlsPause and Simulation_controlsPlay, because the prefixes differ, so the two
/// sets are never equal to each other.
/// </summary>
public class Sprite_Video_Controls
{
    public static StyleEntry Video_controlsExpand = new StyleEntry()
    {
        Class = "video_controls-expand",
    };

    public static StyleEntry Video_controlsPause = new StyleEntry()
    {
        Class = "video_controls-pause",
    };

    public static StyleEntry Video_controlsPlay = new StyleEntry()
    {
        Class = "video_controls-play",
    };

    public static StyleEntry Video_controlsShrink = new StyleEntry()
    {
        Class = "video_controls-shrink",
    };
}

public class Sprite_Video_Status
{
    public static StyleEntry Video_statusLive = new StyleEntry()
    {
        Class = "video_status-live",
    };

    public static StyleEntry Video_statusOffline = new StyleEntry()
    {
        Class = "video_status-offline",
    };
}

/// <summary>
/// Long strings keep every word. For example, "views-scenario-scripter-view" joins four capitalized
/// words into ViewsScenarioScripterView.
/// </summary>
public class Sprite_Views
{
    public static StyleEntry ViewsFirstPersonView = new StyleEntry()
    {
        Class = "views-first-person-view",
    };

    public static StyleEntry ViewsScenarioScripterView = new StyleEntry()
    {
        Class = "views-scenario-scripter-view",
    };

    public static StyleEntry ViewsStreetView = new StyleEntry()
    {
        Class = "views-street-view",
    };

    public static StyleEntry ViewsThirdPersonView = new StyleEntry()
    {
        Class = "views-third-person-view",
    };

    public static StyleEntry ViewsVideoView = new StyleEntry()
    {
        Class = "views-video-view",
    };
}

/// <summary>
/// A hyphen between two digits disappears from the field name because digits have no case, so
/// "volume-1-33" becomes Volume133 and "volume-67-100" becomes Volume67100. The name alone does not
/// show where the hyphens were, so read the string.
/// </summary>
public class Sprite_Volume
{
    public static StyleEntry Volume0 = new StyleEntry()
    {
        Class = "volume-0",
    };

    public static StyleEntry Volume133 = new StyleEntry()
    {
        Class = "volume-1-33",
    };

    public static StyleEntry Volume3466 = new StyleEntry()
    {
        Class = "volume-34-66",
    };

    public static StyleEntry Volume67100 = new StyleEntry()
    {
        Class = "volume-67-100",
    };
}

/// <summary>
/// As a record class, StyleEntry is a reference type with compiler-generated value equality,
/// GetHashCode, ToString and with-copy support, all based on Class. Two entries with the same
/// string are equal even when they are distinct objects: ReferenceEquals on Style_Button.Pressed
/// and Style_FollowButton.Pressed is false, yet == is true. A HashSet of StyleEntry given both
/// keeps a count of 1. ToString on Sprite_Volume.Volume0 gives "StyleEntry { Class = volume-0 }".
/// </summary>
public record StyleEntry
{
    /// <summary>
    /// A public field is part of the record's equality and printing just as a property would be. It
    /// has no initializer, so new StyleEntry() without one leaves Class null, and two such entries
    /// compare equal. String equality here is ordinal and case-sensitive, so "Unity-Button" does
    /// not equal "unity-button".
    /// </summary>
    public string Class;
}

/// <summary>
/// The single entry holds "unity-button", the same string as Style_AdjustTileset.UnityButton, so
/// those two fields compare equal.
/// </summary>
public class Style_LayersPanel
{
    public static StyleEntry UnityButton = new StyleEntry()
    {
        Class = "unity-button",
    };
}

/// <summary>
/// A double underscore separates the block from the element part in both the string and the name.
/// The block words are capitalized, and the first element word stays lowercase, so
/// "basic-visual-panel__header" becomes BasicVisualPanel__header.
/// </summary>
public class Style_BasicVisualPanel
{
    public static StyleEntry BasicVisualPanel = new StyleEntry()
    {
        Class = "basic-visual-panel",
    };

    public static StyleEntry BasicVisualPanel__header = new StyleEntry()
    {
        Class = "basic-visual-panel__header",
    };

    public static StyleEntry BasicVisualPanel__body = new StyleEntry()
    {
        Class = "basic-visual-panel__body",
    };
}

/// <summary>
/// This is the largest holder, with 28 entries. The strings are grouped by the word after abs-:
/// font, background, border, padding and size. Three strings at the end use the unity- or abs-icon-
/// prefixes instead.
/// </summary>
public class Style_AbsDesign
{
    public static StyleEntry AbsFontWhite = new StyleEntry()
    {
        Class = "abs-font-white",
    };

    public static StyleEntry AbsBackgroundBlue = new StyleEntry()
    {
        Class = "abs-background-blue",
    };

    public static StyleEntry AbsBackgroundBlack = new StyleEntry()
    {
        Class = "abs-background-black",
    };

    /// <summary>
    /// "blacksemi" has no hyphen inside it, so it is one word and only its first letter is raised,
    /// which gives AbsBackgroundBlacksemi rather than AbsBackgroundBlackSemi.
    /// </summary>
    public static StyleEntry AbsBackgroundBlacksemi = new StyleEntry()
    {
        Class = "abs-background-blacksemi",
    };

    public static StyleEntry AbsBackgroundGray = new StyleEntry()
    {
        Class = "abs-background-gray",
    };

    /// <summary>
    /// A digit at the end of a word stays attached to that word, so "light-gray2" becomes
    /// LightGray2, and "border-color-gray2" below likewise becomes BorderColorGray2.
    /// </summary>
    public static StyleEntry AbsBackgroundLightGray2 = new StyleEntry()
    {
        Class = "abs-background-light-gray2",
    };

    public static StyleEntry AbsBackgroundMediumGray = new StyleEntry()
    {
        Class = "abs-background-medium-gray",
    };

    public static StyleEntry AbsBorderColorGray2 = new StyleEntry()
    {
        Class = "abs-border-color-gray2",
    };

    public static StyleEntry AbsFontSizeExtraSmall = new StyleEntry()
    {
        Class = "abs-font-size-extra-small",
    };

    public static StyleEntry AbsFontSizeTitle = new StyleEntry()
    {
        Class = "abs-font-size-title",
    };

    public static StyleEntry AbsFontSizeLarge = new StyleEntry()
    {
        Class = "abs-font-size-large",
    };

    public static StyleEntry AbsFontSizeLabel = new StyleEntry()
    {
        Class = "abs-font-size-label",
    };

    public static StyleEntry AbsFontMedium = new StyleEntry()
    {
        Class = "abs-font-medium",
    };

    public static StyleEntry AbsFontRegular = new StyleEntry()
    {
        Class = "abs-font-regular",
    };

    public static StyleEntry AbsFontLight = new StyleEntry()
    {
        Class = "abs-font-light",
    };

    public static StyleEntry AbsBorderSmall = new StyleEntry()
    {
        Class = "abs-border-small",
    };

    public static StyleEntry AbsPaddingSmall = new StyleEntry()
    {
        Class = "abs-padding-small",
    };

    public static StyleEntry AbsPaddingMedium = new StyleEntry()
    {
        Class = "abs-padding-medium",
    };

    public static StyleEntry AbsPaddingLarge = new StyleEntry()
    {
        Class = "abs-padding-large",
    };

    public static StyleEntry AbsSizeSmallHeight = new StyleEntry()
    {
        Class = "abs-size-small-height",
    };

    public static StyleEntry AbsSizeSmallWidth = new StyleEntry()
    {
        Class = "abs-size-small-width",
    };

    public static StyleEntry AbsSizeMediumHeight = new StyleEntry()
    {
        Class = "abs-size-medium-height",
    };

    public static StyleEntry AbsSizeMediumWidth = new StyleEntry()
    {
        Class = "abs-size-medium-width",
    };

    public static StyleEntry AbsSizeLargeHeight = new StyleEntry()
    {
        Class = "abs-size-large-height",
    };

    public static StyleEntry AbsSizeLargeWidth = new StyleEntry()
    {
        Class = "abs-size-large-width",
    };

    /// <summary>
    /// "unity-label" is the class name UI Toolkit itself gives to Label elements. This entry equals
    /// Style_AdjustTileset.UnityLabel.
    /// </summary>
    public static StyleEntry UnityLabel = new StyleEntry()
    {
        Class = "unity-label",
    };

    public static StyleEntry AbsIconBase = new StyleEntry()
    {
        Class = "abs-icon-base",
    };

    /// <summary>
    /// The same "unity-text-element" string also appears in Style_AbsToggle and
    /// Style_AbsAdjustmentField, and all three fields compare equal.
    /// </summary>
    public static StyleEntry UnityTextElement = new StyleEntry()
    {
        Class = "unity-text-element",
    };
}

/// <summary>
/// This holder has twelve entries. AbsIconButton, AbsOkButton and AbsCancelButton carry the same
/// strings as the fields of those names in Style_AdjustTileset.
/// </summary>
public class Style_AbsButton
{
    public static StyleEntry AbsButtonContainer = new StyleEntry()
    {
        Class = "abs-button-container",
    };

    public static StyleEntry AbsButtonRegular = new StyleEntry()
    {
        Class = "abs-button-regular",
    };

    public static StyleEntry AbsCancelButton = new StyleEntry()
    {
        Class = "abs-cancel-button",
    };

    public static StyleEntry AbsOkButton = new StyleEntry()
    {
        Class = "abs-ok-button",
    };

    public static StyleEntry AbsIconButton = new StyleEntry()
    {
        Class = "abs-icon-button",
    };

    public static StyleEntry AbsIconToggle = new StyleEntry()
    {
        Class = "abs-icon-toggle",
    };

    public static StyleEntry AbsIconToggle__input = new StyleEntry()
    {
        Class = "abs-icon-toggle__input",
    };

    /// <summary>
    /// This string also appears in Style_AbsToggle and Style_AbsListView, and all three fields are
    /// value-equal.
    /// </summary>
    public static StyleEntry UnityToggle__checkmark = new StyleEntry()
    {
        Class = "unity-toggle__checkmark",
    };

    public static StyleEntry AbsIconButtonGroup = new StyleEntry()
    {
        Class = "abs-icon-button-group",
    };

    public static StyleEntry AbsIconButtonGroupElement = new StyleEntry()
    {
        Class = "abs-icon-button-group-element",
    };

    public static StyleEntry AbsIconButtonCompass = new StyleEntry()
    {
        Class = "abs-icon-button-compass",
    };

    public static StyleEntry AbsDivider = new StyleEntry()
    {
        Class = "abs-divider",
    };
}

public class Style_AbsSimpleItem
{
    public static StyleEntry AbsSimpleRowItem = new StyleEntry()
    {
        Class = "abs-simple-row-item",
    };
}

/// <summary>
/// UserFollow holds "user-follow", a different string from
/// Style_FollowButton.UserFollowButtonRoot's "user-follow-button-root", so the two never compare
/// equal.
/// </summary>
public class Style_AbsToggle
{
    public static StyleEntry UserFollow = new StyleEntry()
    {
        Class = "user-follow",
    };

    public static StyleEntry UnityTextElement = new StyleEntry()
    {
        Class = "unity-text-element",
    };

    public static StyleEntry AbsCheckbox = new StyleEntry()
    {
        Class = "abs-checkbox",
    };

    public static StyleEntry UnityToggle__input = new StyleEntry()
    {
        Class = "unity-toggle__input",
    };

    public static StyleEntry UnityToggle__checkmark = new StyleEntry()
    {
        Class = "unity-toggle__checkmark",
    };
}

/// <summary>
/// Like the other memberless holders, this class offers nothing to read, and referencing a field on
/// it is a compile error.
/// </summary>
public class Style_AbsContextMenu
{
}

/// <summary>
/// Words after the double underscore are joined in camel case. For example,
/// "unity-base-dropdown__item-content" becomes UnityBaseDropdown__itemContent, while the block part
/// is fully capitalized.
/// </summary>
public class Style_AbsDropdown
{
    public static StyleEntry UnityBaseDropdown = new StyleEntry()
    {
        Class = "unity-base-dropdown",
    };

    public static StyleEntry UnityPopupField__input = new StyleEntry()
    {
        Class = "unity-popup-field__input",
    };

    public static StyleEntry UnityBasePopupField__input = new StyleEntry()
    {
        Class = "unity-base-popup-field__input",
    };

    public static StyleEntry UnityBasePopupField__text = new StyleEntry()
    {
        Class = "unity-base-popup-field__text",
    };

    public static StyleEntry UnityBasePopupField__arrow = new StyleEntry()
    {
        Class = "unity-base-popup-field__arrow",
    };

    public static StyleEntry UnityScrollView__contentViewport = new StyleEntry()
    {
        Class = "unity-scroll-view__content-viewport",
    };

    public static StyleEntry UnityBaseDropdown__item = new StyleEntry()
    {
        Class = "unity-base-dropdown__item",
    };

    public static StyleEntry UnityScrollView__contentContainer = new StyleEntry()
    {
        Class = "unity-scroll-view__content-container",
    };

    public static StyleEntry UnityBaseDropdown__itemContent = new StyleEntry()
    {
        Class = "unity-base-dropdown__item-content",
    };

    public static StyleEntry UnityBaseDropdown__label = new StyleEntry()
    {
        Class = "unity-base-dropdown__label",
    };

    public static StyleEntry UnityBaseDropdown__checkmark = new StyleEntry()
    {
        Class = "unity-base-dropdown__checkmark",
    };
}

/// <summary>
/// Several strings here are short and generic, such as "button" and "field-label". FieldLabel
/// equals Style_AbsVector3AdjustmentField.FieldLabel because both hold "field-label".
/// </summary>
public class Style_AbsAdjustmentField
{
    public static StyleEntry AbsAdjustmentField = new StyleEntry()
    {
        Class = "abs-adjustment-field",
    };

    public static StyleEntry FieldLabel = new StyleEntry()
    {
        Class = "field-label",
    };

    public static StyleEntry InputsContainer = new StyleEntry()
    {
        Class = "inputs-container",
    };

    public static StyleEntry Button = new StyleEntry()
    {
        Class = "button",
    };

    public static StyleEntry ButtonLeft = new StyleEntry()
    {
        Class = "button-left",
    };

    public static StyleEntry ButtonRight = new StyleEntry()
    {
        Class = "button-right",
    };

    public static StyleEntry FloatField = new StyleEntry()
    {
        Class = "float-field",
    };

    public static StyleEntry UnityTextElement = new StyleEntry()
    {
        Class = "unity-text-element",
    };
}

/// <summary>
/// Two of these entries repeat strings from Style_AbsDropdown: UnityBasePopupField__input and
/// UnityBaseDropdown__checkmark. Each pair is value-equal.
/// </summary>
public class Style_AbsTextField
{
    public static StyleEntry UnityBasePopupField__input = new StyleEntry()
    {
        Class = "unity-base-popup-field__input",
    };

    public static StyleEntry UnityTextField__label = new StyleEntry()
    {
        Class = "unity-text-field__label",
    };

    public static StyleEntry UnityBaseDropdown__checkmark = new StyleEntry()
    {
        Class = "unity-base-dropdown__checkmark",
    };

    public static StyleEntry AbsMediumTextField = new StyleEntry()
    {
        Class = "abs-medium-text-field",
    };
}

/// <summary>
/// A digit inside a word stays with it, so "abs-vector3-adjustment-field" becomes
/// AbsVector3AdjustmentField.
/// </summary>
public class Style_AbsVector3AdjustmentField
{
    public static StyleEntry AbsVector3AdjustmentField = new StyleEntry()
    {
        Class = "abs-vector3-adjustment-field",
    };

    public static StyleEntry FieldLabel = new StyleEntry()
    {
        Class = "field-label",
    };

    public static StyleEntry FieldContainer = new StyleEntry()
    {
        Class = "field-container",
    };
}

/// <summary>
/// Every entry but the last two shares the feature-creation-handler root and extends it with one
/// more word.
/// </summary>
public class Style_GeojsonMenu
{
    public static StyleEntry FeatureCreationHandler = new StyleEntry()
    {
        Class = "feature-creation-handler",
    };

    public static StyleEntry FeatureCreationHandlerContainer = new StyleEntry()
    {
        Class = "feature-creation-handler-container",
    };

    public static StyleEntry FeatureCreationHandlerImage = new StyleEntry()
    {
        Class = "feature-creation-handler-image",
    };

    public static StyleEntry FeatureCreationHandlerLabel = new StyleEntry()
    {
        Class = "feature-creation-handler-label",
    };

    public static StyleEntry CloseButton = new StyleEntry()
    {
        Class = "close-button",
    };

    public static StyleEntry Spacer = new StyleEntry()
    {
        Class = "spacer",
    };
}

/// <summary>
/// This holder has fourteen entries. The UnityBaseSlider__dragger and UnityBaseSlider__tracker
/// strings here also appear in Style_VideoWindow and Style_AbsSlider, so the three copies of each
/// compare equal.
/// </summary>
public class Style_AbsListView
{
    public static StyleEntry UnityScrollView__contentViewport = new StyleEntry()
    {
        Class = "unity-scroll-view__content-viewport",
    };

    public static StyleEntry UnityScrollView = new StyleEntry()
    {
        Class = "unity-scroll-view",
    };

    public static StyleEntry UnityScrollView__contentContainer = new StyleEntry()
    {
        Class = "unity-scroll-view__content-container",
    };

    public static StyleEntry UnityScroller__lowButton = new StyleEntry()
    {
        Class = "unity-scroller__low-button",
    };

    public static StyleEntry UnityScroller__highButton = new StyleEntry()
    {
        Class = "unity-scroller__high-button",
    };

    public static StyleEntry AbsListView = new StyleEntry()
    {
        Class = "abs-list-view",
    };

    public static StyleEntry UnityToggle__checkmark = new StyleEntry()
    {
        Class = "unity-toggle__checkmark",
    };

    public static StyleEntry AbsListElementBase = new StyleEntry()
    {
        Class = "abs-list-element-base",
    };

    public static StyleEntry AbsListElementIconContainer = new StyleEntry()
    {
        Class = "abs-list-element-icon-container",
    };

    public static StyleEntry UnityBaseSlider__dragger = new StyleEntry()
    {
        Class = "unity-base-slider__dragger",
    };

    public static StyleEntry UnityBaseSlider__tracker = new StyleEntry()
    {
        Class = "unity-base-slider__tracker",
    };

    /// <summary>
    /// "unity-disabled" has no double underscore, so its field name is a plain PascalCase join:
    /// UnityDisabled.
    /// </summary>
    public static StyleEntry UnityDisabled = new StyleEntry()
    {
        Class = "unity-disabled",
    };

    public static StyleEntry UnityListView__sizeField = new StyleEntry()
    {
        Class = "unity-list-view__size-field",
    };

    public static StyleEntry UnityFoldout__content = new StyleEntry()
    {
        Class = "unity-foldout__content",
    };
}

/// <summary>
/// This holder declares no members, the same as Style_LocaleRTL further down.
/// </summary>
public class Style_LocaleLTR
{
}

/// <summary>
/// This holder has seventeen entries that share two block roots. The hyphen before "controls"
/// belongs to the block, so "abs-video-window-controls__bottom" becomes
/// AbsVideoWindowControls__bottom, while "abs-video-window__render" becomes AbsVideoWindow__render.
/// </summary>
public class Style_VideoWindow
{
    public static StyleEntry AbsVideoWindow = new StyleEntry()
    {
        Class = "abs-video-window",
    };

    public static StyleEntry AbsVideoWindow__render = new StyleEntry()
    {
        Class = "abs-video-window__render",
    };

    public static StyleEntry AbsVideoWindow__playButton = new StyleEntry()
    {
        Class = "abs-video-window__play-button",
    };

    public static StyleEntry AbsVideoWindowControls = new StyleEntry()
    {
        Class = "abs-video-window-controls",
    };

    public static StyleEntry AbsVideoWindowControls__progressBar = new StyleEntry()
    {
        Class = "abs-video-window-controls__progress-bar",
    };

    public static StyleEntry AbsVideoWindowControls__bottom = new StyleEntry()
    {
        Class = "abs-video-window-controls__bottom",
    };

    public static StyleEntry AbsVideoWindowControls__volume = new StyleEntry()
    {
        Class = "abs-video-window-controls__volume",
    };

    public static StyleEntry AbsVideoWindowControls__icon = new StyleEntry()
    {
        Class = "abs-video-window-controls__icon",
    };

    public static StyleEntry AbsVideoWindowControls__volumeSlider = new StyleEntry()
    {
        Class = "abs-video-window-controls__volume-slider",
    };

    /// <summary>
    /// These three header-* strings are also held by Style_AdjustTileset, so each field here is
    /// value-equal to its namesake there.
    /// </summary>
    public static StyleEntry HeaderContainerBase = new StyleEntry()
    {
        Class = "header-container-base",
    };

    public static StyleEntry HeaderContentImage = new StyleEntry()
    {
        Class = "header-content-image",
    };

    public static StyleEntry HeaderContentLabel = new StyleEntry()
    {
        Class = "header-content-label",
    };

    public static StyleEntry UnityBaseSlider__tracker = new StyleEntry()
    {
        Class = "unity-base-slider__tracker",
    };

    public static StyleEntry UnityBaseSlider__dragger = new StyleEntry()
    {
        Class = "unity-base-slider__dragger",
    };

    public static StyleEntry AbsVideoWindowControls__live = new StyleEntry()
    {
        Class = "abs-video-window-controls__live",
    };

    /// <summary>
    /// "live-disable" follows the double underscore, so it joins in camel case as __liveDisable and
    /// is distinct from the __live entry above it.
    /// </summary>
    public static StyleEntry AbsVideoWindowControls__liveDisable = new StyleEntry()
    {
        Class = "abs-video-window-controls__live-disable",
    };

    public static StyleEntry AbsVideoWindowControls__maximize = new StyleEntry()
    {
        Class = "abs-video-window-controls__maximize",
    };
}

/// <summary>
/// Most of these twelve strings repeat values held elsewhere, in Style_VideoWindow,
/// Style_AbsButton, Style_AbsDesign and Style_LayersPanel. Only locale-row-container, header-base
/// and header-content-button are held by this holder alone.
/// </summary>
public class Style_AdjustTileset
{
    public static StyleEntry LocaleRowContainer = new StyleEntry()
    {
        Class = "locale-row-container",
    };

    public static StyleEntry HeaderBase = new StyleEntry()
    {
        Class = "header-base",
    };

    public static StyleEntry HeaderContainerBase = new StyleEntry()
    {
        Class = "header-container-base",
    };

    public static StyleEntry HeaderContentLabel = new StyleEntry()
    {
        Class = "header-content-label",
    };

    public static StyleEntry HeaderContentImage = new StyleEntry()
    {
        Class = "header-content-image",
    };

    public static StyleEntry HeaderContentButton = new StyleEntry()
    {
        Class = "header-content-button",
    };

    public static StyleEntry AbsIconButton = new StyleEntry()
    {
        Class = "abs-icon-button",
    };

    public static StyleEntry AbsPaddingLarge = new StyleEntry()
    {
        Class = "abs-padding-large",
    };

    public static StyleEntry UnityLabel = new StyleEntry()
    {
        Class = "unity-label",
    };

    public static StyleEntry UnityButton = new StyleEntry()
    {
        Class = "unity-button",
    };

    public static StyleEntry AbsOkButton = new StyleEntry()
    {
        Class = "abs-ok-button",
    };

    public static StyleEntry AbsCancelButton = new StyleEntry()
    {
        Class = "abs-cancel-button",
    };
}

/// <summary>
/// This holder has no members, matching Style_LocaleLTR.
/// </summary>
public class Style_LocaleRTL
{
}

/// <summary>
/// This pair repeats the slider strings held by Style_AbsListView and Style_VideoWindow, and each
/// pair is value-equal.
/// </summary>
public class Style_AbsSlider
{
    public static StyleEntry UnityBaseSlider__tracker = new StyleEntry()
    {
        Class = "unity-base-slider__tracker",
    };

    public static StyleEntry UnityBaseSlider__dragger = new StyleEntry()
    {
        Class = "unity-base-slider__dragger",
    };
}

/// <summary>
/// All six strings use the double underscore. The block part is either unity-tab-view or unity-tab,
/// which gives names such as UnityTabView__contentContainer and UnityTab__contentContainer, and
/// those two hold different strings.
/// </summary>
public class Style_AbsTabsView
{
    public static StyleEntry UnityTabView__contentViewport = new StyleEntry()
    {
        Class = "unity-tab-view__content-viewport",
    };

    public static StyleEntry UnityTabView__headerContainer = new StyleEntry()
    {
        Class = "unity-tab-view__header-container",
    };

    public static StyleEntry UnityTabView__contentContainer = new StyleEntry()
    {
        Class = "unity-tab-view__content-container",
    };

    public static StyleEntry UnityTab__header = new StyleEntry()
    {
        Class = "unity-tab__header",
    };

    public static StyleEntry UnityTab__headerUnderline = new StyleEntry()
    {
        Class = "unity-tab__header-underline",
    };

    public static StyleEntry UnityTab__contentContainer = new StyleEntry()
    {
        Class = "unity-tab__content-container",
    };
}
/// <summary>
/// Pressed holds the same "pressed" string as Style_FollowButton.Pressed, and LabelRoot matches
/// Style_Infobar.LabelRoot. Each of these pairs compares equal even though each holder creates its
/// own instance.
/// </summary>
public class Style_Button
{
    public static StyleEntry ButtonRoot = new StyleEntry()
    {
        Class = "button-root",
    };

    public static StyleEntry LabelRoot = new StyleEntry()
    {
        Class = "label-root",
    };

    public static StyleEntry Confirm = new StyleEntry()
    {
        Class = "confirm",
    };

    public static StyleEntry Cancel = new StyleEntry()
    {
        Class = "cancel",
    };

    public static StyleEntry Pressed = new StyleEntry()
    {
        Class = "pressed",
    };
}

/// <summary>
/// The three strings are unrelated single roots. Only CompassButtonRoot carries the -root suffix
/// used by other holders' root entries.
/// </summary>
public class Style_CompassButton
{
    public static StyleEntry CompassButtonRoot = new StyleEntry()
    {
        Class = "compass-button-root",
    };

    public static StyleEntry Heading = new StyleEntry()
    {
        Class = "heading",
    };

    public static StyleEntry Compass = new StyleEntry()
    {
        Class = "compass",
    };
}

/// <summary>
/// "pressed" here is value-equal to Style_Button.Pressed.
/// </summary>
public class Style_FollowButton
{
    public static StyleEntry UserFollowButtonRoot = new StyleEntry()
    {
        Class = "user-follow-button-root",
    };

    public static StyleEntry Pressed = new StyleEntry()
    {
        Class = "pressed",
    };
}

public class Style_Toggle
{
    public static StyleEntry ToggleRoot = new StyleEntry()
    {
        Class = "toggle-root",
    };
}

/// <summary>
/// InfobarRoot matches Style_MainView.InfobarRoot, and LabelRoot matches Style_Button.LabelRoot.
/// </summary>
public class Style_Infobar
{
    public static StyleEntry InfobarRoot = new StyleEntry()
    {
        Class = "infobar-root",
    };

    public static StyleEntry LabelRoot = new StyleEntry()
    {
        Class = "label-root",
    };

    public static StyleEntry CoordinatesFeedbackRoot = new StyleEntry()
    {
        Class = "coordinates-feedback-root",
    };
}

/// <summary>
/// The strings come in root/template variants such as "mapview-root" and "mapview-template", which
/// are separate strings and never equal. InfobarRoot repeats Style_Infobar's "infobar-root".
/// </summary>
public class Style_MainView
{
    public static StyleEntry MainViewRoot = new StyleEntry()
    {
        Class = "main-view-root",
    };

    public static StyleEntry TopbarRoot = new StyleEntry()
    {
        Class = "topbar-root",
    };

    public static StyleEntry SidebarRoot = new StyleEntry()
    {
        Class = "sidebar-root",
    };

    public static StyleEntry MapviewTemplate = new StyleEntry()
    {
        Class = "mapview-template",
    };

    public static StyleEntry SidebarMapSplitPanel = new StyleEntry()
    {
        Class = "sidebar-map-split-panel",
    };

    public static StyleEntry Hitboxes = new StyleEntry()
    {
        Class = "hitboxes",
    };

    public static StyleEntry MapviewRoot = new StyleEntry()
    {
        Class = "mapview-root",
    };

    public static StyleEntry InfobarTemplate = new StyleEntry()
    {
        Class = "infobar-template",
    };

    public static StyleEntry InfobarRoot = new StyleEntry()
    {
        Class = "infobar-root",
    };
}
