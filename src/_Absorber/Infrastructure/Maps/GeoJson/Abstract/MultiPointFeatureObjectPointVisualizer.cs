/*
 * Per-point child of a MultiPointFeatureObjectVisualizer. The owner gives it its index within the
 * MultiPoint through Init. On kill it drops the owner and index and detaches from its parent, so
 * it goes back to the pool without ties to the former owner.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool.Abstract;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace _Absorber.Infrastructure.Maps.GeoJson.Abstract
{
    [AbsLog]
    public class MultiPointFeatureObjectPointVisualizer : MonoBehaviour, IKillableComponent
    {
        /// <summary>
        /// A value of -1 means no owner has initialized it yet, or it has been killed since.
        /// </summary>
        public int Id { get; private set; } = -1;

        public MultiPointFeatureObjectVisualizer Owner { get; private set; }

        void IKillableComponent.KillableDestroy()
        {
            Id = -1;
            Owner = null;
            // Detaching keeps the pooled object from staying under the former owner's hierarchy.
            transform.parent = null;
        }

        public virtual void Init(MultiPointFeatureObjectVisualizer owner, int id)
        {
            Id = id;
            Owner = owner;
        }

        #region Logging

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // supply new logger to lambda if already evaluated
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MultiPointFeatureObjectPointVisualizer>());
            }
        }

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<MultiPointFeatureObjectPointVisualizer>());
        private static ILogger Logger => _loggerLazy.Value;

        #endregion
    }
}
