/*
 * Runs a cleanup callback when an object ends: a GameObject through a DestroyNotifier component,
 * or a network behaviour through a DespawnNotifier tied to its despawn token. Every path ends in
 * the INotifyOnDestroy overload, which subscribes to Disposed. A null target runs cleanup at once
 * and then throws. Cleanup is skipped once the application has started quitting.
 */
using _Absorber.Core.Extensions.TransformUtility;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.Notifier;
using _Absorber.Infrastructure.Notifier;
using System;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace _Absorber.Infrastructure.Extensions.BindableDestroy
{
	public static class BindableDestroyExtensions
	{
		/// <summary>
		/// Set once when Application.quitting fires, and never cleared.
		/// </summary>
		private static bool _isQuitting;

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
		private static void RegisterOnQuit()
		{
			Application.quitting += () => _isQuitting = true;
		}
		public static T BindTo<T>(this T self, GameObject obj, Action cleanup = null)
		{
			if (obj == null)
			{
				cleanup?.Invoke();
				throw new ArgumentNullException(nameof(obj), "obj is null, cleanup was called");
			}

			var notifier = obj.GetOrAddComponent<DestroyNotifier>();
			return self.BindTo(notifier, cleanup);
		}
		
		public static T BindToSelfDestroy<T>(this T self, Action cleanup)
			where T : Component
		{
			var notifier = self.gameObject.GetOrAddComponent<DestroyNotifier>();
			return self.BindTo(notifier, cleanup);
		}
		
		public static GameObject BindToSelfDestroy(this GameObject self, Action cleanup)
		{
			var notifier = self.GetOrAddComponent<DestroyNotifier>();
			return self.BindTo(notifier, cleanup);
		}

		public static T BindTo<T>(this T self, AbsNetworkBehaviour obj, Action cleanup = null)
		{
			if (obj == null)
			{
				cleanup?.Invoke();
				throw new ArgumentNullException(nameof(obj), "obj is null, cleanup was called");
			}

			// An existing DespawnNotifier is reused, so the despawn token is registered only when
			// the notifier is first added.
			if (!obj.TryGetComponent<DespawnNotifier>(out var notifier))
			{
				notifier = obj.gameObject.AddComponent<DespawnNotifier>();
				notifier.RegisterToken(obj.GetCancellationTokenOnDespawn());
			}

			return self.BindTo(notifier, cleanup);
		}

		public static T BindTo<T>(this T self, INotifyOnDestroy notifier, Action cleanup = null)
		{
			// This pattern is a plain reference null check and does not use Unity's overloaded
			// equality.
			if (notifier is not { } iNotifyOnDestroy)
			{
				cleanup?.Invoke();
				throw new ArgumentNullException(nameof(notifier), "notifier is null, cleanup was called");
			}

			iNotifyOnDestroy.Disposed += biDisposableHandler;
			return self;
			// The handler removes itself after it runs, so each binding fires at most once. While
			// quitting, it returns before unsubscribing.
			void biDisposableHandler()
			{
				if (_isQuitting) return;
				cleanup?.Invoke();
				iNotifyOnDestroy.Disposed -= biDisposableHandler;
			}
		}
	}
}
