/*
 * Defines the Unity asset that configures the metadata provider service. It records which
 * implementing type to create, by default CalriniaMetadataProviderService, and builds a display
 * name from the default project when the application inspector service is available.
 */
using CalriNia.Services.MetadataProviderService;
using JetBrains.Annotations;
using System;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.Services
{
    [CreateAssetMenu(menuName = "CalriNia/Services/Configurations/MetadataProvider", fileName = "MetadataProviderServiceConfiguration", order = (int) CalriNiaConstants.CreateAssetMenuPriorities.BaseConfigurationsFileMenuPriority)]
    [UsedImplicitly(ImplicitUseKindFlags.InstantiatedNoFields)]
    public class CalriNiaMetadataProviderServiceConfiguration : BaseCalriNiaMetadataServiceConfiguration
    {
        public static string MetadataServiceName = "Calrinia Metadata Provider Service";
        
        #region Serialized Unity Inspector Fields

        [Tooltip("The concrete implementation of the service. If not specified, the type from the base type registry will be used.")]
        [SerializeField]
        [Implements(typeof(ICalriNiaMetadataProviderService))]
        [TypeRestriction(typeof(ICalriNiaMetadataProviderService), typeof(CalriniaMetadataProviderService), true)]
        private SerializableSystemType metadataServiceImplementation = new SerializableSystemType(typeof(CalriniaMetadataProviderService).AssemblyQualifiedName);

        #endregion Serialized Unity Inspector Fields

        /// <summary>
        /// Null when the serialized field itself is null.
        /// </summary>
        public override Type MetadataServiceImplementation => metadataServiceImplementation?.Type;
        
        #region Non-Serialized Fields

        protected override string OnGetName()
        {
            var message = $"{GetType().Name} isn't named..";
            var applicationInspectorService = VeldeLin.Core.Application.CalnoDex.GetService<ApplicationInspectorService>();
            // Without the inspector service the fallback message built above is returned.
            if (!applicationInspectorService.HasValue)
            {
                return message;
            }
            message = $"Metadata Configuration for {applicationInspectorService.Value.ApplicationData.DefaultProject}";
            return message;
        }

        #endregion Non-Serialized Fields
    }
}
