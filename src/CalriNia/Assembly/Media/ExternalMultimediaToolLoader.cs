using System.Threading.Tasks;
using UnityEngine;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif
using CalriNia.ARES.Systems.MultimediaTool;
using CalriNia.Assembly.Utilities;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;

namespace CalriNia.Assembly.Media
{
    /// <summary>
    /// The external multimedia tool loader allows the user to add media items, which are visible in the IRE upon launch.
    /// The ARES MultiMediaTool.cs class is utilized in this case.
    /// This script mainly serves as an Overridable system tool to import external files into the systems
    /// to support a trainings mode.
    /// </summary>
    public class ExternalMultimediaToolLoader : Singleton<ExternalMultimediaToolLoader>
    {
        /// <summary>
        /// Media Player Prefab References
        /// </summary>
        [Header("Media Player Prefabs (Project References)")]
        [SerializeField]
        private GameObject _videoPlayerPrefab;

        [SerializeField]
        private GameObject _pdfReaderPrefab;

        [SerializeField]
        private GameObject _ImageReaderPrefab;

        [SerializeField]
        private bool _isTrainingMode;

        /// <summary>
        /// List constituting the items.
        /// This IList can be filled with the Editor-Window: ExternalMultimediaToolLoaderWindow.
        /// Replacement in the editor Window will happen on next play-mode start.
        /// Free spawns could be added with CreateMultiMediaItem()
        /// </summary>
        [SerializeField]
        public List<ExternalMultimediaData> ForcedMultimediaItemsList = new List<ExternalMultimediaData>();

        private List<MultimediaItemData> _multimediaToolItemsList = new List<MultimediaItemData>();

        /// <summary>
        /// Enable Hook.
        /// </summary>
        private async void OnEnable()
        {
            // Wait a frame until everything is finished.
            await Task.Yield();
            _isTrainingMode =  AppManager.CurrentAppMode == AppMode.Training;
            AppManager.AppModeSwitched += (sender, mode) =>
            {
                _isTrainingMode = mode == AppMode.Training;
            };
        }

        /// <summary>
        /// A wrapper and overridable method to update the MultiMediaToolItems from the imported ExternalMultimedia Data
        /// </summary>
        [ContextMenu("ForceReset")]
        public void OverrideMultiMediaList()
        {
            ConvertExternalDataToMediaData();
        }

        /// <summary>
        /// Helper function to update the MultimediaToolItems from the ExternalMultiMediaData that was imported.
        /// </summary>
        public void ConvertExternalDataToMediaData()
        {
            DeleteAllMediaItems();
            foreach (var externalMultimediaData in ForcedMultimediaItemsList)
            {
                var addedMultiMedianItem = CreateMultiMediaItem(externalMultimediaData);
                SpawnMediaPlayer(addedMultiMedianItem, true);
            }
        }

        /// <summary>
        /// Creates a new MultiMedia Item from an external Media with its corresponding path
        /// </summary>
        public MultimediaItemData CreateMultiMediaItem(ExternalMultimediaData mediaData)
        {
            return CreateMultiMediaItem(mediaData.MediaFullPath, mediaData.SpawnTransform, true);
        }

        /// <summary>
        /// Creates and accepts a new media item.
        /// </summary>
        public MultimediaItemData CreateMultiMediaItem(string filePath, Transform spawnParent, TransformData transformData)
        {
            MultimediaItemData multimediaToolNewItem = new MultimediaItemData();
        
            // Set the CalriNiafile as a local file
            var calriNiaFile = new Services.FileIOService.CalriNiaFile(filePath);
            multimediaToolNewItem.CurrentCalriNiaFile = calriNiaFile;

            // Set position and rotation.
            multimediaToolNewItem.ParentSpawnTransform = spawnParent;

            multimediaToolNewItem.SpawnPosition = transformData.Position;
            multimediaToolNewItem.SpawnRotation = transformData.Rotation;
            multimediaToolNewItem.DefaultSpawnPosition = transformData.Position;

            // Add to list
            _multimediaToolItemsList.Add(multimediaToolNewItem);

            // Return the item for any further modification
            return multimediaToolNewItem;
        }
        
