/*
 * Waits until all services have loaded, then subscribes to every RSS feed service and starts its
 * requests. Each item received is logged and shown as a long notification popup whose detail page
 * carries the item's name, content, link, time and text direction. The logger is created lazily
 * and reset by a runtime-initialization hook.
 */
using System;
using System.Threading;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.RssFeed;
using _Absorber.Infrastructure.Services.Provider;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using ZLogger;
using _Absorber.Core.Popup;
using _Absorber.Infrastructure.Popup;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.App.RssFeed
{
    [AbsLog]
    public class RssFeedManager : MonoBehaviour
    {
        /// <summary>
        /// The logger is only fetched on first use through the Logger property.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new (() => ZLog.GetLogger<RssFeedManager>());

        private void Start()
        {
            StartAsync().Forget();
        }

        private async UniTaskVoid StartAsync()
        {
            // Service lookup before this point could miss feeds that are not registered yet.
            await ServicesLoader.AwaitServicesLoaded(CancellationToken.None);

            var services = ServiceLocator.GetByType<RssFeedDefinition>();
            foreach (IService<RssFeedDefinition> service in services)
            {
                // Only RssFeedService instances are subscribed and started; other services of this
                // definition type are skipped.
                if (service is RssFeedService rssFeedService)
                {
                    rssFeedService.DataReceived += OnFeedDataReceived;
                    rssFeedService.StartFeedRequests();
                }
            }
        }

        private void OnFeedDataReceived(RssData data)
        {
            // The prefix is the local time as hours and minutes, followed by the feed name and
            // content.
            string nativeMessage = $"[{DateTime.Now:HH:mm}] {data.Name}: {data.Content}";
            var text = Locale_Notifications.NotificationMessage.WithArguments(nativeMessage);
            
            // An unrecognised language name makes GetCultureInfo throw, which ends this handler
            // before the log and the popup.
            var popup = new NotificationPopup()
                .SetContent(text)

                // For The detail page
                .SetDetailedData(
                    new DetailedNotificationPopupData
                    {
                        DynamicTitle = data.Name,
                        NotificationTime = DateTime.Now,
                        DynamicMessage = data.Content,
                        Timeout = NotificationHandleTimeout.RemoveWhenOpened,
                        Link = data.link,
                        IsLtr = !System.Globalization.CultureInfo.GetCultureInfo(data.Language).TextInfo.IsRightToLeft
                    });
            
            

            Logger.ZLogTrace($"[RSSFeed] {nativeMessage}");
            popup.SetDuration(PopupDuration.Long).Show();
        }

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // The static Lazy can outlive a play session, so one that already holds a logger is
            // replaced so the next use fetches a new one.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<RssFeedManager>());
            }
        }
    }
}
