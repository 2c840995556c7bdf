/*
 * Gives each map locatable a pooled context menu and a progress hover bar. InitComponent creates
 * both pools once per asset, shares them across all locatables, and attaches a SingleAssetMenuHook
 * that receives the pools and BuildMenu as its build callback. BuildMenu then parents the menu and
 * registers the locatable as selected. It sets the menu to follow the model and fills it with
 * buttons in a fixed order: hidden stubs, Edit, POV, the locatable's own IAssetMenuItem
 * components, Measure, Viewshed, a disabled Radius, Track and Delete. The POV toggle is kept in
 * sync with a cached VideoWindowState, and the menu's kill handler drops that subscription.
 */
using System;
using _Absorber.App.Components.Generic.ProgressBar;
using _Absorber.App.Components.UI.Menu;
using _Absorber.App.MapLocatables.Components.AssetMenuItem;
using _Absorber.App.Tools;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Submodules.Primitives;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.AbsorberApp.ToolBox;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Infrastructure.Visual.Abstractions;
using Microsoft.Extensions.Logging;
using UnityEngine;
using _Absorber.Core.Network;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Audio;

namespace _Absorber.App.MapLocatables.Components
{
    [AbsLog()]
    public class SingleAssetMenuComponent : MapLocatableComponent
    {
        [SerializeField] private SingleAssetMenu menuPrefab;
        [SerializeField] private ProgressHoverBar progressBarPrefab;
        [SerializeField]
        private Sprite deleteSprite;
        [SerializeField]
        private Sprite focusSprite;
        [SerializeField]
        private Sprite viewshedSprite;
        [SerializeField]
        private Sprite measureSprite;
        [SerializeField]
        private Sprite radiusSprite;
        [SerializeField]
        private Sprite editSprite;
        [SerializeField]
        private Sprite videoWindowSprite;
        /// <summary>
        /// Vertical offset in world units. It is used both as the follow offset and for the menu's
        /// initial placement, and it is passed to the hook.
        /// </summary>
        [SerializeField] private float distAboveLocatable = 0.23f;
        /// <summary>
        /// Fetched again from BlueprintsProvider on every InitComponent, so the last call wins.
        /// </summary>
        [NonSerialized] private PointToPointMeasuringTool measuringTapePrefab;
        /// <summary>
        /// NonSerialized so that pools are built at runtime and never stored in the asset.
        /// </summary>
        [NonSerialized] private KillableComponentPool<ProgressHoverBar> _hoverPool;
        [NonSerialized] private KillableComponentPool<SingleAssetMenu> _menuPool;

        /// <summary>
        /// Number of hidden blank buttons added ahead of the real ones.
        /// </summary>
        private const int placeholderButtonStubsCount = 5;
        
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            // ??= creates each pool only once per asset instance, with initial sizes of 2 menus
            // and 1 progress bar.
            _menuPool ??= new KillableComponentPool<SingleAssetMenu>( initialSize: 2, menuPrefab.gameObject,
                null,
                "Single Asset Menu", true );

            _hoverPool ??=
                new KillableComponentPool<ProgressHoverBar>( initialSize: 1, progressBarPrefab.gameObject, null,
                    "Single Asset Menu Progress Bar", true );
            measuringTapePrefab = BlueprintsProvider.Instance.MeasuringTape.GetComponent<PointToPointMeasuringTool>();
            mapLocatable.UIContainer.AddComponent<SingleAssetMenuHook>().Init(mapLocatable, blueprint, _hoverPool, _menuPool, BuildMenu, distAboveLocatable);
            
        }

