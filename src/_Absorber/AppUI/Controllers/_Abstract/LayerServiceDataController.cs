/*
 * Fills a PopupField with the layer service names reported by a LayerServicesNetworkManagerBase
 * instance and turns a user's choice into a ToggleService call for that name. OnSerialize must run
 * first to locate the popup. Bind then rebuilds the choices, subscribes to the service's
 * LayerUpdated event and registers the choice callback, and Unbind removes both. Derived types
 * supply the service through the protected constructor.
 */
using System;
using System.Collections.Generic;
using _Absorber.AppUI.Utility;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers.Abstract;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Ulink.Runtime;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers._Abstract
{
    [AbsLog]
    public partial class LayerServiceDataController<TService, TStruct, TDefinition> : IUlinkController 
        where TService : LayerServicesNetworkManagerBase<TService, TStruct, TDefinition>
        where TStruct : unmanaged, INetworkLayerData, IEquatable<TStruct>
        where TDefinition : ServiceDefinition
    {
        protected LayerServiceDataController(TService serviceInstance)
        {
            _service = serviceInstance;
        }
        
        private readonly TService _service;
        private PopupField<string> _textField;
        private readonly List<string> _serviceChoices = new();
        
        public void Bind()
        {
            // Choices are rebuilt on every Bind, so a rebound popup reflects the service's current
            // layers.
            InitServiceLayers();
            
            _service.LayerUpdated += OnLayersUpdated;
            
            _textField.RegisterValueChangedCallback(OnChoiceChanged);
        }

        public void Unbind()
        {
            _service.LayerUpdated -= OnLayersUpdated;
            
            _textField.UnregisterValueChangedCallback(OnChoiceChanged);
        }

        public void OnSerialize(VisualElement element)
        {
            _textField = element.Q<PopupField<string>>();
            if (_textField == null)
            {
                throw new ArgumentNullException(nameof(_textField), $"Could not find a visual element of type {typeof(PopupField<string>).Name} on the provided element!");
            }
        }

        /// <summary>
        /// Rebuilds the choice list from GetLayers in order and selects the last entry whose status
        /// is true; for example [(A,false),(B,true),(C,true)] gives choices A, B, C with C
        /// selected. If none is active, the field's value is left as it was.
        /// </summary>
        private void InitServiceLayers()
        {
            _serviceChoices.Clear();
            
            IEnumerable<(string serviceName, bool status)> data = _service.GetLayers();

            var current = "";
            
            foreach (var row in data)
            {
                var dataKey = row.serviceName;

                if (row.status)
                {
                    current = dataKey;
                }
                
                _serviceChoices.Add(dataKey);
            }
            
            _textField.choices = _serviceChoices;

            if (!string.IsNullOrEmpty(current))
            {
                // Without notify, so showing the active service here does not trigger
                // OnChoiceChanged and another ToggleService call.
                _textField.SetValueWithoutNotify(current);
            }
        }

        /// <summary>
        /// Acts only when the event's new value matches the field's current value, and ignores
        /// empty names or names not in the current choice list.
        /// </summary>
        private void OnChoiceChanged(ChangeEvent<string> evt)
        {
            if (evt.newValue != _textField.value)
                return;
            
            if (string.IsNullOrEmpty(evt.newValue) || !_serviceChoices.Contains(evt.newValue))
            {
                return;
            }
            
            _service.ToggleService(evt.newValue, true, false);
        }

        public bool RuntimeOnly => true;

        #region Callbacks

        /// <summary>
        /// Recreates the logger Lazy if it was already used, so a new play session builds a fresh
        /// logger instead of reusing one cached earlier.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<LayerServiceDataController<TService, TStruct, TDefinition>>());
            }
        }
        
        static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<LayerServiceDataController<TService, TStruct, TDefinition>>());
        static ILogger Logger => _loggerLazy.Value;

        #endregion
    }
}
