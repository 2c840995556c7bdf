/*
 * Holds an inspector-edited map from service definition class names to service objects, which the
 * loader uses as templates. GetTemplate looks up the entry by the runtime class name of the
 * definition it is given.
 */
using System;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace _Absorber.Infrastructure.Services.Provider
{
    [AbsLog]
    [CreateAssetMenu(fileName = "ServiceTemplates", menuName = "ScriptableObjects/Service/Templates")]
    public class ServiceTemplates : SerializedScriptableObject
    {
        /// <summary>
        /// Keys are plain class names: for example, a DataStoreDefinition instance looks up
        /// "DataStoreDefinition". Odin serialization lets the interface-typed values be stored in
        /// the asset.
        /// </summary>
        [OdinSerialize]
        private Dictionary<string, IService> _templates = new();

        private void OnEnable()
        {
        }

        public IService GetTemplate(ServiceDefinition definition)
        {
            // A missing key logs a warning and returns null, and the loader then skips that
            // service.
            if (_templates.TryGetValue(definition.GetType().Name, out IService service))
                return service;

            Logger.Warning(this, $"Failed to find service template of type");
            return null;
        }

        #region Logger

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(ZLog.GetLogger<ServiceTemplates>);

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // If the logger has somehow managed to get a setup before the Start Up app, recreate it
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(ZLog.GetLogger<ServiceTemplates>);
        }
        #endregion
    }
}
