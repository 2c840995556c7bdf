/*
 * Keeps a name-keyed dictionary of dropdown entries, each built from an image in a Skybox folder
 * under a 3D Objects root, and applies a chosen image as the texture of the mediator's custom
 * skybox material. The constructor makes sure the folder exists and starts a scan without waiting,
 * so the dictionary may still be filling after it returns. Each scan re-reads the folder, drops
 * entries whose files are gone and adds entries for new files one at a time; lookups by index
 * re-read the folder too.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.Services.FileIOService;
using UnityEngine;
using UtilityBox;
using FileIOUtil = UtilityBox.FileIOUtil;

namespace CalriNia.ARES.Runtime.Skybox
{
    public class CustomSkyboxLoader
    {
        private const string SKYBOX = "Skybox";

        private const string THUMBNAIL_PREFIX = "thumb-";

        private SkyboxMediator _skyboxMediator;

        private CalriNiaDirectory _skyboxRootFolder;

        private CalriNiaDirectory _3dObjectRootFolder;

        public Dictionary<string, DropDownItemContainer> SkyboxDropDownItems = new Dictionary<string, DropDownItemContainer>();

        private Vector2Int _thumbnailSize = new Vector2Int(300, 150);

        public CustomSkyboxLoader(SkyboxMediator skyboxMediator)
        {
            _skyboxMediator = skyboxMediator;

            // Create the Skybox folder if it doesn't exist
            _3dObjectRootFolder = new CalriNiaDirectory(@"root\knownfolders\3d objects\Calrinia Space\", true, false);
            string skyboxRootFolder3dObjectPath = Path.Combine(_3dObjectRootFolder.FullSystemPath, SKYBOX);

            if (!FileIOUtil.IsDirectoryExist(skyboxRootFolder3dObjectPath, false))
            {
                FileIOUtil.CreateDirectory(skyboxRootFolder3dObjectPath, false);
            }

            _skyboxRootFolder = new CalriNiaDirectory(skyboxRootFolder3dObjectPath, false, false);

            // Create thumbnails from the skybox picture in the custom skybox folder
            CreateSkyboxThumbnailsAsync();
        }

        /// <summary>
        /// Declared async void, so callers cannot await it and exceptions are not returned to them;
        /// await CreateSkyboxThumbnailsAsyncTask when completion matters.
        /// </summary>
        public async void CreateSkyboxThumbnailsAsync()
        {
            await CreateSkyboxThumbnailsAsyncTask();
        }

        /// <summary>
        /// Lists jpg, jpeg and png files, then narrows them with FileIOUtil filters on the Hidden
        /// attribute and on names containing the thumb- prefix; returns null, not an empty list,
        /// when nothing is found.
        /// </summary>
        private async Task<List<FileInfo>> GetCustomSkyboxFileInfoListAsync()
        {
            string directoryPath = _skyboxRootFolder.FullSystemPath;
            string[] supportedFormats = new string[] { "jpg", "jpeg", "png" };

            FileInfo[] fileInfoArray = await AsyncFileIOUtil.GetFilesInDirectoryAsync(directoryPath, supportedFormats, false);

            if (fileInfoArray.IsNullOrEmptyList())
            {
                return null;
            }

            return FileIOUtil.SelectFilesIfNameContains(
                FileIOUtil.SelectFilesByAttributes(fileInfoArray, FileAttributes.Hidden, true),
                THUMBNAIL_PREFIX, true);
        }

        /// <summary>
        /// Entries are keyed by file name, so a file kept under the same name is not reloaded even
        /// if its content changed.
        /// </summary>
        public async Task CreateSkyboxThumbnailsAsyncTask()
        {
            List<FileInfo> customSkyboxFileInfos = await GetCustomSkyboxFileInfoListAsync();

            if (customSkyboxFileInfos == null)
            {
                return;
            }

            RemoveNonExistedDropdownItems(customSkyboxFileInfos);

            // Create thumbnail if not exist yet
            foreach (FileInfo file in customSkyboxFileInfos)
            {
                await CreateCustomSkyboxDropDownItemsAsync(file);
            }
        }

        /// <summary>
        /// Remove items from the dictionary if the underlying file is removed
        /// </summary>
        /// <param name="customSkyboxFileInfos"></param>
        private void RemoveNonExistedDropdownItems(IEnumerable<FileInfo> customSkyboxFileInfos)
        {
            // Keys are copied first because removing from a Dictionary while enumerating its Keys
            // throws. Example: keys a.png and b.jpg with files b.jpg and c.png removes a.png.
            var keysToRemove = new List<string>(SkyboxDropDownItems.Keys);

            IEnumerable<string> localCustomSkyboxFileNames = customSkyboxFileInfos.Select(file => file.Name);

            // Select the keys from the dictionary that do not exist in the fileNames
            IEnumerable<string> keysToRemoveFiltered =
                keysToRemove.Except(localCustomSkyboxFileNames);

            // Remove the key-value pairs based on the matching keys
            foreach (string key in keysToRemoveFiltered)
            {
                SkyboxDropDownItems.Remove(key);
            }
        }

        /// <summary>
        /// The index counts into a freshly read, filtered file list, not into SkyboxDropDownItems;
        /// returns null for an empty folder or an out-of-range index.
        /// </summary>
        public async Task<FileInfo> GetCustomSkyboxFileInfo(int index)
        {
            List<FileInfo> supportedSkyboxFileInfos = await GetCustomSkyboxFileInfoListAsync();

            if (supportedSkyboxFileInfos.IsNullOrEmptyList())
            {
                Debug.Log("customSkyboxFileInfos is not valid");
                return null;
            }

            if (supportedSkyboxFileInfos.IsValidIndex(index))
            {
                return supportedSkyboxFileInfos[index];
            }

            Debug.Log("Found invalid custom skybox file index");
            return null;
        }

        /// <summary>
        /// Loads the full image as the sprite source; every label is the fixed text thumbnailLabel.
        /// </summary>
        private async Task CreateCustomSkyboxDropDownItemsAsync(FileInfo curFileInfo)
        {
            if (SkyboxDropDownItems.ContainsKey(curFileInfo.Name))
            {
                return;
            }

            (Texture2D texture, string msg) = await TextureUtil.LoadTextureAsyncTask(curFileInfo.FullName);

            DropDownItemContainer
                customSkyboxItem = new DropDownItemContainer(TextureUtil.GetSpriteFromTexture(texture), "thumbnailLabel");
            SkyboxDropDownItems.Add(curFileInfo.Name, customSkyboxItem);
        }

        /// <summary>
        /// Existence is checked on the given full path, but loading goes by name inside the skybox
        /// folder and runs without waiting, so the path log comes before the texture is applied.
        /// </summary>
        public void LoadCustomSyboxTexture(FileInfo fileInfo)
        {
            if (FileIOUtil.FileExists(fileInfo.FullName))
            {
                LoadCustomSyboxTextureAsync(fileInfo.Name);
                Debug.Log("Skybox Path: " + fileInfo.FullName);
            }
            else
            {
                string msg = "No supported skybox image found";
                HudNotification.Instance.ToastMessageWorldspace.Show(msg, null, 3);
                Debug.Log(msg);
            }
        }

        private async void LoadCustomSyboxTextureAsync(string textureName)
        {
            // A missing file or failed load only logs an error, leaving the material's current
            // texture in place.
            var textureFileIO = _skyboxRootFolder.GetFile(textureName);

            if (textureFileIO.Exists())
            {
                (Texture2D texture, string message) = await TextureUtil.LoadTextureAsyncTask(textureFileIO.FullSystemPath);

                if (texture != null)
                {
                    _skyboxMediator.CustomSkyboxMaterial.mainTexture = texture;
                }
                else
                {
                    Debug.LogError("Loading texture failed: " + message);
                }
            }
            else
            {
                Debug.LogError("File not exist: " + textureFileIO.FullSystemPath);
            }
        }
    }
}
