/*
 * Converts hand snapshots between scene objects and HandCaptureData. Serializing reads each child
 * of the active space's snapshot root into the mediator's data container. Deserializing rebuilds
 * snapshots from that container or from received remote data, and local data is then sent on by
 * RPC. Initialize must be awaited first, because it stores the scene management mediator that
 * every path uses and creates the space folder. File work moves to the thread pool and returns to
 * the main thread before invoking callbacks.
 */
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.MultiUser.FileSharing;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Services.FileIOService;
using CalriNia.VeldeLin.Definitions.FileIOService;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UtilityBox;
using Zenject;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    public class HandCaptureSerializer
    {
        /// <summary>
        /// Both are injected. The panel mediator provides prefab creation, name counters and the
        /// snapshot list.
        /// </summary>
        [Inject] private HandCaptureSynchronisationMediator _handCaptureSynchronisationMediator;
        [Inject] private HandCapturePanelGUIMediator _handCapturePanelGUIMediator;

        private SceneManagementMediator _sceneManagementMediator;

        private Material _handSnapshotMaterial;
        private GameObject _handMeshObjectPrefab;
        private string _handSerializationPath;

        /// <summary>
        /// Reads the active space through SceneObjectRegistry, unlike the panel mediator, which
        /// reads ActiveSpace directly.
        /// </summary>
        private AresSpace _activeSpace => _sceneManagementMediator.SceneObjectRegistry.ActiveSpace;
        private FileSharingMediator _fileSharingMediator => _sceneManagementMediator.FileSharingMediator;

        /// <summary>
        ///     Initializes the handcapture serializer.
        /// </summary>
        /// <param name="sceneManagementMediator"></param>
        public async UniTask Initialize(SceneManagementMediator sceneManagementMediator)
        {
            _sceneManagementMediator = sceneManagementMediator;

            await CreateHandSerializationFolder();
        }

        private async UniTask CreateHandSerializationFolder()
        {
            // Waits a frame, then moves the directory check and creation off the main thread.
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();

            string handRec = GetSpacePath();

            if (!Directory.Exists(handRec)) Directory.CreateDirectory(handRec);

            await UniTask.SwitchToMainThread();
        }

        /// <summary>
        ///     Save all hand serialization.
        /// </summary>
        public void SerializeHandSnapshots(bool isRemoteSending = false)
        {
            // Check if there are saved HandMeshObjects
            if (_activeSpace.HandSnapshotRoot.childCount == 0) return;

            // When the root has no children, the method has already returned and the container's
            // list is left unchanged.
            Transform handSnapshotRoot = _activeSpace.HandSnapshotRoot;

            List<HandCaptureData> handCaptureDatas = new();

            for (int i = 0; i < handSnapshotRoot.childCount; i++)
            {
                Transform handSnapshot = handSnapshotRoot.GetChild(i);

                // Builds mesh data from the filter's shared mesh and takes the color from the
                // shared material.
                MeshData meshData = new MeshData(handSnapshot.GetComponent<MeshFilter>().sharedMesh);

                Color color = handSnapshot.GetComponent<MeshRenderer>().sharedMaterial.color;
                HandSnapshot handSnapshotComponent = handSnapshot.GetComponent<HandSnapshot>();

                string handSnapshotId = handSnapshotComponent.HandId;

                HandCaptureData curHandCaptureData =
                    new HandCaptureData(handSnapshot, color, meshData, handSnapshotId, handSnapshotComponent.Handedness);

                handCaptureDatas.Add(curHandCaptureData);
            }

            // Replaces the container's whole list with the current scene state.
            _handCapturePanelGUIMediator.HandCaptureDataContainer.GetList = handCaptureDatas;
        }

        public string GetHandRecordingSerializationPath()
        {
            // Recording files live in HandSnapshot/HandRecording under the space folder given by
            // GetSpacePath.
            string localPath = Path.Combine("HandSnapshot", "HandRecording");
            string fileSavePath = Path.Combine(GetSpacePath(), localPath);

            // Recomputed on every call and cached in the field.
            _handSerializationPath = fileSavePath;

            return _handSerializationPath;
        }

        public async UniTask UpdateHandRecordingFileList(Action<List<string>> onUpdated)
        {
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();

            string handSerializationPath = GetHandRecordingSerializationPath();
            CalriNiaDirectory directory = new(handSerializationPath);

            if (!Directory.Exists(handSerializationPath))
            {
                Directory.CreateDirectory(handSerializationPath);
            }

            // The folder is ensured first, so an empty folder still produces a list.
            FileInfo[] files = await AsyncFileIOUtil.GetFilesInDirectoryAsyncTask(directory.FullSystemPath);

            // Switch back to the main thread so onUpdated runs on the main thread.
            await UniTask.SwitchToMainThread();
            // The callback runs on the main thread, after the file listing done off it.
            onUpdated.Invoke(files.ToFilePaths().ToList());
        }

        /// <summary>
        ///     Deserializes the hand snapshots.
        /// </summary>
        /// <param name="isLocalHand"></param>
        /// <returns></returns>
        public async UniTask DeserializeHandSnapshots(bool isLocalHand = true, List<HandCaptureData> remoteHandCaptureDatas = null)
        {
            Transform handSnapshotRoot = _sceneManagementMediator.SceneObjectRegistry.ActiveSpace.HandSnapshotRoot;

            // Local loads read the container, and null-conditional access yields null when there
            // is none. Remote loads use the passed list, and a null or empty list returns early.
            List<HandCaptureData> handCaptureDatas =
                isLocalHand ? _handCapturePanelGUIMediator.HandCaptureDataContainer?.GetList : remoteHandCaptureDatas;

            if (handCaptureDatas.IsNullOrEmptyList()) return;

            for (int i = 0; i < handCaptureDatas.Count; i++)
            {
                HandCaptureData curHandCaptureData = handCaptureDatas[i];
                CreateHandSnapshotsFromSavedData(curHandCaptureData, handSnapshotRoot);
            }

            // Only local loads are broadcast, so data received from others is not sent back.
            if (isLocalHand) await _handCaptureSynchronisationMediator.RPC_SendHandSnapshots(handCaptureDatas);
        }

        private void CreateHandSnapshotsFromSavedData(HandCaptureData curHandCaptureData, Transform handSnapshotRoot)
        {
            HandSnapshot handSnapshot = _handCapturePanelGUIMediator.CreateHandFromPrefab();

            string handId = curHandCaptureData.Id;
            // Keeps the saved id instead of generating one, so the container and other users refer
            // to the same snapshot.
            handSnapshot.HandId = handId;

            // The stored handedness is cast through byte to the enum.
            Handedness handedness = (Handedness)(byte)curHandCaptureData.Handedness;

            // Names come from the current counters, so a rebuilt snapshot may get a different
            // number than it had when saved.
            int handSnapshotCounter = _handCapturePanelGUIMediator.GetHandSnapshotCounter(handedness);

            handSnapshot.SetHandedness(handedness);
            handSnapshot.GenerateName(handSnapshotCounter);

            SetHandSnaphotMesh(curHandCaptureData, handSnapshot);
            handSnapshot.HandColor = curHandCaptureData.HandColor;
            // The parent is set before SetTransform applies the saved transform data.
            handSnapshot.transform.SetParent(handSnapshotRoot);

            handSnapshot.SetTransform(curHandCaptureData);

            // Adds the snapshot to the mediator's list and hierarchy tree. The returned data is
            // not used.
            _handCapturePanelGUIMediator.AddHandSnapshot(handSnapshot);
        }

        private void SetHandSnaphotMesh(HandCaptureData curHandCaptureData, HandSnapshot handSnapshot)
        {
            Mesh td_Mesh = new Mesh();
            curHandCaptureData.MeshData.SetMeshProperty(td_Mesh);

            handSnapshot.SetMesh(td_Mesh);
        }

        private string GetSpacePath()
        {
            // The space folder is the scene start directory combined with the active scene item's
            // name.
            string universalDataPath = _sceneManagementMediator.SceneStartDirectory.FullSystemPath;
            string spaceName = _sceneManagementMediator.SerializationData.ActiveSceneItem.Name;

            return Path.Combine(universalDataPath, spaceName);
        }
    }
}
