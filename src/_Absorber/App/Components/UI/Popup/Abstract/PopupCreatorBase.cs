/*
 * Base for the component that turns popup signals into popup views. While it is enabled, it
 * listens on the Popup Open, Close and CloseAll streams and forwards open requests to the
 * subclass's CreatePopup. Popups are closed by looking up their IPopupData in ActivePopups and
 * calling Close on the mapped PopupBase. Nothing in this class adds entries to ActivePopups, so
 * close requests only reach popups that a subclass has registered. Destroying the creator closes
 * every popup it still tracks.
 */
using System.Collections.Generic;
using _Absorber.App.Utility.Events;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Popup;
using Doozy.Runtime.Signals;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Plugins.Doozy.Runtime.SignalUtility;
using UnityEngine;
using IPopupData = _Absorber.Core.Popup.Abstract.IPopupData;

namespace _Absorber.App.Components.UI.Popup.Abstract
{
    [RequireComponent(typeof(AbsorberUIEventTrigger))]
    [AbsLogAttribute("")]
    public abstract class PopupCreatorBase : MonoBehaviour
    {
        protected const PopupDuration DefaultPopupDuration = PopupDuration.Short;

        protected readonly Dictionary<IPopupData, PopupBase> ActivePopups = new Dictionary<IPopupData, PopupBase>();
        /// <summary>
        /// Each processor is bound to one stream id; Open and Close deliver an IPopupData, while
        /// CloseAll carries no data and only raises PingReceived.
        /// </summary>
        private readonly   SignalProcessor<StreamId.Popup, IPopupData>  _openRequest   = new SignalProcessor<StreamId.Popup, IPopupData>(StreamId.Popup.Open);
        private readonly   SignalProcessor<StreamId.Popup, IPopupData>  _closeRequest  = new SignalProcessor<StreamId.Popup, IPopupData>(StreamId.Popup.Close);
        private readonly   SignalProcessor<StreamId.Popup>              _closeAllPopups = new SignalProcessor<StreamId.Popup>(StreamId.Popup.CloseAll);

        private static System.Lazy<ILogger> _loggerLazy = new System.Lazy<ILogger>(() => ZLog.GetLogger<PopupCreatorBase>());

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at subsystem registration before the first scene loads. If the logger was already
        /// built in an earlier play session whose statics survived, a new Lazy is installed so that
        /// the next access creates a fresh logger.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new System.Lazy<ILogger>(() => ZLog.GetLogger<PopupCreatorBase>());
            }
        }

        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
            _openRequest.DataReceived  += OnOpenRequest;
            _closeRequest.DataReceived += OnCloseRequest;
            _closeAllPopups.PingReceived += OnCloseAll;
        }

        /// <summary>
        /// Mirrors OnEnable exactly; without it, a disabled creator would keep receiving open and
        /// close signals.
        /// </summary>
        protected virtual void OnDisable()
        {
            _openRequest.DataReceived  -= OnOpenRequest;
            _closeRequest.DataReceived -= OnCloseRequest;
            _closeAllPopups.PingReceived -= OnCloseAll;
        }

        protected virtual void OnDestroy()
        {
            CloseAll();
        }

        protected virtual void OnCloseAll()
        {
            CloseAll();
        }

        protected virtual void CloseAll()
        {
            foreach (IPopupData popupData in ActivePopups.Keys)
            {
                TryClosePopup(popupData);
            }
        }

        protected virtual void ClosePopup(PopupBase popup)
        {
            popup.Close();
        }

        protected virtual void OnCloseRequest(IPopupData data)
        {
            if (!TryClosePopup(data))
            {
                // A close request for data that is not a key in ActivePopups does nothing except
                // log this warning.
                Logger.Warning(this, $"Tried to close a popup but it wasn't open {data}");
            }
        }

        /// <summary>
        /// The lookup uses the IPopupData as a dictionary key, so the close request must carry data
        /// equal to the data the popup was registered with.
        /// </summary>
        protected virtual bool TryClosePopup(IPopupData data)
        {
            if (!ActivePopups.TryGetValue(data, out PopupBase popup))
                return false;

            ClosePopup(popup);

            return true;
        }

        protected virtual void OnOpenRequest(IPopupData data)
        {
            CreatePopup(data);
        }

        protected abstract void CreatePopup(IPopupData data);
    }
}
