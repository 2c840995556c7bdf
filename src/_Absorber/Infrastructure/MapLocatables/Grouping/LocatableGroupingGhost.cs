using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Selection;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Core.Submodules.Primitives;
using _Absorber.Infrastructure.AbsorberApp;
using _Absorber.Infrastructure.AbsorberApp.Model;
using _Absorber.Infrastructure.AbsorberApp.ToolBox;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Selection;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using ZLogger;

namespace _Absorber.Infrastructure.MapLocatables.Grouping
{
    [AbsLog("")]
    public class LocatableGroupingGhost : IDisposable
    {
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<LocatableGroupingGhost>());

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Using the idea of ghost nodes, we can create representations of child locatables in transit to the local device.
        /// The local device builds this object when the group becomes known, but the child locatable is not yet spawned.
        /// This data is then used to create ghost versions of the locatable to fake its location and display it on the map
        /// while the real locatable object is built and synchronized to the local device.
        /// </summary>
        private readonly long _ghostInstanceId;
        private readonly Guid _ghostBlueprintGuid;
        private Vector3 _ghostLocalPosition;
        private Quaternion _ghostLocalRotation;

        private readonly UniversalMapLocatable _owner;
        private readonly CancellationTokenSource _cts;
        private readonly MapLocatableGhost _ghostHandle;
        private readonly float _scaleFactor;

        private AbsorberModel _ghostModel;
        private bool _isDisposed;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<LocatableGroupingGhost>());
            }
        }

        /// <summary>
        /// The owner's kill token is linked so that any pending visual load stops when the owner is
        /// killed, even before Dispose runs.
        /// </summary>
        public LocatableGroupingGhost(MapLocatableGhostState state, UniversalMapLocatable owner, float scaleFactor = 1f)
        {
            _owner = owner;

            _ghostInstanceId = state.instanceGuid;
            _ghostBlueprintGuid = state.BlueprintGuid;
            _ghostLocalPosition = state.localPosition;
            _ghostLocalRotation = state.localRotation;
            _scaleFactor = scaleFactor;

            _ghostHandle = new MapLocatableGhost((BlueprintIdentifier)_ghostBlueprintGuid);

            _cts = CancellationTokenSource.CreateLinkedTokenSource(_owner.OnKillCancellationToken);

            // If the owner is already built, its build event will not fire again, so the visuals
            // are created at once.
            if (owner.IsFullyBuilt)
            {
                OnOwnerFullyBuilt();
            }
            else
            {
                owner.OnFullyBuilt += OnOwnerFullyBuilt;
            }

            // The kill handler is never removed in Dispose; Dispose is guarded by _isDisposed, so
            // a later kill after a manual Dispose does nothing.
            owner.OnKill += OnOwnerKilled;
        }

        /// <summary>
        /// Updates the values with new data sent from the authority. 
        /// </summary>
        public void UpdateGhostData(MapLocatableGhostState state)
        {
            // First, ensure that the ghost state is valid and we can proceed with an update.
            if (state.instanceGuid != _ghostInstanceId || state.BlueprintGuid != _ghostBlueprintGuid)
            {
                Logger.ZLogError($"Mismatch in SaveStates on a ghost! Got a state for {state.instanceGuid}:{state.BlueprintGuid} but was expecting {_ghostInstanceId}:{_ghostBlueprintGuid}");
                return;
            }

            // Copy the data to our local node, and then apply to the ghost object that already exists to make it move in realtime.
            _ghostLocalPosition = state.localPosition;
            _ghostLocalRotation = state.localRotation;

            // Before the visuals finish loading only the stored values change; CreateGhostVisuals
            // applies them once the model exists.
            if (_ghostModel != null)
            {
                // Position is scaled and rotation is not: with a scale factor of 0.5, a local
                // position of (4, 0, 2) is placed at (2, 0, 1).
                _ghostModel.transform.SetLocalPositionAndRotation(_ghostLocalPosition * _scaleFactor, _ghostLocalRotation);
            }
        }

        private void OnOwnerFullyBuilt()
        {
            CreateGhostVisuals(_cts.Token).Forget();
        }

        private async UniTaskVoid CreateGhostVisuals(CancellationToken token)
        {
            // The model is assigned before the cancellation check, so a late result can still be
            // set after Dispose cleared it.
            _ghostModel = await _ghostHandle.CreateVisualsAsync(token);

            // After cancellation the model is not parented, registered or outlined, so no
            // selection callback is added once Dispose has run.
            if (_ghostModel == null || token.IsCancellationRequested) return;

            _ghostModel.transform.SetParent(_owner.RenderContainer.transform, false);
            _ghostModel.transform.SetLocalPositionAndRotation(_ghostLocalPosition * _scaleFactor, _ghostLocalRotation);

            SelectionManager.Instance.RegisterToSelectableUpdates(_owner, OnSelectionChanged);
            // Registering only reports later changes, so the current selection is read here to
            // outline the ghost straight away if the group is already selected.
            var state = SelectionManager.Instance.GetAllSelectedItems().Contains(_owner);
            OnSelectionChanged(state);
        }

        /// <summary>
        /// Outlines the ghost when the owner's selection changes.
        /// </summary>
        private void OnSelectionChanged(bool state)
        {
            // Selection events can arrive after Dispose has cleared the model.
            if (_ghostModel == null) return;

            _ghostModel.SetModelOutline(state);
        }

        private void OnOwnerKilled(IKillable owner)
        {
            // Destroy the ghost, clean up.
            Dispose();
        }

        public void Dispose()
        {
            // Dispose can be reached both from the owner's kill and from a direct call, so it runs
            // only once.
            if (_isDisposed) return;
            _isDisposed = true;

            _cts.Cancel();
            _owner.OnFullyBuilt -= OnOwnerFullyBuilt;

            _ghostHandle.Dispose();
            _ghostModel = null;

            // During shutdown the selection manager may already be gone, so withdrawal is skipped
            // rather than creating or touching it.
            if (SelectionManager.IsBuilt)
            {
                SelectionManager.Instance.WithdrawFromSelectableUpdates(_owner, OnSelectionChanged);
            }
        }
    }
}
