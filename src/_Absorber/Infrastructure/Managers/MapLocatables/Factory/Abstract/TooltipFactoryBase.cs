/*
 * Abstract base for tooltip factories. Subclasses build a tooltip GameObject for a blueprint's map
 * locatable, or an ITooltip for a killable owner and its symbol code, and can later change a
 * tooltip's symbol identification.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Services.NatoSymbology;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract
{
    [AbsLog("")]
    public abstract class TooltipFactoryBase : ITooltipFactory
    {
        public abstract GameObject BuildTooltip(
            MapLocatableFactoryBlueprint blueprint, 
            Managers.MapLocatables.Locatable.UniversalMapLocatable mapLocatable);
        public abstract ITooltip BuildTooltip(IKillable owner, SymbolIdentificationCode code);

        public abstract void UpdateTooltipIdentification(ITooltip tooltip, SymbolIdentificationCode code);
        
        #region Properties
        #region Logging
        /// <summary>
        /// A static lazy logger shared by all subclasses; when already created, it is rebuilt at
        /// subsystem registration so each play session starts with a fresh instance.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<TooltipFactoryBase>());
        private static ILogger Logger => _loggerLazy.Value;
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<TooltipFactoryBase>());
            }
        }
        #endregion
        #endregion
    }
}
