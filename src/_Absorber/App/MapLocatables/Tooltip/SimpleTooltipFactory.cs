/*
 * Builds plain tooltips taken from a pool of NatoTooltip components made from the configured
 * prefab. The pool holds 150 and is created in Awake or on the first build, whichever comes first.
 * Symbol codes are ignored, so no sprites or labels are set here.
 */
using JetBrains.Annotations;
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Services.Logging.Utility;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.TextCore.Text;
using _Absorber.Core.Services.NatoSymbology;

namespace _Absorber.App.MapLocatables.Tooltip
{
    [UsedImplicitly]
    [AbsLog(AbsLogProfileKeys.TerrainComparer)]
    public class SimpleTooltipFactory : TooltipFactoryBase, ITooltipFactory
    {
        [OdinSerialize, SerializeField]
        private ITooltip _simpleTooltipPrefab;
        private const int InitialPoolSize = 150;

        private KillableComponentPool<NatoTooltip> _pool;

        [UsedImplicitly]
        private void Awake()
        {
            // The ??= here and in BuildTooltip keeps the pool to a single instance whichever runs
            // first.
            _pool ??= new KillableComponentPool<NatoTooltip>(InitialPoolSize, _simpleTooltipPrefab.GameObject);
        }


        #region Implementation of ITooltipFactory

        public override GameObject BuildTooltip(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            // Passes a default code, which this factory ignores, and returns the pooled object's
            // GameObject.
            return BuildTooltip(mapLocatable,default).GameObject;
        }

        public override ITooltip BuildTooltip(IKillable owner, SymbolIdentificationCode code)
        {
            _pool ??= new KillableComponentPool<NatoTooltip>(InitialPoolSize, _simpleTooltipPrefab.GameObject);
            return _pool.GetWithReleaseOnKill(owner);
        }

        /// <summary>
        /// Does nothing, so the tooltip is left as the pool returned it.
        /// </summary>
        public override void UpdateTooltipIdentification(ITooltip tooltip, SymbolIdentificationCode code)
        {
            
        }

        #endregion

        #region Logger

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<SimpleTooltipFactory>());
            }
        }

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<SimpleTooltipFactory>());
        private static ILogger Logger => _loggerLazy.Value;

        #endregion
    }
}