        /// <summary>
        /// Creates and accepts a new media item.
        /// </summary>
        public MultimediaItemData CreateMultiMediaItem(string filePath, Transform spawnParent, bool setAsParent = true)
        {
            MultimediaItemData multimediaToolNewItem = new MultimediaItemData();

            // Set the CalriNiafile as a local file
            var calriNiaFile = new Services.FileIOService.CalriNiaFile(filePath);
            multimediaToolNewItem.CurrentCalriNiaFile = calriNiaFile;
        
            // Set position and rotation.
            multimediaToolNewItem.SpawnPosition = spawnParent.position;
            var eulerRotationToSet = Quaternion.Euler(0, spawnParent.rotation.eulerAngles.y, 0);
            multimediaToolNewItem.SpawnRotation = eulerRotationToSet;
            multimediaToolNewItem.DefaultSpawnPosition = spawnParent.position;

            // Add to list
            _multimediaToolItemsList.Add(multimediaToolNewItem);

            if (setAsParent)
            {
                multimediaToolNewItem.ParentSpawnTransform = spawnParent;
            }
            
            // Return the item for any further modification
            return multimediaToolNewItem;
        }

        /// <summary>
        /// Spawns Media players current list
        /// </summary>
        private void SpawnAllMediaItems()
        {
            foreach (var multimediaToolItemData in _multimediaToolItemsList)
            {
                SpawnMediaPlayer(multimediaToolItemData);
            }
        }

        /// <summary>
        /// Deletes all current media items.
        /// </summary>
        private void DeleteAllMediaItems()
        {
            for (int i = 0; i < _multimediaToolItemsList.Count; i++)
            {
                if(_multimediaToolItemsList[i].CurrentMediaPlayer != null)
                {
                    Destroy(_multimediaToolItemsList[i].CurrentMediaPlayer);
                } 
            }

            _multimediaToolItemsList.Clear();
        }


        /// <summary>
        /// Spawns the corresponding media-player type and sets its file
        /// </summary>
        public void SpawnMediaPlayer(MultimediaItemData sentItem, bool active = true)
        {
            GameObject playerPrefabToSpawn;
            switch (sentItem.Type)
            {
                case MultimediaItemData.MediaType.Image:
                    playerPrefabToSpawn = _ImageReaderPrefab;
                    break;
                case MultimediaItemData.MediaType.Pdf:
                    playerPrefabToSpawn = _pdfReaderPrefab;
                    break;
                case MultimediaItemData.MediaType.Video:
                    playerPrefabToSpawn = _videoPlayerPrefab;
                    break;
                default:
                    playerPrefabToSpawn = null;
                    break;
            }

            if (playerPrefabToSpawn == null)
            {
                Debug.LogError($"Media Type {sentItem.Type} is currently not supported!");
                return;
            }

            if (sentItem.CurrentMediaPlayer == null)
            {
                var spawnedMediaPlayer = Instantiate(playerPrefabToSpawn, sentItem.SpawnPosition,
                    sentItem.SpawnRotation, sentItem.ParentSpawnTransform);
                sentItem.CurrentMediaPlayer = spawnedMediaPlayer;
                spawnedMediaPlayer.SetActive(active);

                if (_isTrainingMode && sentItem.Type == MultimediaItemData.MediaType.Video)
                {
                    return;
                }
                
                spawnedMediaPlayer.GetComponent<MultimediaPlayerBasePanelGUI>().Init(sentItem);
            }
            else
            {
                if (sentItem.CurrentMediaPlayer.activeSelf)
                {
                    return;
                }
                
                if(sentItem.Type == MultimediaItemData.MediaType.Video && _isTrainingMode)
                    return;

                sentItem.CurrentMediaPlayer.SetActive(true);
                sentItem.CurrentMediaPlayer.GetComponent<MultimediaPlayerBasePanelGUI>().Open();
            }
        }
    }
}
