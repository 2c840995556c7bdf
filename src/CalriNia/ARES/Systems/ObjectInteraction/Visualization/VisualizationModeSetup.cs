/*
 * Holds global shader keyword names and cached shader property IDs, and toggles the global
 * keywords for selection, simple widget preview and the preview primitive. Each toggle compares
 * against a static cached flag and returns early when nothing changed. The cache and the real
 * keyword state must therefore match: a keyword switched directly through Shader elsewhere can
 * leave a later toggle doing nothing. The initial flags false and None assume every keyword starts
 * disabled.
 */
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    public static class VisualizationModeSetup
    {
        #region Keywords

        /// <summary>
        /// Public so other code can pass the same names to Shader or Material keyword calls.
        /// </summary>
        public const string SELECTION_ENABLED_KEYWORD = "_ENABLE_SELECTIONS";
        public const string WIDGET_PREVIEW_ENABLED_KEYWORD = "_WIDGETPREVIEW";
        public const string WIDGET_PREVIEW_PRIMITIVE_SPHERE_KEYWORD = "_WIDGETPREVIEWPRIMITIVE_SPHERE";
        public const string WIDGET_PREVIEW_PRIMITIVE_CUBE_KEYWORD = "_WIDGETPREVIEWPRIMITIVE_CUBE";

        #endregion
        #region Shader arguments
        /// <summary>
        /// Each ID is computed once, in the static initializer, so setter calls use the int instead
        /// of hashing the property name every time.
        /// </summary>
        public static int WidgetPreviewColorID { get; }= Shader.PropertyToID("_WidgetPreviewColor");
        public static int WidgetPreviewScaleID { get; } = Shader.PropertyToID("_WidgetPreviewScale");
        public static int SelectedColorID { get; } = Shader.PropertyToID("_SelectedColor");
        public static int AncestorSelectedColorID { get; } = Shader.PropertyToID("_AncestorSelectedColor");
        public static int PreviewSelectedColorID { get; } = Shader.PropertyToID("_PreviewColor");
        public static int PreviewUnselectedColorID { get; } = Shader.PropertyToID("_PreviewUnselectedColor");
        public static int AncestorPreviewSelectedColorID { get; } = Shader.PropertyToID("_AncestorPreviewColor");
        public static int AncestorPreviewUnselectedColorID{ get; } = Shader.PropertyToID("_AncestorPreviewUnselectedColor");
        public static int WidgetPreviewTransformMatrixID { get; } = Shader.PropertyToID("_WidgetPreviewTransformMatrix");
        public static int WidgetPreviewSideID { get; } = Shader.PropertyToID("_WidgetPreviewSide");
        public static int IsSelectedID { get; } = Shader.PropertyToID("_IsSelected");
        public static int IsAncestorID { get; } = Shader.PropertyToID("_IsAncestorSelected");
        public static int IsPreviewSelectedID { get; } = Shader.PropertyToID("_IsPreviewSelected");
        public static int IsPreviewUnselectedID { get; } = Shader.PropertyToID("_IsPreviewUnselected");
        public static int IsAncestorPreviewSelectedID { get; } = Shader.PropertyToID("_IsAncestorPreviewSelected");
        public static int IsAncestorPreviewUnselectedID { get; } = Shader.PropertyToID("_IsAncestorPreviewUnselected");
        public static int XRayModeID { get; } = Shader.PropertyToID("_XRayMode");
        public static int XRayColorModeID { get; } = Shader.PropertyToID("_XRayColorMode");
        public static int EdgeOutlineColorID { get; } = Shader.PropertyToID("_OutlineColor");
        public static int EdgeOutlineThicknessID { get; } = Shader.PropertyToID("_Thickness");
        #endregion
        /// <summary>
        /// Defaults to false, so a first call with false is a no-op and leaves the keyword as it
        /// was.
        /// </summary>
        private static bool _isSimplePreview;
        private static bool _isSelectionActive;
        /// <summary>
        /// Starts at None, so a first call with None does not touch either primitive keyword.
        /// </summary>
        private static SelectionPreviewPrimitive _selectionPreviewPrimitive = SelectionPreviewPrimitive.None;

        public const string ENABLE_ABSOLUTE_NORMALS = "_ENABLE_ABSOLUTE_NORMALS";

        /// <summary>
        /// Calling with true twice enables the keyword once; the second call returns at the
        /// equality check.
        /// </summary>
        public static void ToggleSimplePreviewMode(bool active)
        {
            if (_isSimplePreview == active)
            {
                return;
            }

            _isSimplePreview = active;

            if (_isSimplePreview)
            {
                Shader.EnableKeyword(WIDGET_PREVIEW_ENABLED_KEYWORD);
            }
            else
            {
                Shader.DisableKeyword(WIDGET_PREVIEW_ENABLED_KEYWORD);
            }
        }

        public static void ToggleSelection(bool active)
        {
            if (_isSelectionActive == active)
            {
                return;
            }

            _isSelectionActive = active;

            if (_isSelectionActive)
            {
                Shader.EnableKeyword(SELECTION_ENABLED_KEYWORD);
            }
            else
            {
                Shader.DisableKeyword(SELECTION_ENABLED_KEYWORD);
            }
        }

        public static void SetPreviewPrimitive(SelectionPreviewPrimitive selectionPreviewPrimitive)
        {
            if (_selectionPreviewPrimitive == selectionPreviewPrimitive)
            {
                return;
            }

            _selectionPreviewPrimitive = selectionPreviewPrimitive;

            // Sphere and cube keywords are kept mutually exclusive. Cyclopse and Cube both enable
            // the cube keyword. Any other enum value is still cached, but the keywords are left as
            // they were.
            switch (_selectionPreviewPrimitive)
            {
                default:
                    return;
                case SelectionPreviewPrimitive.Sphere:
                    Shader.EnableKeyword(WIDGET_PREVIEW_PRIMITIVE_SPHERE_KEYWORD);
                    Shader.DisableKeyword(WIDGET_PREVIEW_PRIMITIVE_CUBE_KEYWORD);
                    return;
                case SelectionPreviewPrimitive.Cyclopse:
                    Shader.DisableKeyword(WIDGET_PREVIEW_PRIMITIVE_SPHERE_KEYWORD);
                    Shader.EnableKeyword(WIDGET_PREVIEW_PRIMITIVE_CUBE_KEYWORD);
                    return;
                case SelectionPreviewPrimitive.Cube:
                    Shader.DisableKeyword(WIDGET_PREVIEW_PRIMITIVE_SPHERE_KEYWORD);
                    Shader.EnableKeyword(WIDGET_PREVIEW_PRIMITIVE_CUBE_KEYWORD);
                    return;
                case SelectionPreviewPrimitive.None:
                    Shader.DisableKeyword(WIDGET_PREVIEW_PRIMITIVE_SPHERE_KEYWORD);
                    Shader.DisableKeyword(WIDGET_PREVIEW_PRIMITIVE_CUBE_KEYWORD);
                    return;
            }
        }
    }
}