        /// <summary>
        /// A null menu instance returns early, before any sound, parenting or selection
        /// registration.
        /// </summary>
        private void BuildMenu( SingleAssetMenu menuInstance, MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable ) 
        {
            if ( menuInstance == null )
            {
                return;
            }
            StaticAudioClipLookup.Instance.PlayClip(AudioClipType.MenuOpened, mapLocatable.RenderContainer.transform.position);
            menuInstance.transform.SetParent(mapLocatable.UIContainer.transform, false);
            // The locatable is registered as selected with the network values manager before the
            // menu is initialized for it.
            AbsorberNetworkSingleton<MapLocatableValuesNetworkManager>.Instance.RegisterSelectedLocatable(mapLocatable);
            menuInstance.Initialize(mapLocatable);

            MatchPosition matchPosition = menuInstance.MatchPosition;
            matchPosition.UpdateMatchLogic(MatchLogic.ProgressiveWithoutAverage);

            // The menu follows the render model's top anchor, or the chaser container when there
            // is no render model.
            Transform matchPositionTarget = mapLocatable.RenderModel != null
                ? mapLocatable.RenderModel.TopAnchorPoint
                : mapLocatable.ChaserContainer.transform;
            matchPosition.SetTarget(matchPositionTarget, Vector3.up * distAboveLocatable);
            // The menu is also snapped at once to the chaser container plus the offset. With the
            // default 0.23 it starts 0.23 units above that point, before the follow logic moves
            // it.
            menuInstance.transform.position = mapLocatable.ChaserContainer.transform.position + Vector3.up * distAboveLocatable;
            for ( int i = 0; i < placeholderButtonStubsCount; i++ )
            {
                // The call may return null, hence ?.; each stub is hidden right after it is added.
                menuInstance.AddButtonToMenu( "" ,null,false,null )?.GameObject.SetActive(false);
            }
            // The Edit click raises Edit_Start_Set_Target and then Edit_MenuToggle, both as local
            // events that aren't sent over the network.
            IGenericButton editButton = menuInstance.AddButtonToMenu( "Edit", editSprite, initState: false,
                t =>
                {
                    AbsorberUIEventData eventData = new AbsorberUIEventData()
                    {
                        Data = mapLocatable,
                        IsNetworkEvent = false,
                        Type = Core.Events.AbsorberUI.EventUIType.Edit_Start_Set_Target
                    };
                    MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.InvokeEvent( Core.Events.AbsorberUI.EventUIType.Edit_Start_Set_Target, eventData );
                    eventData = new AbsorberUIEventData()
                    {
                        Data = mapLocatable,
                        IsNetworkEvent = false,
                        Type = Core.Events.AbsorberUI.EventUIType.Edit_MenuToggle
                    };
                    MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.InvokeEvent( Core.Events.AbsorberUI.EventUIType.Edit_MenuToggle, eventData );
                } );
            // Editing needs the EditMode module flag, a locatable that isn't a UniversalDevice,
            // and a blueprint that isn't dynamic. A device with EditMode on still gets a disabled
            // Edit button.
            bool isEditable = ( ( ModuleFlags ) MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.GetModuleFlags() ).HasFlag(ModuleFlags.EditMode) 
                                  && mapLocatable is not UniversalDevice
                                  && !mapLocatable.baseBlueprint.IsDynamicBlueprint;
            
            if (isEditable && editButton != null)
            {
                editButton.OnButtonClick += b =>
                {
                    // Un-toggling after each click makes Edit act as a push button rather than a
                    // toggle.
                    editButton.IsToggled = false;
                };
            }
            else
            {
                editButton?.Disable();
            }
            
            
            
            //Video Window Menu Button Setup
            CachedValue<VideoWindowState> currentMenuState = mapLocatable.GetOrCreateMapLocatableCachedValue<VideoWindowState>();
            // The POV button starts from the last known cached state, so reopening the menu shows
            // whether the window was open.
            bool windowOpen = currentMenuState.LastKnownValue.videoWindowOpen;
            IGenericButton videoButton = menuInstance.AddButtonToMenu("POV", videoWindowSprite, windowOpen, OnVideoButtonToggled);
            // Calling the handler directly attaches or detaches the video window observer and
            // writes the state back, stamped with this locatable's instance guid.
            OnVideoButtonToggled(windowOpen);
            videoButton.IsToggled = windowOpen;
            // External changes to the cached state drive the toggle. This subscription is removed
            // in OnMenuInstanceOnOnKill.
            currentMenuState.OnValueChanged += OnVideoWindowStateChanged;

            // The locatable's own menu items are added before the built-in ones.
            foreach ( var item in mapLocatable.GetMapLocatableComponents<IAssetMenuItem>() )
            {
                menuInstance.AddButtonToMenu(item);
            }
            
            
            // Measure, Viewshed and Track are created, registered on the locatable and added here
            // only when the locatable doesn't already hold one of that type.
            if (!mapLocatable.TryGetMapLocatableComponent<MeasureTapeAssetMenuItem>(out var measureMenuItem))
            {
                measureMenuItem = new MeasureTapeAssetMenuItem();
                mapLocatable.RegisterMapLocatableComponent(measureMenuItem);
                measureMenuItem.Init("+Measure", measureSprite, mapLocatable);
                // Only the measure item gets the tape prefab looked up in InitComponent.
                measureMenuItem.SetTapePrefab(measuringTapePrefab);
                menuInstance.AddButtonToMenu(measureMenuItem);
            }

            if (!mapLocatable.TryGetMapLocatableComponent<ViewshedAssetMenuItem>(out var viewshedMenuItem))
            {
                viewshedMenuItem = new ViewshedAssetMenuItem();
                mapLocatable.RegisterMapLocatableComponent(viewshedMenuItem);
                viewshedMenuItem.Init("Viewshed", viewshedSprite, mapLocatable);
                menuInstance.AddButtonToMenu(viewshedMenuItem);
            }

            // Radius is always added as a disabled button.
            menuInstance.AddButtonToMenu( "Radius", radiusSprite, false,null )?.Disable();
            if (!mapLocatable.TryGetMapLocatableComponent<TrackObjectAssetMenuItem>(out var trackObjectMenuItem))
            {
                trackObjectMenuItem = new TrackObjectAssetMenuItem();
                mapLocatable.RegisterMapLocatableComponent(trackObjectMenuItem);
                trackObjectMenuItem.Init("Track", focusSprite, mapLocatable);
                menuInstance.AddButtonToMenu(trackObjectMenuItem);
            }

            
            // The handler is kept in a variable so that Delete can unsubscribe that exact
            // delegate.
            IKillable.KillHandler del = OnMenuInstanceOnOnKill;
            menuInstance.OnKill += del;
            var deleteButton = menuInstance.AddButtonToMenu( "Delete", deleteSprite, initState: false,
                t =>
                {
                    // Detaching the kill handler first means a later kill of this menu plays no
                    // close sound; the delete sound plays instead.
                    menuInstance.OnKill -= del;
                    MonoBehaviourSingleton<MapLocatableManager>.Instance.DestroyMapLocatable(mapLocatable);
                    StaticAudioClipLookup.Instance.PlayClip(AudioClipType.MenuDeleted, menuInstance.transform.position);
                    
                } );
            // Devices and dynamic-blueprint locatables can't be deleted from this menu.
            if (mapLocatable is UniversalDevice || mapLocatable.baseBlueprint.IsDynamicBlueprint)
            {
                if(deleteButton != null)
                {
                    deleteButton.Disable();
                }
                
            }

            // Opening adds the menu's VideoWindow as an observer of the locatable's
            // ProgressHoverBar component, if it has one, and closing removes it. The state is then
            // read, edited and written back as a whole.
            void OnVideoButtonToggled( bool t )
            {
                if(t)
                {
                    if (mapLocatable.TryGetMapLocatableComponent<ProgressHoverBar>(out var bar))
                    {
                        bar?.AddObserver(menuInstance.VideoWindow);
                    }
                }
                else
                {
                    if ( mapLocatable.TryGetMapLocatableComponent<ProgressHoverBar>( out var bar ) )
                    {
                        bar?.RemoveObserver( menuInstance.VideoWindow );
                    }
                }
                VideoWindowState state = currentMenuState.LastKnownValue;
                state.videoWindowOpen = t;
                state.instanceGuid = mapLocatable.InstanceGuid;
                currentMenuState.LastKnownValue = state;
            }

            // Mirrors the cached state onto the POV toggle.
            void OnVideoWindowStateChanged( VideoWindowState value )
            {
                videoButton.IsToggled = value.videoWindowOpen;
            }

            void OnMenuInstanceOnOnKill( IKillable k )
            {
                currentMenuState.OnValueChanged -= OnVideoWindowStateChanged;
                
                StaticAudioClipLookup.Instance.PlayClip(AudioClipType.MenuClosed, menuInstance.transform.position);
            }
        }
    }
}
