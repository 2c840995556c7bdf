/*
 * Shows an online or offline icon with a tooltip inside a host element, driven by the
 * ApplicationSettingsManager's online status. The two dictionaries give each status the icon style
 * and tooltip text the FeedbackIcon shows. OnSerialize stores the host, Bind builds and adds the
 * icon and subscribes to status changes, and Unbind removes the icon and unsubscribes. The status
 * handler writes to the icon built by Bind.
 */
using System;
using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Feedback;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.Topbar
{
	[AbsLog(""), UsedImplicitly]
	public class InternetIndicatorController : IUlinkController
	{
		/// <summary>
		/// Only Connected and Disconnected have entries, for both the icon style and the tooltip.
		/// </summary>
		private readonly Dictionary<ApplicationSettingsManager.OnlineStatus, StyleEntry> _iconMapping = new()
		{
			{ ApplicationSettingsManager.OnlineStatus.Connected, Sprite_Feedback.FeedbackOnline },
			{ ApplicationSettingsManager.OnlineStatus.Disconnected, Sprite_Feedback.FeedbackOffline }
		};

		private readonly Dictionary<ApplicationSettingsManager.OnlineStatus, LocalizedString> _tooltipMapping = new()
		{
			{ ApplicationSettingsManager.OnlineStatus.Connected, Locale_Labels.ConnectedIndicator },
			{ ApplicationSettingsManager.OnlineStatus.Disconnected, Locale_Labels.DisconnectedIndicator }
		};

		private VisualElement _element;
		private FeedbackIcon<ApplicationSettingsManager.OnlineStatus> _icon;

		/// <summary>
		/// The logger is fetched from ZLog on first use of Logger.
		/// </summary>
		private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<InternetIndicatorController>);

		#region Properties

		/// <summary>
		/// Fixed to false.
		/// </summary>
		public bool RuntimeOnly => false;

		private static ILogger Logger => _loggerLazy.Value;

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
		static void OnRuntimeInitializeOnLoadMethod()
		{
			// Runs once at startup after the first scene loads; a logger already created is
			// dropped so the next access fetches a new one.
			if (_loggerLazy.IsValueCreated)
			{
				_loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<InternetIndicatorController>);
			}
		}

		#endregion

		#region Lifecycle

		public void OnSerialize(VisualElement element) { _element = element; }

		/// <summary>
		/// A new icon is created on every Bind, starting at the settings manager's current status
		/// (Offline when there is none) until the next status event.
		/// </summary>
		public void Bind()
		{
			_icon = new FeedbackIcon<ApplicationSettingsManager.OnlineStatus>(_iconMapping, Locale_TooltipText.InternetIndicator, _tooltipMapping) { State = MonoBehaviourSingleton<ApplicationSettingsManager>.IsBuilt ? MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.CurrentOnlineStatus : ApplicationSettingsManager.OnlineStatus.Disconnected };
			// The icon goes into the element stored by OnSerialize, which must have run first.
			_element.Add(_icon);

			// Subscribe to start/stop indicator
			if (MonoBehaviourSingleton<ApplicationSettingsManager>.IsBuilt) MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.OnlineStatusChange += OnOnlineStatusChanged;
		}

		public void Unbind()
		{
			// Unsubscribe start/stop
			_element.Remove(_icon);
			// The icon is not kept; the next Bind builds a new one.
			_icon = null;

			// If the manager was not built at Bind either, there is no subscription to remove.
			if (MonoBehaviourSingleton<ApplicationSettingsManager>.IsBuilt) MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.OnlineStatusChange -= OnOnlineStatusChanged;
		}

		#endregion


		/// <summary>
		/// Only reached while subscribed, between Bind and Unbind, when _icon is set.
		/// </summary>
		private void OnOnlineStatusChanged(ApplicationSettingsManager.OnlineStatus status) { _icon.State = status; }
	}
}
