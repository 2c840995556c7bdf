using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.VeldeLin.Core.Services
{
    /// <summary>
    /// Abstract class for any custom <see cref="BaseCalnoDexServiceConfiguration"/>. This class only contains a reference
    /// to the concrete <see cref="SystemType"/> implementation of the target <see cref="BaseVeldeLinService"/> to instantiate at runtime.
    /// </summary>
    public abstract class BaseCalriNiaCustomCloudServiceConfiguration : BaseCalnoDexServiceConfiguration
    {
        /// <summary>
        /// The concrete implementation of the custom cloud service to instantiate at runtime.
        /// </summary>
        public abstract SystemType CustomCloudServiceImplementation { get; }
        
        /// <summary>
        /// The name of the root directory that shall be used for cloud purposes by this application.
        /// </summary>
        public abstract string RootDirectoryName { get; }
    }
}
