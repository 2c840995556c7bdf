/*
 * Finds or creates the folders that scenes, exports and licensing use on disk. Static properties
 * build the 3D objects, Calrinia Space and licensing folder objects the first time they are read
 * and keep them. InitializeFolders picks the CAD and scene start directories, falls back to ROOT
 * for any missing path, and notifies the mediator. GenerateSceneRootDirectoriesAsync gets or
 * creates a folder named after the active scene, with a References subfolder inside it, and stores
 * the outcome in _rootDirectories. CreateExportDirectoriesAsync relies on that stored outcome to
 * give each model a hash-named folder under References and record its export file path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Utilities.FileIOUtils;
using CalriNia.Services.FileIOService;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SceneFolderManager
    {
        #region Static

        /// <remarks>Path to objects 3D in users three-dimensional asset library</remarks>
        public static string Objects3DFolderPath => Objects3DFolder.FullSystemPath;
        private static CalriNiaDirectory _objects3DFolder;
        /// <summary>
        /// The folder object is built on the first read and cached in the backing field, so every
        /// later read returns that same instance; the other static folder properties follow the
        /// same pattern.
        /// </summary>
        public static CalriNiaDirectory Objects3DFolder
        {
            get
            {
                if (_objects3DFolder != null) return _objects3DFolder;
                _objects3DFolder = new CalriNiaDirectory(@"root\knownfolders\3d objects\", true, false);
                return _objects3DFolder;
            }
        }

        public static string SpaceFolderPath => CalriniaSpaceFolder.FullSystemPath;

        private static CalriNiaDirectory _spaceFolder;

        public static CalriNiaDirectory CalriniaSpaceFolder
        {
            get
            {
                if (_spaceFolder != null) return _spaceFolder;
                _spaceFolder = new CalriNiaDirectory(@"root\knownfolders\3d objects\Calrinia Space\", true, false);
                return _spaceFolder;
            }
        }


        public const string LICENSING_FOLDER_NAME = @"Licensing";
        public const string LICENSING_FILE_NAME = @"LicenseServer.lic";
        /// <summary>
        /// The licensing folder's display path holds the folder's system path ('\\'-separated), here in this platform's form.
        /// </summary>
        public static string LicensingFolderPath => LicensingFolder.FullDisplayPath.Replace('\\', Path.DirectorySeparatorChar);

        private static CalriNiaDirectory _licensingFolder;

        public static CalriNiaDirectory LicensingFolder
        {
            get
            {
                if (_licensingFolder != null) return _licensingFolder;

                // The licensing folder lies inside the Calrinia Space folder, while
                // LicensingFolderPath gives its display path rather than its system path.
                _licensingFolder = new CalriNiaDirectory(Path.Combine(CalriniaSpaceFolder.FullSystemPath, LICENSING_FOLDER_NAME), true, false);
                return _licensingFolder;
            }
        }

        #endregion

        [Inject]
        private readonly SceneManagementMediator _mediator;
        private const string REFERENCE_FOLDER_NAME = "References";
        /// <summary>
        /// Only GenerateSceneRootDirectoriesAsync assigns this field, and
        /// CreateExportDirectoryAsync reads it, so the root directories must be generated before
        /// any export folders are created.
        /// </summary>
        private SceneDirectories _rootDirectories;
        /// <summary>
        /// Both start directories stay null until InitializeFolders runs.
        /// </summary>
        private ICalriNiaDirectory _cadStartDirectory;
        public ICalriNiaDirectory SceneStartDirectory => _sceneStartDirectory;

        private ICalriNiaDirectory _sceneStartDirectory;
        public ICalriNiaDirectory CadStartDirectory => _cadStartDirectory;

        /// <summary>
        /// For both the scene folder and its References subfolder, the method first tries to open
        /// an existing folder and creates one only when that lookup fails, so it can be called
        /// repeatedly for the same scene.
        /// </summary>
        public async UniTask<SceneDirectories> GenerateSceneRootDirectoriesAsync()
        {
            ICalriNiaDirectory directory = _mediator.SceneStartDirectory;
            AresSceneItem sceneItem = _mediator.SerializationData.ActiveSceneItem;

            _rootDirectories = new SceneDirectories()
            {
                SceneRootResult = await directory.GetSubDirectoryWithResultAsync(sceneItem.Name)
            };

            if (!_rootDirectories.SceneRootResult.Success)
            {
                _rootDirectories.SceneRootResult = await directory.CreateDirectoryWithResultAsync(sceneItem.Name);
            }

            // If the scene folder can be neither found nor created, the method logs the first
            // recorded exception and returns early, leaving ReferencesResult unset.
            if (!_rootDirectories.SceneRootResult.Success)
            {
                await UniTask.SwitchToMainThread();
                Debug.LogException(_rootDirectories.SceneRootResult.ExceptionStack.FirstOrDefault());
                return _rootDirectories;
            }

            _rootDirectories.ReferencesResult =
                    await _rootDirectories.SceneRootResult.Result.GetSubDirectoryWithResultAsync(REFERENCE_FOLDER_NAME);

            if (!_rootDirectories.ReferencesResult.Success)
            {
                _rootDirectories.ReferencesResult =
                        await _rootDirectories.SceneRootResult.Result.CreateDirectoryWithResultAsync(REFERENCE_FOLDER_NAME);
            }

            // A failure at this level is only logged, so callers have to check
            // ReferencesResult.Success themselves before using the folder.
            if (!_rootDirectories.ReferencesResult.Success)
            {
                await UniTask.SwitchToMainThread();
                Debug.LogException(_rootDirectories.ReferencesResult.ExceptionStack.FirstOrDefault());
            }

            return _rootDirectories;
        }

        /// <summary>
        /// Processing stops at the first mapping whose folder cannot be prepared. With three
        /// mappings where the second fails, the returned list holds only the first one, and the
        /// third is never attempted.
        /// </summary>
        public async Task<List<ExportMapping>> CreateExportDirectoriesAsync(List<ExportMapping> foldersToExport)
        {
            List<ExportMapping> modelsToExport = new List<ExportMapping>(foldersToExport.Count);

            foreach (ExportMapping exportMapping in foldersToExport)
            {
                if (!await CreateExportDirectoryAsync(exportMapping))
                {
                    Debug.LogError($"Export failed for model: {exportMapping.ModelItem}");
                    break;
                }

                modelsToExport.Add(exportMapping);
            }

            return modelsToExport;
        }

        private async UniTask<bool> CreateExportDirectoryAsync(ExportMapping mapping)
        {
            ICalriNiaFile importFile = mapping.SceneFile.LocalModelData.ImportArgs.File;
            string fileName = importFile.FileName;
            // The subfolder name comes from hashing the source file's display path, so the same
            // source path gives the same folder name, and the get-before-create step below reuses
            // that folder on a repeated export.
            string hashValue = Crc32.GetAsHash(importFile.FullDisplayPath);
            // Keeps the text before the first dot, so "pump.v2.step" is exported as "pump.peldevik".
            string fileNameWithoutExtension = fileName.Split('.')[0];
            string exportedFileName = $"{fileNameWithoutExtension}.peldevik";
            // This reads the References folder from _rootDirectories, which
            // GenerateSceneRootDirectoriesAsync must already have filled.
            ICalriNiaDirectory referencesNode = _rootDirectories.ReferencesDirectory;

            IOResult<ICalriNiaDirectory> newDirectory = await referencesNode.GetSubDirectoryWithResultAsync(hashValue);
            if (!newDirectory.Success)
            {
                newDirectory = await referencesNode.CreateDirectoryWithResultAsync(hashValue);
            }

            if (!newDirectory.Success)
            {
                await UniTask.SwitchToMainThread();
                Debug.LogException(newDirectory.ExceptionStack.FirstOrDefault());
                return false;
            }

            // The mapping is updated only after its folder exists, so a failed mapping keeps its
            // earlier ExportDirectory and source path.
            AddExportPathInformation(mapping, newDirectory.Result, exportedFileName);

            return true;
        }

        private static void AddExportPathInformation(ExportMapping mapping, ICalriNiaDirectory exportedHashDirectory, string exportedFileName)
        {
            mapping.ExportDirectory = exportedHashDirectory;
            // No separator is added here; the file name is appended directly after the directory's
            // FullDisplayPath.
            string filePath = $"{exportedHashDirectory.FullDisplayPath}{exportedFileName}";
            mapping.ModelItem.SaveSourceFilePath(filePath);
        }

        /// <summary>
        /// The Yield followed by SwitchToTaskPool moves the file system checks off the calling
        /// thread, and the method switches back to the main thread before it calls the mediator.
        /// </summary>
        public async UniTask CreateSceneFoldersAsync()
        {
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();
            // This builds a new directory object from the same path as CalriniaSpaceFolder rather
            // than reading the cached static instance.
            CalriNiaDirectory rootSpaceDirectory = new CalriNiaDirectory(@"root\knownfolders\3d objects\Calrinia Space\", true, false);

            string savedSceneFolderPath = Path.Combine(rootSpaceDirectory.FullSystemPath, "Saved Spaces");

            if (!Directory.Exists(savedSceneFolderPath))
            {
                Directory.CreateDirectory(savedSceneFolderPath);
            }
            
            // InitializeDemo runs before OnInitializationFinished, so the mediator is only told
            // initialization is done once the demo setup has run.
            await UniTask.SwitchToMainThread();
            _mediator.InitializeDemo();
            _mediator.OnInitializationFinished();
        }

        public void InitializeFolders()
        {
            // In demo mode the CAD start folder comes from the registry's demo path, while the
            // scene folder always uses the same path.
            string cadPath = _mediator.IsDemo ? _mediator.SceneObjectRegistry.CadDemoDirectoryPath : _mediator.SceneObjectRegistry.CadStartDirectoryPath;
            string scenePath = _mediator.SceneObjectRegistry.SceneDirectoryPath;

            _cadStartDirectory = new CalriNiaDirectory(cadPath, false, false);
            _sceneStartDirectory = new CalriNiaDirectory(scenePath, false, false);

            // Each missing path is logged and its directory replaced with ROOT, so neither start
            // directory is left pointing at a folder that does not exist.
            if (!Directory.Exists(cadPath))
            {
                Debug.LogError("Start CAD directory does not exist.");
                _cadStartDirectory = CalriNiaDirectory.ROOT;
            }

            if (!Directory.Exists(scenePath))
            {
                Debug.LogError("Start Scene directory does not exist.");
                _sceneStartDirectory = CalriNiaDirectory.ROOT;
            }

            // The mediator is notified after both directories are settled, including when one of
            // them has fallen back to ROOT.
            _mediator.OnDirectoryDetermined();
        }

        /// <summary>
        /// Only the first character of the last backslash-separated segment is upper-cased. For
        /// example, "C:\data\scene" becomes "C:\data\Scene", and null returns an empty string. The
        /// last segment must not be empty, because lastPath[0] is indexed directly.
        /// </summary>
        public static string CapitalizeFolderName(string folderPath)
        {
            if (folderPath == null)
            {
                return "";
            }
            string[] path = folderPath.Split('\\');
            string lastPath = path.Last();
            string capitalizedPath = lastPath[0].ToString().ToUpper() + lastPath.Substring(1);
            string result = path[0] + "\\";

            for (int i = 1; i < path.Length - 1; i++)
            {
                // Path.Combine inserts the platform's own separator, so on systems other than
                // Windows the rebuilt path mixes the leading backslash with that separator.
                result = Path.Combine(result, path[i]);
            }

            result = Path.Combine(result, capitalizedPath);

            return result;
        }
    }

    /// <summary>
    /// SceneFile supplies the imported source file, and AddExportPathInformation fills
    /// ExportDirectory and writes the export path into ModelItem.
    /// </summary>
    public class ExportMapping
    {
        public SceneFileInfo SceneFile;
        public ModelDataItem ModelItem;
        public ICalriNiaDirectory ExportDirectory;
    }
}
