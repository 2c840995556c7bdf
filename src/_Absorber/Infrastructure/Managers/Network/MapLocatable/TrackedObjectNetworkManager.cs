/*
 * Holds one shared follow target for the map as a networked object reference that only the server
 * writes. Any peer asks the server to set or clear the target through RPCs. The server then
 * subscribes to the target's kill event and runs a per-frame loop that recentres the active map on
 * the target while it holds map ownership. Every peer reacts to changes of the reference by
 * attaching a track indicator to the target through update jobs, or by hiding it. Two cancellation
 * sources keep the server's tracking loop apart from each peer's indicator setup, so a newer
 * target cancels the work still pending for the older one.
 */
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Network;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks;
using JobIt.Runtime.Impl.JobScheduler;
using Unity.Netcode;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.Network.MapLocatable
{
  [AbsLog]
  public class TrackedObjectNetworkManager : AbsorberNetworkSingleton<TrackedObjectNetworkManager>
  {
    [SerializeField] private GameObject _trackIndicator;
    [SerializeField] private Vector3 _indicatorOffset = new(0, .01f, 0);
    [SerializeField] private float _scaleFactor = 3f;

    private CancellationTokenSource _trackObjectCancellationSource;
    private CancellationTokenSource _updateFollowTargetSource;
    private GameObject _trackIndicatorInstance;

    private readonly NetworkVariable<NetworkObjectReference> _activeFollowTarget = new();

    private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<TrackedObjectNetworkManager>());
    private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

    public bool HasCurrentFollowTarget
    {
      get
      {
        // An id of 0 means "no target"; the default reference, written when a target is cleared,
        // has this id.
        return _activeFollowTarget.Value.NetworkObjectId != 0;
      }
    }

    public System.Action OnFollowTargetUpdated { get; set; }

    public override void OnNetworkSpawn()
    {
      base.OnNetworkSpawn();

      _activeFollowTarget.OnValueChanged += OnFollowTargetChanged;

      if (_trackIndicatorInstance == null)
      {
        _trackIndicatorInstance = Instantiate(_trackIndicator);
      }

      // The indicator starts hidden and becomes visible only after a target resolves and is fully
      // built.
      DisableTrackIndicator(default);
      NetworkObjectReference initValue = _activeFollowTarget.Value;

      // A peer that joins while a target is already set gets no OnValueChanged for that initial
      // value, so it starts the indicator setup here.
      if (initValue.NetworkObjectId == 0)
      {
        return;
      }

      _updateFollowTargetSource?.Cancel();

      _updateFollowTargetSource = new();
      UpdateFollowTargetIndicator(_activeFollowTarget.Value, _updateFollowTargetSource.Token);
    }

    public override void OnNetworkDespawn()
    {
      _activeFollowTarget.OnValueChanged -= OnFollowTargetChanged;
      base.OnNetworkDespawn();
    }

    public bool IsCurrentFollowTarget(NetworkObject obj)
    {
      // Compares ids only, so with no target set this is true only for an object whose id is 0.
      return _activeFollowTarget.Value.NetworkObjectId == obj.NetworkObjectId;
    }

    public void RegisterFollowTarget(UniversalMapLocatable owner)
    {
      // A locatable without a NetworkObject cannot be referenced over the network and is ignored
      // without any log.
      if (!owner.TryGetComponent(out NetworkObject netObj))
      {
        return;
      }

      RegisterFollowTarget_Rpc(netObj);
    }

    public void UnregisterFollowTarget(UniversalMapLocatable owner)
    {
      if (!owner.TryGetComponent(out NetworkObject netObj))
      {
        return;
      }

      UnregisterFollowTarget_Rpc(netObj);
    }

    public void UnregisterCurrentFollowTarget()
    {
      if (!HasCurrentFollowTarget)
      {
        return;
      }

      UnregisterFollowTarget_Rpc(_activeFollowTarget.Value);
    }

    [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
    private void RegisterFollowTarget_Rpc(NetworkObjectReference owner)
    {
      // Must remain first call!
      if (NetworkManager is not { IsListening: true })
      {
        Debug.LogError("Rpc methods can only be invoked after starting the NetworkManager!");
        return;
      }

      if (!owner.TryGet(out NetworkObject netObj)
          || !netObj.TryGetComponent(out UniversalMapLocatable locatable))
      {
        Logger.Error(this, "Got an invalid network object as reference for follow target!");
        return;
      }

      // Must run before the variable is overwritten, because DetachKillHandler finds the previous
      // target through the current value.
      DetachKillHandler();
      _activeFollowTarget.Value = owner;
      // Cancelling the old loop fires its token registration, which returns map ownership before
      // the new loop requests it again.
      _trackObjectCancellationSource?.Cancel();
      _trackObjectCancellationSource?.Dispose();
      _trackObjectCancellationSource = new();
      locatable.OnKill += LocatableOnOnKill;

      TrackObjectPosition(_trackObjectCancellationSource.Token, locatable).Forget();
    }

    private async UniTask TrackObjectPosition(CancellationToken token, UniversalMapLocatable locatable)
    {
      ActiveMap.NetworkOwnershipManager.RequestOwnership(this, true);
      token.Register(() => ActiveMap.NetworkOwnershipManager.ReturnOwnership(this));
      // The zoom is read once, so following keeps the zoom level that was active when tracking
      // started.
      var initZoom = ActiveMap.Current.GetZoomLevel();

      while (!token.IsCancellationRequested)
      {
        await UniTask.DelayFrame(1, PlayerLoopTiming.PostLateUpdate, token);

        if (token.IsCancellationRequested)
        {
          break;
        }

        Vector2 coords = ActiveMap.Current.GetPosition();

        // Compares as floats, with x as longitude and y as latitude, and starts a smooth move only
        // when the map centre differs from the target.
        if (!Mathf.Approximately((float)locatable.MapCoords.Longitude, coords.x) ||
            !Mathf.Approximately((float)locatable.MapCoords.Latitude, coords.y))
        {
          ActiveMap.Current.SetMapStateSmooth(
            locatable.MapCoords.Latitude,
            locatable.MapCoords.Longitude,
            initZoom,
            1f,
            -1,
            token).Forget();
        }
      }

      // Ownership is also returned by the token registration; this call covers a loop that ends
      // while the server still holds super ownership.
      if (ActiveMap.NetworkOwnershipManager.HasServerSuperOwnership)
      {
        ActiveMap.NetworkOwnershipManager.ReturnOwnership(this);
      }
    }

    [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = false)]
    private void UnregisterFollowTarget_Rpc(NetworkObjectReference owner)
    {
      // Must remain first call!
      if (NetworkManager is not { IsListening: true })
      {
        Debug.LogError("Rpc methods can only be invoked after starting the NetworkManager!");
        return;
      }

      // Any valid locatable reference clears the current target, even one that is not the current
      // target.
      if (!HasCurrentFollowTarget)
      {
        return;
      }

      if (!owner.TryGet(out NetworkObject netObj)
          || !netObj.TryGetComponent(out UniversalMapLocatable _))
      {
        Logger.Error(this, "Got an invalid network object as reference for un-registering follow target!");
        return;
      }

      UnregisterFollowTarget_NetLogic();
    }

    private void OnFollowTargetChanged(NetworkObjectReference previousvalue, NetworkObjectReference newvalue)
    {
      OnFollowTargetUpdated?.Invoke();
      // Cancels indicator setup still waiting for an earlier target, so only the newest value
      // attaches the indicator.
      _updateFollowTargetSource?.Cancel();
      _updateFollowTargetSource = new();

      if (newvalue.NetworkObjectId != 0)
      {
        UpdateFollowTargetIndicator(newvalue, _updateFollowTargetSource.Token);
      }
      else
      {
        DisableTrackIndicator(previousvalue);
      }
    }

    private void DisableTrackIndicator(NetworkObjectReference oldValue)
    {
      _updateFollowTargetSource?.Cancel();
      _trackIndicatorInstance.SetActive(false);
      // Removes this manager's job elements so the hidden indicator stops following anything.
      UpdateJobScheduler.Withdraw<MatchPositionJob, MatchPositionJobElement>(this); // Unregister
      UpdateJobScheduler.Withdraw<SimpleSurfaceFollowJob, SurfaceFollowJobElement>(this);
    }

    private async void UpdateFollowTargetIndicator(NetworkObjectReference newvalue, CancellationToken cancellationToken)
    {
      NetworkObject targetNetworkObj = null;
      // The reference resolves only once the object exists locally, so this polls after each late
      // update until then or until cancelled.
      await UniTask.WaitUntil(() => newvalue.TryGet(out targetNetworkObj), PlayerLoopTiming.PostLateUpdate, cancellationToken);

      if (cancellationToken.IsCancellationRequested)
      {
        return;
      }

      var locatable = targetNetworkObj.GetComponent<UniversalMapLocatable>();

      // Wait for spawn.
      await UniTask.WaitUntil(() => locatable.IsFullyBuilt, PlayerLoopTiming.PostLateUpdate, cancellationToken);

      if (cancellationToken.IsCancellationRequested)
      {
        return;
      }

      // Withdrawing before registering keeps exactly one element per job for this manager.
      UpdateJobScheduler.Withdraw<MatchPositionJob, MatchPositionJobElement>(this); // Unregister
      var element = new MatchPositionJobElement
      {
        mover = _trackIndicatorInstance.transform,
        setter = locatable.ChaserContainer.transform,
        offset = _indicatorOffset,
      };
      UpdateJobScheduler.Register<MatchPositionJob, MatchPositionJobElement>(this, element);

      UpdateJobScheduler.Withdraw<SimpleSurfaceFollowJob, SurfaceFollowJobElement>(this);
      UpdateJobScheduler.Register<SimpleSurfaceFollowJob, SurfaceFollowJobElement>(this, new(){target = _trackIndicatorInstance.transform.GetChild(0)});
      // Sizes the indicator from the target's render scale; for example, a lossy scale of 2 with
      // the default factor of 3 gives 6.
      _trackIndicatorInstance.transform.localScale = _scaleFactor * locatable.RenderContainer.transform.lossyScale;
      _trackIndicatorInstance.SetActive(true);
    }

    private void LocatableOnOnKill(IKillable owner)
    {
      // The kill handler is subscribed only in the server RPC, so this clears the target on the
      // server when the target dies.
      UnregisterFollowTarget_NetLogic();
    }

    private void UnregisterFollowTarget_NetLogic()
    {
      _trackObjectCancellationSource?.Cancel();
      _trackObjectCancellationSource?.Dispose();
      _trackObjectCancellationSource = null;

      DetachKillHandler();
      // Writing default sets the id to 0, and every peer then hides its indicator through
      // OnFollowTargetChanged.
      _activeFollowTarget.Value = default;
    }

    private void DetachKillHandler()
    {
      // Unsubscribes only if the previous target still resolves and still has its locatable
      // component.
      if (_activeFollowTarget.Value.TryGet(out NetworkObject prevObj)
          && prevObj.TryGetComponent(out UniversalMapLocatable prevLocatable))
      {
        prevLocatable.OnKill -= LocatableOnOnKill;
      }
    }
  }
}
