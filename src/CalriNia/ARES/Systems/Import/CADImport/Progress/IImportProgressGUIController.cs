using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.Transforms;
using UnityEngine;

namespace CalriNia.ARES.Systems.Import.CADImport.Progress
{
    /// <summary>
    /// GUI controller of the import progress: one loading cube per import id with its progress and state text.
    /// </summary>
    public interface IImportProgressGUIController : IGuiController
    {
        void DestroyLoader(int id);
        void FinalizeProgress(int id);
        Transform GetCubeByID(int id);
        void InitializeProgress(ImportSettingProps props);
        Dictionary<int, ARESObjectLoader> Loaders { get; }
        void SetTransformToCube(int id, TransformInfo info);
        void ShowLoadingCube(int id);
        void ShowLoadingCube(int id, bool value);
        void UpdateProgressValue(int id, float value, UnityEngine.Localization.LocalizedString localizedString = null);
        void UpdateProgressValue(int id, float value, CreationStates standardLocaIdState);
    }
}
