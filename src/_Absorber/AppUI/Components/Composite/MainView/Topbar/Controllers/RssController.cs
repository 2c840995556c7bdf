/*
 * Drives an RSS popup from an IconButton. Bind locates the enclosing PopupContainer and starts an
 * async load that waits for services and collects every RssFeedService. Only after that load does
 * it enable the button and hook its click. A click builds an RssMenu from those feeds and opens
 * it. The popup closes when it loses focus, and changing an entry writes the change back to the
 * matching service. Unbind cancels a pending load, tears down the focus watcher and popup, and
 * disables the button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Components.Popup.PopupContainer;
using _Absorber.AppUI.Components.Popup.RssMenu;
using _Absorber.AppUI.Utility;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.Services.Provider;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;
using Ulink.Runtime;
using ZLogger;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.AppUI.Components.Composite.MainView.Topbar.Controllers
{
    [AbsLog]
    public class RssController : IUlinkController
    {
        #region Logging
        /// <summary>
        /// Resets the cached logger at subsystem registration, only if one was already created, so
        /// the next access builds a new one.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (!_loggerLazy.IsValueCreated)
                return;
            _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<RssController>());
        }
        
        static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<RssController>());
        static ILogger Logger => _loggerLazy.Value;
        #endregion
        
        CancellationTokenSource _cancelServiceLookup;
        PopupContainer _popupContainer;
        /// <summary>
        /// LoadRssFeeds fills this list, and both menu creation and OnEntryStatusChanged look up
        /// services here.
        /// </summary>
        readonly List<RssFeedService> _rssServices = new();
        IconButton _rssButton;
        
        PopupHandle<RssMenu> _menuHandle;
        RssMenu _menu;
        /// <summary>
        /// Watches focus on the open menu. It is non-null only while a menu is open and subscribed.
        /// </summary>
        FocusProperty _handleFocusProperty;

        public bool RuntimeOnly { get; }  
        
        public void OnSerialize(VisualElement element)
        {
            if (element is IconButton iconButton)
            {
                _rssButton = iconButton;
                return;
            }

             Logger.ZLogError($"Attempted to attach controller to a mismatched element - please make sure it is attached to an IconButton");
        }
        
       
        public void Bind()
        {
            if(_rssButton is null)
                return;

            _popupContainer = PopupContainer.GetParentPopupContainer(_rssButton);
            if(_popupContainer is null)
                return;

            // The click handler is attached by LoadRssFeeds after loading, not here, so the button
            // stays inert until the feeds are known.
            _cancelServiceLookup = new();
            LoadRssFeeds(_cancelServiceLookup.Token).Forget();
        }

        public void Unbind()
        {
            _cancelServiceLookup?.Cancel();
            _cancelServiceLookup = null;
            
            if (_handleFocusProperty is not null)
            {
                _handleFocusProperty.FocusChanged -= OnHandleFocusChanged;
                _handleFocusProperty = null;
            }

            _menuHandle?.Dispose();
            _menuHandle = null;
            _popupContainer = null;
            // Button cleanup comes last so that the cancellation and popup teardown above still
            // run when no button was captured. Removing a click handler that the load never added
            // has no effect on the event.
            if (_rssButton is null)
                return;
            
            _rssButton.SetEnabled(false);
            _rssButton.clicked -= OnButtonClicked;
        }

        void OnButtonClicked()
        {
            if (_menuHandle is not null)
            {
                // A click while the menu is open is ignored rather than toggling it. Closing
                // happens through focus loss.
                return;
            }

            if(_popupContainer is null)
                return;
                        
            _menu = new()
            {
                RssFeedList = _rssServices
                    .Select(feed => new RssMenuEntryData().ApplyDataValue(feed))
                    .ToList()
            };
            
            _menu.OnEntryStatusChanged += OnEntryStatusChanged;

            _menuHandle = _popupContainer.CreateHandle(_menu);
            if (_menuHandle is not null)
            {
                _menuHandle.OnClosed += (handle, _) =>
                {
                    if (ReferenceEquals(_menuHandle, handle))
                        _menuHandle = null;
                };

                // A new focus watcher is created per menu, so losing focus on this menu closes
                // this popup.
                _handleFocusProperty = new FocusProperty(true, _menu);
                _menuHandle.OpenPopup(_rssButton?.worldBound ?? default, true);

                _handleFocusProperty.FocusChanged += OnHandleFocusChanged;
            }
        }

        void OnHandleFocusChanged(bool focused)
        {
            // Only focus loss matters. The handler unsubscribes itself so it acts once per menu,
            // then closes the popup and clears the handle.
            if (focused)
                return;

            if (_handleFocusProperty is not null)
                _handleFocusProperty.FocusChanged -= OnHandleFocusChanged;
                
            _handleFocusProperty = null;
            _menuHandle?.ClosePopup();
            _menuHandle = null;
        }

        void OnEntryStatusChanged(RssMenuEntryData data)
        {
            // Matches on service name. List.Find returns the first match, or null when no service
            // has that name.
            data.ApplyUIValue(_rssServices.Find(service => service.Definition.ServiceName == data.Name));
        }
        async UniTaskVoid LoadRssFeeds(CancellationToken cancel)
        {
            if (_rssButton is null)
                return;

            await ServicesLoader.AwaitServicesLoaded(cancel);
            // Clearing before refilling means a repeated Bind replaces the list instead of
            // appending duplicates.
            _rssServices.Clear();
            foreach (var service in ServiceLocator.GetByType<RssFeedDefinition>(null))
                if (service is RssFeedService feed)
                    _rssServices.Add(feed);

            _rssButton.SetEnabled(true);
            _rssButton.clicked += OnButtonClicked;
        }
    }
}
