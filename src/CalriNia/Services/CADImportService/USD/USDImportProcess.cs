/*
 * Imports a USD scene under the transform given at construction by running InputImport inside a
 * coroutine. Initialize stores the callbacks and creates a fresh temp folder for this import.
 * Start reports progress 0 and launches ImportRoutine, which hooks
 * MaterialImporter.OnResolveTexture for the length of the import, then unhooks it and deletes the
 * folder. Each texture request is resolved to a local file, downloaded into the temp folder first
 * when the imported file is an OmniFile, then loaded with AsyncImage and awaited by polling a
 * shared flag. Cancel unhooks the handler, stops the coroutine and fires the cancel callback once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using AsyncImageLibrary;
using Cysharp.Threading.Tasks;
using CalriNia.Ares.Pro.Omniverse;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.Omniverse;
using JetBrains.Annotations;
using pxr;
using Unity.Formats.USD;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CalriNia.Services.CADImportService.USD
{
    internal class USDImportProcess : ICalriNiaImportProcess
    {
        /// <summary>
        /// Name of the subfolder of Unity's temporary cache path that holds downloaded textures.
        /// </summary>
        private const string TEMP_OMNIVERSE_LOCAL_FILES = "Omniverse_Cache";

        /// <summary>
        /// The scene is imported under this transform. Initialize does not read its targetSceneRoot
        /// parameter.
        /// </summary>
        [NotNull] private readonly Transform _root;
        private readonly Material _defaultMaterial;
        
        /// <summary>
        /// These three fields hold the state of a single texture load. The resolve handler resets
        /// the flag before each load, and the AsyncImage callback sets the texture and then the
        /// flag.
        /// </summary>
        private bool _isFinishLoadingTexture;
        private Texture2D _foundTexture;
        private AsyncImage _imageToLoad;
        private string _texturesLocalFolder;

        public FileImportEventArgs FileImportEventArgs { get; private set; }
        
        private Action<FileImportEventArgs> _importCompleted;
        private Action<FileImportEventArgs> _importProgress;
        private Action<FileImportEventArgs> _importFailed;
        private Action<FileImportEventArgs> _importCanceled;

        private bool _isCanceled = false;
        private Coroutine _runningRoutine;

        internal USDImportProcess([NotNull] Transform root, Material defaultMaterial)
        {
            _root = root;
            _defaultMaterial = defaultMaterial;
        }

        public void Initialize([NotNull] Transform targetSceneRoot, FileImportEventArgs fileImportEventArgs,
            Action<FileImportEventArgs> importCompletedSuccessfully,
            Action<FileImportEventArgs> importProgressUpdated,
            Action<FileImportEventArgs> importFailed,
            Action<FileImportEventArgs> importCanceled)
        {
            FileImportEventArgs = fileImportEventArgs;
            _importCompleted = importCompletedSuccessfully;
            _importProgress = importProgressUpdated;
            _importFailed = importFailed;
            _importCanceled = importCanceled;
            
            string filename = Path.GetFileNameWithoutExtension(FileImportEventArgs.File.FullSystemPath);
            // The folder name adds the game time to the file name. For example, "pump.usd" at
            // Time.time 12.5 gives ".../Omniverse_Cache/pump_12.5".
            _texturesLocalFolder = Path.Combine(Application.temporaryCachePath,
                TEMP_OMNIVERSE_LOCAL_FILES,
                $"{filename}_{Time.time.ToString()}");

            // A folder left over with the same name is deleted with its contents before being
            // recreated, so each import starts empty.
            CreateTexturesDirectory();
           
            
        }

        public void Cancel()
        {
            _importCompleted = null;
            _importProgress = null;
            _importFailed = null;
            _isCanceled = true;
            // After this, no further texture requests reach this instance.
            MaterialImporter.OnResolveTexture -= MaterialImporter_OnResolveTexture;
            if (_runningRoutine is not null)
            {
                // Stopping the routine ends it at its current yield, so its closing steps do not
                // run. The handler removal above covers one of those steps.
                CalnoDex.RemoteStopCoroutine(_runningRoutine);
                _runningRoutine = null;
            }

            _importCanceled?.Invoke(FileImportEventArgs);
            _importCanceled = null;


        }
        
        /// <summary>
        /// Passed to InputImport as a delegate, so the running import can poll for cancellation.
        /// </summary>
        private bool IsCanceled()
        {
            return _isCanceled;
        }

        public void Cleanup()
        {
            _importCompleted = null;
            _importProgress = null;
            _importFailed = null;
            _importCanceled = null;
        }
        
        /// <summary>
        /// Must follow Initialize, because it uses the stored event args and callbacks.
        /// </summary>
        public void Start()
        {
            FileImportEventArgs.CurrentInternalStateIdentifier = "Started";
            FileImportEventArgs.ImportProgress = 0f;
            _importProgress?.Invoke(FileImportEventArgs);

            _runningRoutine = CalnoDex.RemoteStartCoroutine(ImportRoutine());
        }

        private System.Collections.IEnumerator ImportRoutine()
        {
            // If the FPS timer reports its time as elapsed, the import starts one frame later.
            if (CalriNia.VeldeLin.Utilities.CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
            {
                yield return null;
                
            }
            MaterialImporter.OnResolveTexture += MaterialImporter_OnResolveTexture;

            SceneImportOptions options = new SceneImportOptions
            {
                importCameras = false,
                materialImportMode = MaterialImportMode.ImportPreviewSurface,
            };

            // ImportArgs receives the callback delegates as they are at this point. Cancel's later
            // clearing of the fields does not change what ImportArgs already holds, which is why
            // cancellation reaches the import through IsCanceled.
            var importArgs = new InputImport.ImportArgs(_root,_importCompleted,_importProgress,_importFailed,FileImportEventArgs,IsCanceled,options);
            // Unity runs the nested enumerator to its end before the lines below execute.
            yield return InputImport.Import(importArgs);
            MaterialImporter.OnResolveTexture -= MaterialImporter_OnResolveTexture;

            DeleteTexturesDirectory();
            _runningRoutine = null;
        }

        private void CreateTexturesDirectory()
        {
            if (Directory.Exists(_texturesLocalFolder))
                Directory.Delete(_texturesLocalFolder, true);

            Directory.CreateDirectory(_texturesLocalFolder);
        }
        
        private void DeleteTexturesDirectory()
        {
            if (Directory.Exists(_texturesLocalFolder))
                Directory.Delete(_texturesLocalFolder, true);
        }
        
        /// <summary>
        /// Called by MaterialImporter for each texture while the handler is hooked. It returns null
        /// when no local file can be found, so the material gets no texture.
        /// </summary>
        private async UniTask<Texture2D> MaterialImporter_OnResolveTexture(SdfAssetPath textureAssetPath, bool isNormalMap, SceneImportOptions importOptions)
        {
            string texturePath = textureAssetPath.GetResolvedPath();

            // If the texture is located on Omniverse, then download it first
            if (FileImportEventArgs.File is OmniFile)
            {
                // Returns null when the download fails. File.Exists(null) is false, so the check
                // below then returns null.
                texturePath = await TryDownloadOmniverseTextureAsync(texturePath);
            }

            if (!File.Exists(texturePath))
                return null;

            // The flag is reset before the load, and WaitUntil polls it every Update until
            // AsyncImage_OnTextureLoad sets it. Because the fields are shared, each call relies on
            // no other load running at the same time.
            _isFinishLoadingTexture = false;
            _imageToLoad = new AsyncImage(texturePath);
            _imageToLoad.OnTextureLoad += AsyncImage_OnTextureLoad;
            _imageToLoad.Load();
            await UniTask.WaitUntil(IsFinishLoadingTexture,PlayerLoopTiming.Update);


            // if we found a texture, we set its wrap mode to clamp.
            if (_foundTexture !=null)
                _foundTexture.wrapMode = TextureWrapMode.Clamp;

            return _foundTexture;
        }
        
        private void AsyncImage_OnTextureLoad()
        {
            _foundTexture = _imageToLoad.Texture;
            _isFinishLoadingTexture = true;
        }

        private bool IsFinishLoadingTexture()
        {
            return _isFinishLoadingTexture;
        }

        /// <summary>
        /// Copies the source into the temp folder under its own file name, overwriting any file
        /// already there with that name. It returns the local path, or null on failure.
        /// </summary>
        private async Task<string> TryDownloadOmniverseTextureAsync(string sourcePath)
        {
            string imageNameExtension = Path.GetFileName(sourcePath);
            string localPath = Path.Combine(_texturesLocalFolder, imageNameExtension);
            
            Debug.Log($"Download Textures {sourcePath} into folder {localPath}");

            // The copy runs with no progress reporting and cannot be canceled.
            Result res = await OmniverseConnectorLocator.Instance.OmniverseConnector.Value.Client.CopyAsync(
                sourcePath,
                localPath,
                progress: null,
                token: System.Threading.CancellationToken.None,
                copyBehavior: CopyBehavior.Overwrite);

            if (res.IsOk())
            {
                Debug.Log($"Texture downloaded at {localPath}");
                return localPath;
            }
            else
            {
                Debug.LogError($"Download failed with error {res}");
                return null;
            }
        }        
    }
}
