/*
 * Builds a ghost preview of a map-locatable item from a blueprint identifier, and later tears it
 * down. CreateVisualsAsync fetches the blueprint and takes a model from the pool, passing this
 * ghost along with it. It then attaches an in-bounds check job to the model, and adds
 * surface-follow and normal-alignment jobs only when the blueprint's default location authority is
 * PlayerSurface. The job wrappers are kept in fields so that Dispose can raise OnKill once and
 * then release whichever wrappers were created.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Infrastructure.AbsorberApp.Model;
using _Absorber.Infrastructure.AbsorberApp.ToolBox;
using _Absorber.Infrastructure.Jobs.Utils.JobWrappers;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Pools;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.MapLocatables
{
    [AbsLog]
    public class MapLocatableGhost : IKillable, IDisposable
    {
        #region Public Fields

        /// <summary>
        /// Fixed at construction and used as the key for the blueprint request.
        /// </summary>
        private readonly BlueprintIdentifier _blueprintId;
        public event IKillable.KillHandler? OnKill;
        /// <summary>
        /// Null until CreateVisualsAsync has obtained a model from the pool.
        /// </summary>
        public GameObject? OwnerObject => _ghostModel != null ? _ghostModel!.gameObject : null;

        #endregion

        #region Internal Fields

        private AbsorberModel? _ghostModel;
        private MapLocatableFactoryBlueprint? _ghostBlueprint;
        /// <summary>
        /// Each wrapper stays null unless its step in CreateVisualsAsync was reached, which is why
        /// Dispose uses null-conditional calls.
        /// </summary>
        private SurfaceFollowJobWrapper? _surfaceJob;
        private AlignToNormalJobWrapper? _normalJob;
        private InBoundsCheckJobWrapper? _inBoundsCheckJob;

        #endregion

        #region Constructor

        public MapLocatableGhost(BlueprintIdentifier blueprintId)
        {
            _blueprintId = blueprintId;
        }

        #endregion

        #region Setup

        /// <summary>
        /// Returns null on a missing blueprint or model, or if the token was cancelled during the
        /// fetch. Once a model exists it is returned even if later steps are skipped, so a non-null
        /// result does not mean every job was created.
        /// </summary>
        public async UniTask<AbsorberModel?> CreateVisualsAsync(CancellationToken token)
        {
            _ghostBlueprint = await BlueprintsProvider.Instance.GetBlueprint(_blueprintId);
            // The token is not passed to GetBlueprint, so it is checked only after the fetch
            // completes.
            if (token.IsCancellationRequested)
                return null;

            if (_ghostBlueprint == null!)
            {
                Logger.ZLogError($"Could not load blueprint {_blueprintId}!");
                return null;
            }

            // On failure this logs and returns before any job wrapper is created.
            if (!AbsorberModelPool.Instance.TryGetAbsorberModel(_ghostBlueprint.ModelData, this, out _ghostModel!))
            {
                Logger.ZLogError($"Could not load absorber model for blueprint {_ghostBlueprint.BlueprintName}!");
                return null;
            }

            // Every model that loads gets the bounds job, whatever its location authority, and it
            // starts with isInMapBounds set to true.
            _inBoundsCheckJob = new InBoundsCheckJobWrapper(_ghostModel!, new InBoundsCheckJobElement()
            {
                backing = _ghostModel!.transform,
                isInMapBounds = true
            });

            // Non-PlayerSurface ghosts return here with only the bounds job.
            if (_ghostBlueprint.defaultLocationAuthority != LocationAuthority.PlayerSurface)
            {
                return _ghostModel;
            }

            _surfaceJob = new SurfaceFollowJobWrapper(_ghostModel!, new SurfaceFollowJobElement
            {
                target = _ghostModel!.transform,
            });

            // The align job reads the LodGroup transform, so it waits for IsLoaded; the surface
            // job is already created before this wait.
            await UniTask.WaitUntil(() => _ghostModel!.IsLoaded, cancellationToken: token);
            if (token.IsCancellationRequested)
                return _ghostModel;

            // offsetRotation captures the LodGroup's local rotation at the moment the job is
            // created.
            _normalJob = new AlignToNormalJobWrapper(_ghostModel!, new AlignToNormalJobElement()
            {
                target = _ghostModel!.LodGroup!.transform,
                forward = _ghostModel!.transform,
                offsetRotation = _ghostModel!.LodGroup!.transform.localRotation,
                staticData = AlignToNormalJobData.DefaultData
            });

            return _ghostModel;
        }

        #endregion

        #region Disposal

        /// <summary>
        /// Ensures OnKill fires and the wrappers are disposed at most once.
        /// </summary>
        private bool _isDisposed;

        public void Dispose()
        {
            if (_isDisposed)
                return;
            _isDisposed = true;

            // Handlers run before any wrapper is disposed.
            OnKill?.Invoke(this);
            _inBoundsCheckJob?.Dispose();
            _surfaceJob?.Dispose();
            _normalJob?.Dispose();
        }

        #endregion

        #region Logger

        /// <summary>
        /// Built on first use; the SubsystemRegistration hook swaps in a new Lazy when one was
        /// already created, so the next access builds a fresh logger after a runtime reload.
        /// </summary>
        static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<MapLocatableGhost>);

        //Call this on Load
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(ZLog.GetLogger<MapLocatableGhost>);
        }

        #endregion
    }
}
