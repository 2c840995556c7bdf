using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.GeneralImportService
{
    /// <summary>
    /// Custom settings to register arbitrary data against our import service.
    /// This can be used for example to register patch data on gltf files, act on components etc.
    /// </summary>
    [SuppressMessage("ReSharper", "SA1600")]
    public abstract class CustomImportServiceSettings
    {
        /// <summary>
        /// Invoked in non async/parallel import services. This call is blocking and for very specific usecases.
        /// </summary>
        public abstract bool TryExecuteSettings(GameObject result, out ImportException exception);
        /// <summary>
        /// Invoked in non async/parallel import services after the import is done. This call is blocking and for very specific usecases.
        /// </summary>
        public abstract bool TryExecuteSettingsAndOverrideValues(GameObject result, out ImportException exception);
    }
}
