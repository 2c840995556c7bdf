/*
 * Gathers everything known about one scene file: an optional local import container, optional
 * remote model data, conversion progress, upload info and a hierarchy tree, each set or replaced
 * through its own method. The constructors start from either local or remote data, and the other
 * parts are attached later. CurrentState and CurrentProgress are recomputed on every read. They
 * check the parts in a fixed order (local, remote, conversion, upload) and stop at the first one
 * still Pending. FullDisplayPath, Extension and the Update methods go through LocalModelData, so
 * they need local data to be present.
 */
using System;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Definitions.SceneManagement;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MultiUser.FileSharing;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SceneFileInfo
    {
        public SceneFileContainer      LocalModelData      { get; private set; }
        public RemoteModelData         RemoteModelData     { get; private set; }
        public FileConversionProgressInfo FileConversionInfo  { get; private set; }
        public UploadInfo              FileUploadInfo      { get; private set; }
        public HierarchyTree           Tree                { get; private set; }

        /// <summary>
        /// True when there is no remote data, or when the remote data reports IsSelfOwner.
        /// </summary>
        public bool IsLocalImport    => RemoteModelData == null || RemoteModelData.IsSelfOwner;
        public bool IsRemoteModel    => RemoteModelData != null;
        public bool HasLocalData     => LocalModelData != null;
        public bool HasConversionInfo => FileConversionInfo != null;
        public bool HasUploadInfo    => FileUploadInfo != null;

        public ContainerState CurrentState => GetCurrentState();
        public float          CurrentProgress => GetCurrentProgress();

        public string FullDisplayPath  => LocalModelData.FullDisplayPath;
        public string Extension       => LocalModelData.ImportArgs.File.Extension;

        public SceneFileInfo(SceneFileContainer modelData)
        {
            LocalModelData = modelData;
        }

        public SceneFileInfo(RemoteModelData remoteModelData)
        {
            RemoteModelData = remoteModelData;
        }

        public void SetSceneFileContainer(SceneFileContainer sceneFileContainer)
        {
            LocalModelData = sceneFileContainer;
        }

        public void AddRemoteModelData(RemoteModelData remoteModelData)
        {
            RemoteModelData = remoteModelData;
        }

        public void AddConversionInfo(FileConversionProgressInfo conversionInfo)
        {
            FileConversionInfo = conversionInfo;
        }

        public void ResetConversionInfo()
        {
            // Replaces any conversion info with a fresh one at progress 0 and Pending, so
            // CurrentState reports Pending afterwards.
            FileConversionInfo = new FileConversionProgressInfo()
                { Progress = 0, CurrentState = ContainerState.Pending };
        }

        public void SetUploadInfo(UploadInfo uploadInfo)
        {
            FileUploadInfo = uploadInfo;
        }

        public void RemoveUploadInfo()
        {
            FileUploadInfo = null;
        }

        public void SetTreeInfo(HierarchyTree hierarchyTree)
        {
            Tree = hierarchyTree;
        }

        /// <summary>
        /// Needs LocalModelData; an instance built from remote data has none until
        /// SetSceneFileContainer is called.
        /// </summary>
        public void UpdateState(ContainerState newState)
        {
            LocalModelData.CurrentState = newState;
        }

        public void UpdateImportProgress(float progress)
        {
            LocalModelData.Progress = progress;
        }

        public void UpdateSourceImportState(SourceImportStates newState)
        {
            LocalModelData.OriginalStates = newState;
        }

        public override string ToString()
        {
            // Picks a name in this order: the local file, then the remote sent name, then the
            // converted file name once conversion is Ready, and otherwise the default type name.
            if (HasLocalData)
                return LocalModelData.ImportArgs.File.ToString();
                
            if (IsRemoteModel)
                return RemoteModelData.SentFileName;

            if (HasConversionInfo && FileConversionInfo.CurrentState == ContainerState.Ready)
                return FileConversionInfo.ConvertedFile.FileName;

            return base.ToString();
        }

        // ===== PRIVATE ===== //
        
        private ContainerState GetCurrentState()
        {
            // The first Pending part wins. Otherwise the state of the last present part is
            // returned, or Initialized when no part is present. Example: local Ready and
            // conversion Pending give Pending; local Ready and upload Ready give Ready.
            var state = ContainerState.Initialized;
            if (HasLocalData)
            {
                state = LocalModelData.CurrentState;
                if (state == ContainerState.Pending)
                    return state;
            }

            if(IsRemoteModel)
            {
                state = RemoteModelData.CurrentState;
                if (state == ContainerState.Pending)
                    return state;
            }

            if (HasConversionInfo)
            {
                state = FileConversionInfo.CurrentState;
                if (state == ContainerState.Pending)
                    return state;
            }

           if (HasUploadInfo)
           { 
                state = FileUploadInfo.CurrentState;
                if (state == ContainerState.Pending)
                    return state;
           }

            return state;
        }

        private float GetCurrentProgress()
        {
            // Returns the progress of the first Pending part. Each non-pending local, remote or
            // conversion part counts as 1, but a non-pending upload changes nothing. Example:
            // local Ready and conversion Pending at 0.4 give 0.4; a finished upload with no other
            // part gives 0.
            float progress = 0;
            if (HasLocalData)
            {
                if (LocalModelData.CurrentState == ContainerState.Pending)
                    return LocalModelData.Progress;
                progress = 1;
            }
                
            if(IsRemoteModel)
            {
                if (RemoteModelData.CurrentState == ContainerState.Pending)
                    return RemoteModelData.Progress;
                progress = 1;
            }

            if (HasConversionInfo)
            {
                if (FileConversionInfo.CurrentState == ContainerState.Pending)
                    return FileConversionInfo.Progress;
                progress = 1;
            }

            if (HasUploadInfo && FileUploadInfo.CurrentState == ContainerState.Pending)
            {
                return FileUploadInfo.Progress;
            }
            
            return progress;
        }
    }

}
