/*
 * Editor-created asset holding the CAD import service's priority and its list of post-import
 * procedure configurations. It exposes both through the overrides required by the custom import
 * configuration base class.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using UnityEngine;

namespace CalriNia.Services.CADImportService
{
    [CreateAssetMenu(menuName = "CalriNia/Services/CAD Import Service/CAD Import Service Configuration",
        fileName = "CalriNiaCADImportServiceConfiguration", order = 13)]
    public class CalriNiaCADImportServiceConfiguration : BaseCalriNiaCustomImportServiceConfiguration
    {
        [Tooltip("Priority of the custom import service")] [SerializeField]
        private uint _importPriority;
        
        /// <summary>
        /// Returns the serialized value as set on the asset in the inspector.
        /// </summary>
        public override uint ImportPriority => _importPriority;

        /// <summary>
        /// Import procedure configurations supported by this settings
        /// </summary>
        [Tooltip("Import procedure configurations")] [SerializeField]
        private List<CalriNiaPostImportProcedureConfiguration> _postProcedureContainer =
            new List<CalriNiaPostImportProcedureConfiguration>();

        /// <summary>
        /// Returns the serialized list instance itself, so changes made by callers are applied to
        /// the asset's list.
        /// </summary>
        public override List<CalriNiaPostImportProcedureConfiguration> PostProcedureConfigurations =>
            _postProcedureContainer;
    }
}
