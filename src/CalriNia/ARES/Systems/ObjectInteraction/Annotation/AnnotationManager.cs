/*
 * Keeps the local set of drawn annotations, creates them from pointer input or from saved data,
 * and hands every change to the synchronisation mediator and to AnnotationUpdated listeners.
 * Initialize must run first, because it seeds the per-mode counters that both AnnotationStarted
 * and InstantiateAnnotationObject read. Stamp images are listed off the main thread, then loaded
 * into textures on the main thread, and offered in a dropdown whose selection chooses the next
 * stamp. Each new object is cloned from a template in the objects container, parented under the
 * annotation root, subscribed to delete and manipulation events, and added to
 * AllAnnotationObjects. Remote calls find objects in that list by Id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.Services.FileIOService;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace CalriNia.ARES.Systems.ObjectInteraction.Annotation
{
    /// <summary>
    /// Plain class with injected fields rather than a MonoBehaviour, so it relies on Zenject to
    /// fill the mediators before Initialize is called.
    /// </summary>
    public class AnnotationManager
    {
        [Inject]
        private AnnotationMediator _annotationMediator;

        [Inject]
        private AnnotationSynchronisationMediator _annotationSynchronisationMediator;

        /// <summary>
        /// Raised for adds, updates and deletions; the args carry the live AllAnnotationObjects
        /// list itself, not a snapshot.
        /// </summary>
        public event Action<AnnotationUpdateArgs> AnnotationUpdated;
        /// <summary>
        /// Handed to each drawing started by AnnotationStarted, so it must be assigned before the
        /// first point is added.
        /// </summary>
        public Transform CursorTransform;
        public AnnotationMode CurrentAnnotationMode { get => _currentAnnotationMode; set => _currentAnnotationMode = value; }
        public Handedness CurrentAnnotationHandType { get; set; } = Handedness.Right;
        /// <summary>
        /// Colour and thickness are read when a drawing starts, so changing them affects only later
        /// drawings.
        /// </summary>
        public Color AnnotationColor = Color.red;
        public float AnnotationThickness = 0.0075f;
        /// <summary>
        /// Single registry of live annotations; remote sync, deletion and counter resets all search
        /// or rebuild from this list.
        /// </summary>
        public readonly List<BaseDrawObject> AllAnnotationObjects = new List<BaseDrawObject>();
        
        private ManipulationPanelMediator _manipulationPanelMediator => _annotationMediator.ManipulationPanelMediator;
        private AnnotationObjectsContainer _annotationObjectsContainer => _annotationMediator.AnnotationObjectsContainer;
        private Transform _annotationRoot => CalnoDex.AppWorldService.AnnotationRoot.transform;
        private BaseDrawObject _currentAnnotationObject;

        private AnnotationMode _currentAnnotationMode = AnnotationMode.FreeDraw2D;
        private const string ANNOTATIONS_FOLDER_NAME = "Annotations";
        /// <summary>
        /// Filled by InitializeNotationDropdownAsync; dropdown indexes map one to one onto this
        /// list because the item containers are built from it in the same order.
        /// </summary>
        private List<Texture> _notationStampsTextures = new List<Texture>();
        private List<DropDownItemContainer> _notationDropDownItemContainers = new List<DropDownItemContainer>();
        private CanvasRegularDropDown _notationDropDown;
        /// <summary>
        /// Null means no stamp is selected, which makes AnnotationStarted ignore input while in
        /// stamp mode.
        /// </summary>
        private Texture _currentNotationTexture;
        /// <summary>
        /// Taken only in SyncRemoteMovement.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// Lower-case and without a dot, because GetSupportedFiles compares the lower-cased text
        /// after the last dot.
        /// </summary>
        private readonly List<string> _supportedStampsFileExtensions = new List<string>() { "jpg", "jpeg", "png" };
        /// <summary>
        /// Next number to give per mode; for example the first LineDraw gets 1 and the map then
        /// holds 2.
        /// </summary>
        private Dictionary<AnnotationMode, int> _annotationCounterMap = new Dictionary<AnnotationMode, int>();
        public bool HasAnnotations => AllAnnotationObjects.Count > 0;

        /// <summary>
        /// Must be called once, since Dictionary.Add throws on a duplicate key if the counters are
        /// seeded twice.
        /// </summary>
        public void Initialize()
        {
            _annotationCounterMap.Add(AnnotationMode.FreeDraw2D, 1);
            _annotationCounterMap.Add(AnnotationMode.FreeDraw3D, 1);
            _annotationCounterMap.Add(AnnotationMode.LineDraw, 1);
            _annotationCounterMap.Add(AnnotationMode.SquareDraw, 1);
            _annotationCounterMap.Add(AnnotationMode.ArrowDraw, 1);
            _annotationCounterMap.Add(AnnotationMode.CircleDraw, 1);
            _annotationCounterMap.Add(AnnotationMode.StampsNotation, 1);
            _annotationCounterMap.Add(AnnotationMode.TextBoxNotation, 1);
            // Not awaited, so the folder may still be under creation when Initialize returns, and
            // a failure there does not reach the caller.
            CreateAnnotationFolderAsync();
            _manipulationPanelMediator.ManipulationTriggered += ManipulationMediator_ManipulationTriggered;
            }

        /// <summary>
        /// When model objects are manipulated, circle annotations attached to those nodes refit
        /// their bounds, and listeners get a refresh once manipulation is disabled.
        /// </summary>
        private void ManipulationMediator_ManipulationTriggered(
            IEnumerable<Services.HierarchyService.HierarchyTreeElement> affectedElements, bool isEnable)
        {
            // Deferred LINQ query; it is only enumerated in the loop below, after the empty check.
            var affectedElementsList = affectedElements.Where(i =>
                i.HierarchyTreeElementType == Services.HierarchyService.HierarchyTreeElementType.ModelObject);
            // With no annotations nothing can need recalculation or a refresh, so even the disable
            // notification is skipped.
            if (AllAnnotationObjects.Count == 0)
            {
                return;
            }

            foreach (var element in affectedElementsList)
            {
                // Only nodes carrying a BaseDrawObject in CircleDraw mode are touched; other model
                // objects are passed over.
                var annotationObj = element.ModelNode.GetComponent<BaseDrawObject>();
                if (annotationObj != null && annotationObj.CurrentAnnotationMode == AnnotationMode.CircleDraw)
                {
                    ((CircleDrawObject)annotationObj).RecalculateBound();
                }
            }

            // A null name with Update mode asks listeners to refresh in general rather than for
            // one annotation.
            if (!isEnable)
            {
                OnAnnotationUpdated(null, AnnotationUpdateMode.Update);
            }
        }

        /// <summary>
        /// Makes sure the user-side Annotations folder exists so GetStencilFilesAsync can list it;
        /// the exception is logged and rethrown.
        /// </summary>
        private async Task CreateAnnotationFolderAsync()
        { 
            try
            {
                // Directory work runs on a pool thread to keep it off the Unity main thread.
                await Task.Run(() =>
                {
                    var sharedHoloLighDir = new CalriNiaDirectory("root\\knownfolders\\3d objects\\Calrinia Space\\", true, false);
                    Directory.CreateDirectory(Path.Combine(sharedHoloLighDir.FullSystemPath, ANNOTATIONS_FOLDER_NAME));
                });
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                throw;
            }
        }

        /// <summary>
        /// Loads all stamp textures, builds the dropdown items, wires selection to
        /// SetNotationDropdownIndex and preselects the first stamp.
        /// </summary>
        public async Task InitializeNotationDropdownAsync(AnnotationPanel annotationPanel)
        {
            _notationStampsTextures = await GetNotationStampsTexturesAsync();
            _notationDropDown = annotationPanel.RegularDropDown;
            await InitStencilDropdownContainerAsync();
            _notationDropDown.InitializeDropDownItems(_notationDropDownItemContainers, SetNotationDropdownIndex);
            // Assumes at least one stamp file was found, because index 0 is read without a check.
            _currentNotationTexture = _notationStampsTextures[0];
        }

        /// <summary>
        /// Builds one icon-and-text item per texture in list order, so dropdown index n is texture
        /// n.
        /// </summary>
        private async UniTask InitStencilDropdownContainerAsync()
        {
            _notationDropDownItemContainers.Clear();
            foreach (var texture in _notationStampsTextures)
            {
                var tex2D = (Texture2D)texture;
                // Sprite spans the whole texture with a centred pivot; the cast requires every
                // entry to be a Texture2D, which LoadTextureAsync provides.
                var sprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), new Vector2(0.5f, 0.5f));
                var container = new DropDownItemContainer()
                {
                    UseLocaID = false,
                    UseIcon = true,
                    UseText = true,
                    Text = texture.name,
                    IconSprite = sprite
                };
                _notationDropDownItemContainers.Add(container);
                // Yields a frame after each item so building many sprites does not stall one
                // frame.
                await UniTask.Yield();
            }
        }

        /// <summary>
        /// Called by the dropdown; also re-arms stamp mode after a placed stamp cleared the current
        /// texture.
        /// </summary>
        private void SetNotationDropdownIndex(int index)
        {
            _currentNotationTexture = _notationStampsTextures[index];
        }

        private async Task<List<Texture>> GetNotationStampsTexturesAsync()
        {
            // Stamps come from two places: the bundled StreamingAssets folder and the user folder
            // created by CreateAnnotationFolderAsync.
            var annotationStreamingAssetsPath = Path.Combine(Application.streamingAssetsPath, ANNOTATIONS_FOLDER_NAME);

            var object3dAnnotationsPath = new CalriNiaDirectory("root\\knownfolders\\3d objects\\Calrinia Space\\", true, false);
            var object3dFolderPath = object3dAnnotationsPath.FullSystemPath + ANNOTATIONS_FOLDER_NAME;

            try
            {
                var filePaths = await GetStencilFilesAsync(annotationStreamingAssetsPath, object3dFolderPath);
                return await GetAnnotationTexturesFromFilePathAsync(filePaths);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                throw;
            }
        }

        /// <summary>
        /// Lists both folders on the task pool and returns to the main thread, because the caller
        /// loads textures that need it.
        /// </summary>
        private async UniTask<List<string>> GetStencilFilesAsync(string streamingAssetAnnotationPath, string object3dAnnotationPath)
        {
            await UniTask.Yield();

            await UniTask.SwitchToTaskPool();
            var streamingAssetDir = new CalriNiaDirectory(streamingAssetAnnotationPath, false);
            var streamingAssetContent = await streamingAssetDir.GetDirectoryContentAsync();
            List<string> streamingAssetfiles = new List<string>();
            foreach (var streamingAssetFile in streamingAssetContent.Files)
            {
                streamingAssetfiles.Add(streamingAssetFile.FullSystemPath);
            }

            var object3dAnnotationDir = new CalriNiaDirectory(object3dAnnotationPath, false);
            var object3dAnnotationContent = await object3dAnnotationDir.GetDirectoryContentAsync();
            List<string> object3dFiles = new List<string>();

            foreach (var object3dAnnotationFile in object3dAnnotationContent.Files)
            {
                object3dFiles.Add(object3dAnnotationFile.FullSystemPath);
            }

            // Bundled stamps come first and user stamps after, which sets the dropdown order.
            streamingAssetfiles.AddRange(object3dFiles);

            await UniTask.Yield();
            await UniTask.SwitchToMainThread();

            return streamingAssetfiles;
        }

        /// <summary>
        /// Filters by extension, shortens display names and loads each file in turn, so textures
        /// keep the file list order.
        /// </summary>
        private async Task<List<Texture>> GetAnnotationTexturesFromFilePathAsync(List<string> files)
        {
            var foundTextures = new List<Texture>();
            var fileListWithSupportedType = GetSupportedFiles(files);

            foreach (var file in fileListWithSupportedType)
            {
                // Takes the text after the last backslash and before the first dot; for a file
                // named my.photo.png the display name is my.
                string fileName = file.Split('\\').LastOrDefault()?.Split('.').First();
                // Cut too long annotation names 
                if (fileName != null && fileName.ToCharArray().Length > 12)
                {
                    // Names over 12 characters become the first 10 plus two dots, so a
                    // 15-character name becomes 12 characters long; names of exactly 12 stay as
                    // they are.
                    char[] chars = fileName.ToCharArray(0, 10);
                    fileName = new string(chars) + "..";
                }
                var texture = await LoadTextureAsync(file);
                texture.name = fileName;
                foundTextures.Add(texture);
            }

            return foundTextures;
        }

        /// <summary>
        /// Reads file bytes on the thread pool and decodes them on the main thread.
        /// </summary>
        private async UniTask<Texture2D> LoadTextureAsync(string file)
        {
            // Created before leaving the main thread, since Unity objects must be created there;
            // LoadImage later resizes it to the image's real size.
            Texture2D foundTexture = new Texture2D(1, 1);

            await UniTask.SwitchToThreadPool();

            byte[] bytes = await File.ReadAllBytesAsync(file);

            await UniTask.SwitchToMainThread();

            // Decoding into a Unity texture has to happen on the main thread, hence the switch
            // back before this call.
            foundTexture.LoadImage(bytes);

            return foundTexture;
        }

        private List<string> GetSupportedFiles(List<string> files)
        {
            // The extension is the text after the last dot of the last backslash segment; a name
            // with no dot yields the whole name, which then fails the check.
            return files.Where(f =>
                    _supportedStampsFileExtensions.Contains(f.Split('\\')
                        .LastOrDefault()?
                        .Split('.')
                        .Last()
                        .ToLower()))
                .ToList();
        }

        /// <summary>
        /// Returns the template object for a mode; callers clone it. An unknown mode is logged and
        /// yields null.
        /// </summary>
        private BaseDrawObject GetAnnotationObjectByMode(AnnotationMode annotationMode)
        {
            BaseDrawObject annotationObject = null;
            switch (annotationMode)
            {
                case AnnotationMode.FreeDraw2D:
                    annotationObject = _annotationObjectsContainer.FreeDraw2DObject;
                    break;
                case AnnotationMode.FreeDraw3D:
                    annotationObject = _annotationObjectsContainer.FreeDraw3DObject;
                    break;
                case AnnotationMode.LineDraw:
                    annotationObject = _annotationObjectsContainer.LineDrawObject;
                    break;
                case AnnotationMode.ArrowDraw:
                    annotationObject = _annotationObjectsContainer.ArrowDrawObject;
                    break;
                case AnnotationMode.CircleDraw:
                    annotationObject = _annotationObjectsContainer.CircleDrawObject;
                    break;
                case AnnotationMode.SquareDraw:
                    annotationObject = _annotationObjectsContainer.SquareDrawObject;
                    break;
                case AnnotationMode.StampsNotation:
                    // The selected stamp texture is set on the shared template before cloning, so
                    // the clone carries it.
                    var stampAnnotation = (StampsNotationObject)_annotationObjectsContainer.ConfirmNotationObject;
                    stampAnnotation.SetStampsTexture(_currentNotationTexture);
                    annotationObject = stampAnnotation;
                    // Cleared after use, so each stamp needs a fresh dropdown choice before
                    // AnnotationStarted accepts the next one.
                    _currentNotationTexture = null;
                    break;
                case AnnotationMode.TextBoxNotation:
                    annotationObject = _annotationObjectsContainer.TextbarNotationObject;
                    break;
                default:
                    Debug.LogError("Could not find Annotation Object for" + annotationMode + "mode");
                    break;
            }

            return annotationObject;
        }

        /// <summary>
        /// Toggles with each call: the first starts a new annotation and the second finishes it.
        /// </summary>
        public void TryToAddPoint()
        {
            if (_currentAnnotationObject == null)
            {
                AnnotationStarted();
                return;
            }
            AnnotationEnded();
        }

        /// <summary>
        /// Clones the template for the current mode, numbers it, subscribes its events and records
        /// it as the drawing in progress.
        /// </summary>
        public void AnnotationStarted()
        {
            // Stamp mode with no texture selected is ignored, and no counter number is used up.
            if (_currentAnnotationMode == AnnotationMode.StampsNotation && _currentNotationTexture == null)
            {
                return;
            }

            var annotationObject = GetAnnotationObjectByMode(_currentAnnotationMode);

            var objCounter = GetAnnotationObjectCounter(_currentAnnotationMode);

            // Parenting under the annotation root keeps every annotation inside the shared space
            // that remote transforms refer to.
            _currentAnnotationObject = Object.Instantiate(annotationObject, _annotationRoot);

            _currentAnnotationObject.Initialize(CursorTransform, objCounter, AnnotationColor, AnnotationThickness);
            _currentAnnotationObject.OnDeleteButtonClicked += CurrentAnnotationObjectOnOnDeleteButtonClicked;
            _currentAnnotationObject.ManipulationEnded += CurrentFreeDrawObject_ManipulationEnded;
            _currentAnnotationObject.ManipulationStarted += CurrentFreeDrawObject_ManipulationStarted;

            // Registered at start, so a drawing in progress is already visible to remote lookups
            // and to deletion.
            AllAnnotationObjects.Add(_currentAnnotationObject);

            // Only text boxes report edits, which are forwarded to other users through the textbar
            // handlers.
            if (_currentAnnotationObject is TextbarNotationObject textbarAnnotation)
            {
                textbarAnnotation.SyncMultiUserOnValueChanged += TextbarNotationObject_SyncMultiUserOnValueChanged;
                textbarAnnotation.SyncMultiUserOnEndEdit += TextbarNotationObject_SyncMultiUserOnEndEdit;
            }
        }

        /// <summary>
        /// Returns the current number and advances it, so successive objects of one mode get 1, 2,
        /// 3 until UpdateAnnotationCounter resets that mode.
        /// </summary>
        private int GetAnnotationObjectCounter(AnnotationMode annotationMode)
        {
            int counter = _annotationCounterMap[annotationMode];
            _annotationCounterMap[annotationMode]++;
            return counter;
        }

        /// <summary>
        /// Finishes the drawing in progress, announces it locally and remotely, and clears it so
        /// the next TryToAddPoint starts a new one.
        /// </summary>
        public void AnnotationEnded()
        {
            if (_currentAnnotationObject == null)
            {
                return;
            }
            _currentAnnotationObject.EndDrawing();
            OnAnnotationUpdated(_currentAnnotationObject.name, AnnotationUpdateMode.Added);
            // Only the finished object is sent, wrapped in a one-element list to match the batch
            // call used by CreateAnnotations.
            _annotationSynchronisationMediator.RPC_SendAnnotationObjects(new List<BaseDrawObject>(){_currentAnnotationObject});
            _currentAnnotationObject = null;
        }

        #region textbar annotation

        private void TextbarNotationObject_SyncMultiUserOnValueChanged(TextbarNotationObject annotationObject)
        {
            _annotationSynchronisationMediator.RPC_TextbarValueChanged(annotationObject);
        }

        private void TextbarNotationObject_SyncMultiUserOnEndEdit()
        {
            _annotationSynchronisationMediator.RPC_TextbarEndEdit();
        }

        /// <summary>
        /// Applies text typed by another user; the id must match an existing text box, since the
        /// result is cast and used without a check.
        /// </summary>
        public void SyncRemoteTextbarValueChanged(string id, string text)
        {
            var annotationObject = (TextbarNotationObject)AllAnnotationObjects.FirstOrDefault(i => i.Id == id);
            annotationObject.InputfieldText = text;
        }

        /// <summary>
        /// Re-shows the bounding box once a remote user has finished editing.
        /// </summary>
        public void SyncRemoteTextbarEndEdit(string id)
        {
            var annotationObject = (TextbarNotationObject)AllAnnotationObjects.FirstOrDefault(i => i.Id == id);
            annotationObject.EnableOrDisableBoundingBox(true); 
        }

        #endregion

        #region sync remote input

        private void CurrentFreeDrawObject_ManipulationStarted(BaseDrawObject annotationObject)
        {
            _annotationSynchronisationMediator.StartManipulation(annotationObject);
        }

        /// <summary>
        /// Local listeners are told before the end of the move is sent to others.
        /// </summary>
        private void CurrentFreeDrawObject_ManipulationEnded(BaseDrawObject annotationObject)
        {
            OnAnnotationUpdated(annotationObject.name, AnnotationUpdateMode.Update);
            _annotationSynchronisationMediator.EndManipulation(annotationObject);
        }

        /// <summary>
        /// Moves an annotation part of the way toward a remote pose on each call, rather than
        /// snapping to it.
        /// </summary>
        public void SyncRemoteMovement(string id, TransformInfo transformInfo)
        {
            var hololensAnnotationObject = AllAnnotationObjects.FirstOrDefault(i => i.Id == id);

            if (hololensAnnotationObject == null)
            {
                Debug.LogError("Could not find annotation object with Id: " + id);
                return;
            }

            lock (_lock)
            {
                var objTransform = hololensAnnotationObject.transform;
                // The blend factor is deltaTime times 10; at 60 frames per second that is about
                // 0.167, so each call covers roughly a sixth of the remaining gap.
                objTransform.localPosition = Vector3.Lerp(objTransform.localPosition, transformInfo.LocalPosition, Time.deltaTime * 10f);
                objTransform.localRotation = Quaternion.Lerp(objTransform.localRotation, transformInfo.LocalRotation, Time.deltaTime * 10f);
                objTransform.localScale = Vector3.Lerp(objTransform.localScale, transformInfo.LocalScale, Time.deltaTime * 10f);
            }
        }

        /// <summary>
        /// Applies remote poses directly, without blending.
        /// </summary>
        public void SyncTransformOnRemoteRealign(
            Dictionary<string, TransformInfo> transformInfosMap)
        {
            foreach (string id in transformInfosMap.Keys)
            {
                var hololensAnnotationObject =
                    AllAnnotationObjects.FirstOrDefault(i => i.Id == id);

                // An unknown id ends the whole loop, so entries after it in the map are not
                // applied.
                if (hololensAnnotationObject == null)
                {
                    return;
                }

                var transformInfo = transformInfosMap[id];
                hololensAnnotationObject.transform.position = transformInfo.LocalPosition;
                hololensAnnotationObject.transform.rotation = transformInfo.LocalRotation;
                hololensAnnotationObject.transform.localScale = transformInfo.LocalScale;
            }
        }

        #endregion

        #region (re)create annotations on attach

        /// <summary>
        /// Rebuilds annotations from saved data, one mode at a time in a fixed order that decides
        /// how the counters number them.
        /// </summary>
        public void CreateAnnotations(AnnotationsData annotationsData, bool isRemoteUser = false)
        {
            // create new annotations and add it to the current annotation list
            foreach (FreeDraw2dItem freeDraw2dData in annotationsData.FreeDraw2dData)
            {
                InstantiateAnnotationObject(AnnotationMode.FreeDraw2D, freeDraw2dData);
            }

            foreach (FreeDraw3dItem freeDraw3dData in annotationsData.FreeDraw3dData)
            {
                InstantiateAnnotationObject(AnnotationMode.FreeDraw3D, freeDraw3dData);
            }

            foreach (LineDrawItem lineDrawData in annotationsData.LineDrawData)
            {
                InstantiateAnnotationObject(AnnotationMode.LineDraw, lineDrawData);
            }

            foreach (CircleDrawItem circleDrawData in annotationsData.CircleDrawData)
            {
                InstantiateAnnotationObject(AnnotationMode.CircleDraw, circleDrawData);
            }

            foreach (SquareDrawItem squareDrawData in annotationsData.SquareDrawData)
            {
                InstantiateAnnotationObject(AnnotationMode.SquareDraw, squareDrawData);
            }

            foreach (ArrowDrawItem arrowDrawData in annotationsData.ArrowDrawData)
            {
                InstantiateAnnotationObject(AnnotationMode.ArrowDraw, arrowDrawData);
            }

            foreach (StampsNotationItem stampsNotationData in annotationsData.StampsNotationData)
            {
                InstantiateAnnotationObject(AnnotationMode.StampsNotation, stampsNotationData);
            }

            foreach (TextBoxNotationItem textBoxNotationData in annotationsData.TextBoxNotationData)
            {
                InstantiateAnnotationObject(AnnotationMode.TextBoxNotation, textBoxNotationData);
            }

            // A local load sends the entire list, including annotations that existed before this
            // call; a remote user skips this because the data came from the network.
            if (!isRemoteUser)
            {
                _annotationSynchronisationMediator.RPC_SendAnnotationObjects(AllAnnotationObjects);
            }
        }

        /// <summary>
        /// Same setup as AnnotationStarted, but the object is filled from data and finished at
        /// once, so the scroll list and listeners are updated for each object.
        /// </summary>
        private void InstantiateAnnotationObject(AnnotationMode annotationMode, object annotationItem)
        {
            var annotationObject = GetAnnotationObjectByMode(annotationMode);
            var objCounter = GetAnnotationObjectCounter(annotationMode);

            var drawingAnnotationObject = Object.Instantiate(annotationObject, _annotationRoot);
            // Objects rebuilt from data get the same handlers as objects drawn through
            // AnnotationStarted.
            drawingAnnotationObject.InitializeOnData(annotationItem, objCounter);
            drawingAnnotationObject.OnDeleteButtonClicked += CurrentAnnotationObjectOnOnDeleteButtonClicked;
            drawingAnnotationObject.ManipulationStarted += CurrentFreeDrawObject_ManipulationStarted;
            drawingAnnotationObject.ManipulationEnded += CurrentFreeDrawObject_ManipulationEnded;
            AllAnnotationObjects.Add(drawingAnnotationObject);
            _annotationMediator.UpdateScrollList();
            OnAnnotationUpdated(drawingAnnotationObject.name, AnnotationUpdateMode.Added);

            if (drawingAnnotationObject is TextbarNotationObject textbarAnnotation)
            {
                textbarAnnotation.SyncMultiUserOnValueChanged += TextbarNotationObject_SyncMultiUserOnValueChanged;
                textbarAnnotation.SyncMultiUserOnEndEdit += TextbarNotationObject_SyncMultiUserOnEndEdit;
            }
        }

        #endregion

        #region annotation update

        /// <summary>
        /// Central event raise used by drawing, manipulation, loading and deletion paths.
        /// </summary>
        public void OnAnnotationUpdated(string updatedAnnotationName, AnnotationUpdateMode mode)
        {
            var args = new AnnotationUpdateArgs()
            {
                Annotations = AllAnnotationObjects,
                Mode = mode,
                UpdatedAnnotationName = updatedAnnotationName
            };
            AnnotationUpdated?.Invoke(args);
        }

        /// <summary>
        /// The sender is the annotation whose delete button was pressed.
        /// </summary>
        private void CurrentAnnotationObjectOnOnDeleteButtonClicked(object sender, EventArgs args)
        {
            var annotationObject = (BaseDrawObject)sender;
            // Not awaited, so the scroll list update below may run before the deletion finishes.
            DeleteAnnotationObjectAsync(annotationObject);
            _annotationMediator.UpdateScrollList();
        }

        /// <summary>
        /// Tells other users first, then destroys the object, removes it from the registry and
        /// notifies listeners with the name read before destruction.
        /// </summary>
        public async UniTask DeleteAnnotationObjectAsync(BaseDrawObject annotationObject)
        {
            await UniTask.SwitchToMainThread();

            _annotationSynchronisationMediator.RPC_SyncObjectDeletion(annotationObject);
            var annotationName = annotationObject.name;
            Object.Destroy(annotationObject.gameObject);
            AllAnnotationObjects.Remove(annotationObject);
            OnAnnotationUpdated(annotationName, AnnotationUpdateMode.Deleted);
            // Once the last annotation of a mode is gone, that mode starts numbering from 1 again.
            UpdateAnnotationCounter();
        }

        /// <summary>
        /// Resets to 1 only those modes with no remaining annotations; modes still in use keep
        /// counting, so numbers are not reused while a mode has objects.
        /// </summary>
        private void UpdateAnnotationCounter()
        {
            var allAnnotationsMode = AllAnnotationObjects
                .Select(i => i.CurrentAnnotationMode)
                .ToList();

            var keysToCheck = _annotationCounterMap.Keys
                .Where(i => !allAnnotationsMode.Contains(i))
                .ToList();

            foreach (var annotationMode in keysToCheck)
            {
                _annotationCounterMap[annotationMode] = 1;
            }
        }

        public async UniTask RemoveAllAnnotationsAsync(bool isSync = false)
        {
            // Works on a copy because each deletion removes its item from AllAnnotationObjects.
            var annotationObjects = AllAnnotationObjects.ToList();
            for (int index = 0; index < annotationObjects.Count; index++)
            {
                var annotationObject = annotationObjects[index];
                await DeleteAnnotationObjectAsync(annotationObject);
            }
            await UniTask.SwitchToMainThread();
            // Each deletion already removed its entry; clearing and the final Deleted event with a
            // null name then give listeners one overall signal.
            AllAnnotationObjects.Clear();
            OnAnnotationUpdated(null, AnnotationUpdateMode.Deleted);
            UpdateAnnotationCounter();

            // Each object's deletion has already been sent; isSync additionally sends a single
            // remove-all call.
            if (isSync)
            {
                _annotationSynchronisationMediator.RPC_RemoveAllAnnotations();
            }
        }

        #endregion
    }
}
