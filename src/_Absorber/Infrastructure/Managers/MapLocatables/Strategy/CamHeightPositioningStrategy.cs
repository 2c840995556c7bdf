/*
 * Positions a map locatable with two pooled transforms, a backing transform and a surface
 * transform. Both are handed to an AltLockingJobWrapper together with the current location.
 * Whenever the location changes, and again every five to five and a half seconds once the map
 * first loads, the relative altitude is recomputed a frame later. It is the distance between the
 * two transforms converted to real-world meters, and it is negative when the backing transform
 * sits below the surface. Dispose stops the job wrapper, cancels pending work and returns both
 * transforms to the pool.
 */
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Jobs.Utils.JobWrappers;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.MapLocatables.Strategy.Abstract;
using Cysharp.Threading.Tasks;
using Microsoft.Geospatial;
using Microsoft.Maps.Unity;
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using ZLogger;
using CoreLogger = _Absorber.Core.Extensions.Logging.ZLog;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Strategy
{
	/// <summary>
	/// Uses camera height to represent position. Each unity unit is a set real world measurement (meters) and
	/// the number of unity units from the camera to plane is the defined location.
	/// </summary>
	[AbsLog]
	public class CamHeightPositioningStrategy : PositioningStrategy
	{
		private readonly Transform _backingTransform;
		private readonly Transform _surfaceTransform;
		private readonly AltLockingJobWrapper _jobWrapper;

		private readonly CancellationTokenSource _disposeSource;
		/// <summary>
		/// This stays null until the first successful calculation, and until then CalcRelAlt falls
		/// back to the base calculation.
		/// </summary>
		private float? _currentRelAlt;

		private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => CoreLogger.GetLogger<CamHeightPositioningStrategy>());

		private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		private static void OnRuntimeInitializeOnLoadMethod()
		{
			if (_loggerLazy.IsValueCreated)
			{
				_loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => CoreLogger.GetLogger<CamHeightPositioningStrategy>());
			}
		}

		/// <summary>
		/// One pool is shared by every instance of this strategy.
		/// </summary>
		private static readonly Lazy<MonoBehaviourPool> GoPoolLazy = new(() => new MonoBehaviourPool(100, true, null, "CamHeightPositioningStrategyTransforms"));
		private static MonoBehaviourPool goPool => GoPoolLazy.Value;

		/// <summary>
		/// Only the y coordinates are compared.
		/// </summary>
		public override bool IsBelowGround => _backingTransform.position.y < _surfaceTransform.position.y;
		public override bool IsInitialized => ActiveMap.IsValidAndLoaded;
		public CamHeightPositioningStrategy(IMapLocatable owner, NetworkLocation initialLocation) : base(owner, initialLocation)
		{
			GameObject backingGo = goPool.Get();
			this._backingTransform = backingGo.transform;
		
			GameObject surfaceGo = goPool.Get();
			this._surfaceTransform = surfaceGo.transform;
		
			this._jobWrapper = new AltLockingJobWrapper(owner.Owner, new Core.Jobs.Structs.AltLockingJobElement
			{
				RealTransform = this._backingTransform,
				VisualsTransform = this._surfaceTransform,
				Location = initialLocation
			});

			// The token is cancelled either by Dispose or when the owner is destroyed, which ends
			// both async loops.
			_disposeSource = CancellationTokenSource.CreateLinkedTokenSource(owner.Owner.GetCancellationTokenOnDestroy());
			AwaitFirstLoad(_disposeSource.Token).Forget();
		}

		public override void Dispose()
		{
			_jobWrapper.Dispose();
			_disposeSource.Cancel();
			// These null checks use Unity's overloaded null, which covers pooled objects that have
			// already been destroyed.
			if (_backingTransform != null)
			{
				goPool.Release(_backingTransform.gameObject);
			}

			if (_surfaceTransform != null)
			{
				goPool.Release(_surfaceTransform.gameObject);
			}
		}

		public override Transform GetBackingTransform()
		{
			return this._backingTransform;
		}

		public override NetworkLocation GetLocation()
		{
			return this.CurrentLocation;
		}
		
		public override Vector3 GetLocationWorld()
		{
			return this._backingTransform.position;
		}

		public override Transform GetSurfaceBackingTransform()
		{
			return this._surfaceTransform;
		}

		public override void UpdateStrategy(NetworkLocation location)
		{
			// An unchanged location returns early, so no altitude recalculation is started.
			if (CurrentLocation == location)
				return;

			//updates location
			this.CurrentLocation = location;
			LocationChanged();
		}
		public override void UpdateStrategy(Vector3 position)
		{
			// Unity's Vector3 == is approximate, so positions within a tiny tolerance count as
			// unchanged. The new location comes from the map renderer converting the world point
			// to latitude, longitude and altitude.
			if (this._backingTransform.position == position)
				return; // no update needed

			CurrentLocation = ActiveMap.Renderer.TransformWorldPointToLatLonAlt(position);
			this.LocationChanged();
		}

		protected override double CalcRelAlt()
		{
			return this._currentRelAlt ?? base.CalcRelAlt();
		}

		private async UniTaskVoid CalcRelAltAsync(CancellationToken token)
		{
			// Waiting one frame gives the job wrapper time to move both transforms to the new
			// location.
			await UniTask.DelayFrame(1, cancellationToken: token); // wait for next frame to allow transforms to update
			if (token.IsCancellationRequested) return;
			Vector3 worldPos = this._backingTransform.position;
			if (_backingTransform == null || _surfaceTransform == null) //null check
			{
				return;
			}

			// Negative infinity means the height provider is not configured, and positive infinity
			// means the camera has not rendered yet.
			float unityHeightAsAlt = ScriptableObjectSingleton<CamHeightData>.Instance.WorldPosToAltPos(worldPos).x;
			if (unityHeightAsAlt == float.NegativeInfinity)
			{
				Logger.ZLogWarning($"Cam Height Provider not setup!");
				return;
			}
			if (unityHeightAsAlt == float.PositiveInfinity)
			{
				// Camera hasn't rendered yet!
				_surfaceTransform.position = _backingTransform.position;
				return;
			}
			
			// This is the real-world length of one Unity unit. A negative value means it is not
			// ready, and the previous cached altitude is kept.
			float unityToRealWorldMeters = MonoBehaviourSingleton<LocationMapService>.Instance.UnityMetersToRealWorldMeters(1);
			if (unityToRealWorldMeters < 0)
			{
				//RealWorldUnitMeters hasn't rendered yet!
				return;
			}
		
			//Update RelAlt
			float relAlt = Vector3.Distance(_backingTransform.position, _surfaceTransform.position);
			if (this.IsBelowGround)
			{
				relAlt *= -1;
			}

			relAlt *= unityToRealWorldMeters;

			this._currentRelAlt = relAlt;
		}
		
		private void LocationChanged()
		{
			// The job wrapper receives the new location before the altitude is recomputed.
			this._jobWrapper.Location = this.CurrentLocation;
			CalcRelAltAsync(this._disposeSource.Token).Forget();
		}

		private async UniTaskVoid AwaitFirstLoad(CancellationToken token)
		{
			// Cancellation is suppressed so the wait simply returns, and the token is checked on
			// the next line.
			await UniTask.WaitUntil(() => ActiveMap.IsValidAndLoaded, cancellationToken: token).SuppressCancellationThrow();
			if(token.IsCancellationRequested)return;
			CalcRelAltAsync(token).Forget();
			
			while(!token.IsCancellationRequested)
			{
				// The random 0 to 500 ms spreads instances apart. Passing true ignores time scale,
				// so pausing the game does not stretch the interval.
				await UniTask.Delay(5000 + (int)(UnityEngine.Random.value * 500), true, PlayerLoopTiming.LastEarlyUpdate, token).SuppressCancellationThrow();
				if (token.IsCancellationRequested) return;
				CalcRelAltAsync(token).Forget();
			}
		}
	}
}
