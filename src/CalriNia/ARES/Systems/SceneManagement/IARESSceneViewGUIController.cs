/*
 * Scene view GUI contract: fills and clears the scene file list, names the panel along with a
 * dirty flag, switches the save, export and warning panels, and shows a saving state for each
 * step.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public interface IARESSceneViewGUIController : IGuiController
    {
        void UpdateFileList(IReadOnlyList<SceneFileInfo> listValues);

        void DeleteAll();

        void OnListItemDestroyed(Int32 importID);

        void UpdatePanelName(string name, bool isDirty);

        void SetSavePendingPanelActive(bool active);

        void SetExportPendingPanelActive(bool active);

        /// <summary>
        /// These three setters each take a SceneSavingState: one for scene items, one for copying
        /// models and one for exporting models.
        /// </summary>
        void SetSceneItemSaveState(SceneSavingState state);

        void SetCopyModelsState(SceneSavingState state);

        void SetExportModelsState(SceneSavingState state);

        void UpdateInteractionPanel();

        void EnableNewSpaceButton(bool value);

        void ShowForgeDownloadingIcon(bool value);

        /// <summary>
        /// The only read-write property; it holds the scene file metadata.
        /// </summary>
        SceneFileInfoMetaDataInformation SceneFileMetaData { get; set; }

        void SetSceneSaveWarningPanelActive(bool isActive);
    }
}
