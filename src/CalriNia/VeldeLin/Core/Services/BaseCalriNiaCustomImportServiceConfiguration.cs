using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Abstract class for any custom <see cref="BaseCalnoDexServiceConfiguration"/>. This class only contains a reference
    /// to the concrete <see cref="SystemType"/> implementation of the target <see cref="BaseVeldeLinService"/> to instantiate at runtime.
    /// </summary> 
    public abstract class BaseCalriNiaCustomImportServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// The priority for the Import procedure.
        /// </summary>
        public abstract uint ImportPriority { get; }
        
        /// <summary>
        /// The list of post-procedure execution configurations.
        /// </summary>
        public abstract List<CalriNiaPostImportProcedureConfiguration> PostProcedureConfigurations { get; }
    }
}
