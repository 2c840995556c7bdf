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
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Components.Composite.MainView.Topbar.Controllers;
using _Absorber.AppUI.Components.Popup.NotificationContainer;
using _Absorber.AppUI.Controllers.Follow;

namespace Absorber.Player
{
    /// <summary>
    /// UIClientScene, the desktop UI of 018 (its UXML and builder assets are not in the repo): the UIDocument with its
    /// PanelView, the root builder tree in its plainest working form (top bar, side bar with the address search and the
    /// side panels, bottom bar, GeoJSON creation buttons, popup view), built into the document as the scene starts with
    /// the UXML's parts around it (map view, info bar, the top bar's menu buttons), the popup builders the scene holds
    /// (AbsorberUIPopups) and its capture objects (AbsorberCapture).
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
            AbsorberCapture.Populate();
            var ui = new GameObject("UIClient");
            ui.SetActive(false);
            var document = ui.AddComponent<UIDocument>();
            document.panelSettings = ScriptableObject.CreateInstance<PanelSettings>();
            var view = ui.AddComponent<PanelView>();
            Set(view, "document", document);
            Set(view, "ltrTheme", ScriptableObject.CreateInstance<ThemeStyleSheet>());
            Set(view, "rtlTheme", ScriptableObject.CreateInstance<ThemeStyleSheet>());
            // The map's input is locked while the pointer is over a control of the panel.
            Set(ui.AddComponent<UIInteractionLockout>(), "targetDocument", document);

            var root = Builder<ContainerUIBuilder>("Root", null,
                Builder<TopbarUIBuilder>("Topbar", null,
                    Builder<ButtonUIBuilder>("Snapshot", new SnapshotController()),
                    Builder<IconToggleUIBuilder>("Microphone", new MicrophoneController()),
                    Builder<IconToggleUIBuilder>("Avatar", new UserAvatarController()),
                    Builder<SwitchUIBuilder>("CameraOrientation", new CameraOrientationController()),
                    Builder<SaveAndLoadUIBuilder>("SaveAndLoad", new SaveAndLoadController()),
                    Builder<ScanButtonUIBuilder>("QRScan"),
                    Builder<ButtonUIBuilder>("Settings", new SettingsController()),
                    Builder<FollowPopulatorBuilder>("Follow", new FollowPopulatorController())),
                Builder<SidebarUIBuilder>("Sidebar", null, Builder<AddressSearchUIBuilder>("AddressSearch"), AbsorberSidePanels.Build()),
                Builder<BottomBarBuilder>("BottomBar", null,
                    Builder<MapCoordinateBuilder>("MapCoordinates", new MapCoordinateController()),
                    Builder<EspgLabelBuilder>("Espg")),
                Builder<GeojsonCreationUIBuilder>("GeojsonCreation"),
                Builder<PopupViewBuilder>("PopupView"));
            // The main view's popup layer (its UXML's): context menus open on it; the notification layer inside it holds the
            // popup view, the map view and the info bar; the top bar's UXML buttons (menus that open on the popup layer).
            new PopupContainer().Initialize(document.rootVisualElement);
            var main = root.Build();
            new NotificationContainer().Initialize(main);
            main.Insert(0, AbsorberMapView.Build());
            main.Insert(1, AbsorberInfobar.Build());
            var topbar = main.Q("Topbar");
            topbar.Add(Linked(new IconButton { name = "Recording" }, new RecordingController()));
            topbar.Add(Linked(new IconButton { name = "Rss" }, new RssController()));
            topbar.Add(Linked(new IconButton { name = "Simulation" }, new SimulationController()));
            topbar.Add(Linked(new VisualElement { name = "Online" }, new InternetIndicatorController()));
            document.rootVisualElement.Add(main);
            // The document joins its panel as it wakes with the scene, after the scene objects made before it.
            ui.SetActive(true);

            new GameObject("SaveAndLoadMenuBuilder").AddComponent<SaveAndLoadMenuBuilder>();
            // The scene's event system: selection and pointer events of the objects on the map.
            new GameObject("EventSystem").AddComponent<EventSystem>();
            // The map's right click: a locatable's context menu, or the map point's (add asset, favourite, paste, create camera, delete all).
            var invoker = new GameObject("MapContextOptionsInvoker");
            invoker.SetActive(false);
            var options = invoker.AddComponent<MapContextOptionsInvoker>();
            Set(options, "terrainContextOptions", AbsorberContent.Options(new OpenMapLocatableSelectMenu(), new CreateFavoriteAtLocation(),
                new PasteLocatableContextOption(), AbsorberContent.CameraOption(), new DeleteAllAssetsContextOption()));
            Set(options, "tooltipLayerMask", (LayerMask)LayerMask.GetMask("ObjectManipulator"));
            invoker.SetActive(true);
            AbsorberMapInput.Populate();
        }

        /// <summary>An element of the UXML with the controller it names.</summary>
        internal static T Linked<T>(T element, IUlinkController controller) where T : VisualElement
        {
            controller.Initialize(element);
            return element;
        }

        internal static UIElementBuilder Builder<T>(string name, object controller = null, params UIElementBuilder[] children) where T : UIElementBuilder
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
