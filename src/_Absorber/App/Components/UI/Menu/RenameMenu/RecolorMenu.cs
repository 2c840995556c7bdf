/*
 * Opens on a UI event whose data is a map locatable, previews the color picker's color on that
 * locatable, and ends either keeping that color or writing back the color it started with. The
 * target and its starting color are held from the request until submit or cancel. Both submit and
 * cancel release the target and raise the event that closes the menu. If the held target is
 * killed, the cancel path runs.
 */
using _Absorber.App.Components.UI.Menu.DrawingMenu;
using _Absorber.App.Utility;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.RenameMenu
{
    [AbsLog]
    public class RecolorMenu : MonoBehaviour
    {
        /// <summary>
        /// Locatable being edited; null when no session is open. Its OnKill handler stays attached
        /// only while it is held here.
        /// </summary>
        private UniversalMapLocatable _targetLocatable;
        [SerializeField] private float defaultSaturation = 0.75f;
        [SerializeField] private float defaultBrightness = 1f;
        [SerializeField] private DrawingMenu.ColorPicker colorPicker;
        /// <summary>
        /// Color the target had when the request arrived; cancel writes it back to undo previews.
        /// It is reset to Color.clear when a session ends.
        /// </summary>
        private Color _initColor;
        private static TooltipDetailLookUp _tooltableLookup;
        
        
        public void Awake()
        {
            AbsorberUIEventHandler.Instance
                .SubscribeToEvent(EventUIType.ACTIVATE_RECOLOR_MENU, OnRecolorRequest, 
                    false);
            colorPicker.Saturation = defaultSaturation;
            colorPicker.Brightness = defaultBrightness;

        }
        
        public void OnDestroy() 
        {
            AbsorberUIEventHandler.Instance
                .UnsubscribeToEvent(EventUIType.ACTIVATE_RECOLOR_MENU, OnRecolorRequest);
        }
        
        private void OnRecolorRequest(AbsorberUIEventData data) 
        {
            // Only local requests open the menu, and the payload must be the locatable to recolor.
            if (data.IsNetworkEvent) return;
            if (data.Data is not UniversalMapLocatable target) return;

            // Closing and then reopening resets the menu's visibility. This handler listens to the
            // same event type, so if these calls reach it again, the checks above end them unless
            // their data is a locatable.
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.ACTIVATE_RECOLOR_MENU, false);
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.ACTIVATE_RECOLOR_MENU, true);

            // Detach from the previous target first, so its later death cannot cancel this new
            // session.
            if (_targetLocatable != null) _targetLocatable.OnKill -= OnKill;

            _targetLocatable = target;
            _targetLocatable.OnKill += OnKill;
            var color = target.LocatableProperties?.GetValueOfProperty<MapLocatableColorProperty>()?.Color;
            _initColor = color ?? Color.clear;

            if (_initColor == Color.clear)
            {
                _initColor = GetDefaultColor();
            }
           
            // Only the hue is taken from the stored color; saturation and brightness go back to
            // the serialized defaults. For example, a stored red (1,0,0) gives hue 0, and a stored
            // green (0,1,0) gives hue 1/3.
            Color.RGBToHSV(_initColor, out var hue, out var s, out var v);
            colorPicker.Hue = hue;
            colorPicker.Saturation = defaultSaturation;
            colorPicker.Brightness = defaultBrightness;
            
        }

        public void OnRecolorPreview()
        {

            // With no target there is nothing to preview, so the menu hides its own GameObject.
            if (_targetLocatable == null)
            {
                gameObject.SetActive(false);
                return;
            }
            
            var mapLocatablecolorProperty = new MapLocatableColorProperty
            {
                Color = colorPicker.Color
            };
            
            _targetLocatable.LocatableProperties.UpdateValueOfProperty(mapLocatablecolorProperty);
        }

        public void OnRecolorSubmit()
        { 
            if (_targetLocatable != null) OnRecolorPreview();
            
            var mapLocatablecolorProperty = new MapLocatableColorProperty
            {
                Color = colorPicker.Color
            };
            
            if (_targetLocatable != null)
                _targetLocatable.LocatableProperties.UpdateValueOfProperty(mapLocatablecolorProperty);
            
            _initColor = Color.clear;
            if (_targetLocatable != null) _targetLocatable.OnKill -= OnKill;
            _targetLocatable = null;
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.ACTIVATE_RECOLOR_MENU, false);
        }

        public void OnRecolorCancel()
        {

            // The picker is set back to the starting hue, and the starting color is written over
            // any previewed color. When the target had no color, Color.clear is what gets written.
            Color.RGBToHSV(_initColor, out var hue, out var s, out var v);
            colorPicker.Hue = hue;
            colorPicker.Saturation = defaultSaturation;
            colorPicker.Brightness = defaultBrightness;

            var mapLocatablecolorProperty = new MapLocatableColorProperty
            {
                Color = _initColor
            };
            
            if (_targetLocatable != null)
                _targetLocatable.LocatableProperties.UpdateValueOfProperty(mapLocatablecolorProperty);
            
            _initColor = Color.clear;
            if (_targetLocatable != null) _targetLocatable.OnKill -= OnKill;
            _targetLocatable = null;
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.ACTIVATE_RECOLOR_MENU, false);
        }
        
        private Color GetDefaultColor()
        {
            return Color.clear;
        }

        /// <summary>
        /// Raised by the held target. Cancelling restores its starting color and drops the
        /// reference to it.
        /// </summary>
        private void OnKill(IKillable killable)
        {
            OnRecolorCancel();
        }
        
        private static System.Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<RecolorMenu>());
        private static ILogger Logger => _loggerLazy.Value;

        // In case of domain reloads, we need to reset the cached loggers.
        // This will cause them to be lazily re-initialized.
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Only a logger that was already created is replaced; an untouched Lazy still builds
            // one on first use.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<RecolorMenu>());
            }
        }
    }
}
