using System.Collections.Generic;
using System.Linq;
using _Absorber.AppUI.Controllers.BottomBar;
using _Absorber.AppUI.Controllers.Topbar;
using _Absorber.AppUI.UIBuilder;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.UIBuilder._Common;
using _Absorber.AppUI.UIBuilder.MainView;
using _Absorber.AppUI.UIBuilder.MainView.BottomBar;
using _Absorber.AppUI.UIBuilder.Popup;
using _Absorber.AppUI.UIBuilder.Popups;
using _Absorber.AppUI.Views;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.AppUI.ContextOption;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Components.Popup.PopupContainer;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UIElements;

namespace Absorber.Player
{
    /// <summary>
    /// UIClientScene, the desktop UI of 018 (its UXML and builder assets are not in the repo): the UIDocument with its
    /// PanelView, the root builder tree in its plainest working form (top bar, side bar with the address search, bottom
    /// bar, GeoJSON creation buttons, popup view), built into the document as the scene starts, and the popup builders the scene holds (AbsorberUIPopups).
    /// </summary>
    public static class AbsorberUIClientScene
    {
        /// <summary>The languages of the app's Localization Settings asset (English, and Hebrew right to left).</summary>
        static void EnsureLocales()
        {
            if (LocalizationSettings.AvailableLocales.Locales.Count > 0) return;
            LocalizationSettings.AvailableLocales.AddLocale(Locale.CreateLocale(SystemLanguage.English));
            LocalizationSettings.AvailableLocales.AddLocale(Locale.CreateLocale(SystemLanguage.Hebrew));
        }

        public static void Populate()
        {
            EnsureLocales();
            AbsorberUIPopups.Populate();
            var ui = new GameObject("UIClient");
            ui.SetActive(false);
            var document = ui.AddComponent<UIDocument>();
            document.panelSettings = ScriptableObject.CreateInstance<PanelSettings>();
            var view = ui.AddComponent<PanelView>();
            Set(view, "document", document);
            Set(view, "ltrTheme", ScriptableObject.CreateInstance<ThemeStyleSheet>());
            Set(view, "rtlTheme", ScriptableObject.CreateInstance<ThemeStyleSheet>());

            var root = Builder<ContainerUIBuilder>("Root", null,
                Builder<TopbarUIBuilder>("Topbar", null,
                    Builder<ButtonUIBuilder>("Snapshot", new SnapshotController()),
                    Builder<IconToggleUIBuilder>("Microphone", new MicrophoneController()),
                    Builder<IconToggleUIBuilder>("Avatar", new UserAvatarController()),
                    Builder<SwitchUIBuilder>("CameraOrientation", new CameraOrientationController())),
                Builder<SidebarUIBuilder>("Sidebar", null, Builder<AddressSearchUIBuilder>("AddressSearch")),
                Builder<BottomBarBuilder>("BottomBar", null,
                    Builder<MapCoordinateBuilder>("MapCoordinates", new MapCoordinateController()),
                    Builder<EspgLabelBuilder>("Espg")),
                Builder<GeojsonCreationUIBuilder>("GeojsonCreation"),
                Builder<PopupViewBuilder>("PopupView"));
            ui.SetActive(true);
            // The main view's popup layer (its UXML's): context menus open on it, the popup view inside it.
            new PopupContainer().Initialize(document.rootVisualElement);
            document.rootVisualElement.Add(root.Build());

            new GameObject("SaveAndLoadMenuBuilder").AddComponent<SaveAndLoadMenuBuilder>();
            // The scene's event system: selection and pointer events of the objects on the map.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            // The map's right click: a locatable's context menu, or the map point's (favourite, paste, delete all).
            var invoker = new GameObject("MapContextOptionsInvoker");
            invoker.SetActive(false);
            var options = invoker.AddComponent<MapContextOptionsInvoker>();
            Set(options, "terrainContextOptions", AbsorberContent.Options(new CreateFavoriteAtLocation(), new PasteLocatableContextOption(), new DeleteAllAssetsContextOption()));
            Set(options, "tooltipLayerMask", (LayerMask)LayerMask.GetMask("ObjectManipulator"));
            invoker.SetActive(true);
            AbsorberMapInput.Populate();
        }

        static UIElementBuilder Builder<T>(string name, object controller = null, params UIElementBuilder[] children) where T : UIElementBuilder
        {
            var builder = ScriptableObject.CreateInstance<T>();
            builder.name = name;
            if (controller != null) Set(builder, "_controller", controller);
            Set(builder, "Builders", children.Select(c => new InterfaceReference<IUIElementBuilder> { UnderlyingValue = c }).ToList());
            return builder;
        }

        static void Set(object target, string name, object value) => AbsorberScenes.Set(target, name, value);
    }
}
