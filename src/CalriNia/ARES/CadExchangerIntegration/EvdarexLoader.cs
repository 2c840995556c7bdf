/*
 * Loads CAD files through the evdarex library into Unity GameObject hierarchies and announces each
 * finished import through a static event. The constructor activates the license and throws if that
 * fails. It also turns on the library's subprocess and exception settings and puts the plugin
 * folder on PATH. LoadModelAsync reads the file on a thread-pool thread with a reader set up for
 * twelve formats. Back on the caller's thread it removes instances of parts whose polygon shapes
 * are not all triangle sets, and then the object factory builds GameObjects. The factory's
 * callback raises ModelImported, waits five frames and then completes with the root object, or
 * destroys it if the load was canceled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace CalriNia.Ares.CadExchangerIntegration
{
    /// <summary>
    /// Payload of ModelImported. EvdarexModel is disposed when LoadModelAsync finishes, five frames
    /// after the event fires, so a handler that keeps it longer holds a disposed model. The lookup
    /// is the same dictionary that is handed to CreateAsync.
    /// </summary>
    public struct EvdarexImportInfo
    {
        public GameObject RootObject;
        public evdarex.ModelData_Model EvdarexModel;
        public Dictionary<GameObject, evdarex.ModelData_SceneGraphElement> GameObjectToSceneGraphElementLookup;
    }

    public class EvdarexLoader
    {
        /// <summary>
        /// Static, so handlers get imports from every EvdarexLoader instance.
        /// </summary>
        public static event Action<EvdarexImportInfo> ModelImported;
        private readonly float _scaleFactor = 1.0f;
        private readonly Shader _shader;
        private readonly bool _importPmi;

        public EvdarexLoader(Shader shader, float scaleFactor, bool importPmi)
        {
            _shader = shader;
            _scaleFactor = scaleFactor;
            _importPmi = importPmi;

            if (!evdarex.LicenseManager.Activate(evdarex.LicenseKey.Value())) {
                throw new NotSupportedException("License check failed; EvdaRex will not work");
            }
            
            // Both options are set on the default settings object, then read back so the log shows
            // the values actually in effect.
            var settings = evdarex.Base_Settings.Default();
            settings.SetValue(evdarex.Base_Settings.Id.SubprocessMode, true);
            settings.SetValue(evdarex.Base_Settings.Id.UseExceptions, true);

            var subprocessMode = settings.BoolValue(evdarex.Base_Settings.Id.SubprocessMode, false);
            var useExceptions = settings.BoolValue(evdarex.Base_Settings.Id.UseExceptions, false);
            Debug.Log($"EvdaRex subprocessMode: {subprocessMode}, useExceptions: {useExceptions}");

            // Prepends the Plugins/x86_64 folder under Application.dataPath, with a trailing
            // semicolon, to this process's PATH unless that entry is already present, so native
            // libraries placed there can be located.
            UniversalConverterHelper.UpdateSystemEnvironment();
        }

        public async Task<GameObject> LoadModelAsync(string path, CancellationToken token)
        {
            // Set by the token registration below and read by the CreateAsync callback to decide
            // whether to keep or destroy the new objects.
            var canceled = false;

            var evdarexModel = new evdarex.ModelData_Model();
            // scaleFactor comes back equal to the constructor's value and is later passed to the
            // object factory.
            var modelReader = CreateModelReader(_importPmi, out var scaleFactor);
            // The token only keeps the read from starting: once Read is running it is not
            // interrupted, and a token canceled before the start makes this await throw.
            await Task.Run(() =>
            {
                using (modelReader) {
                    using (var progressStatusObserver = new EvdarexProgressObserver())
                    {
                        using (var progressStatus = new evdarex.Base_ProgressStatus())
                        {
                            if (progressStatusObserver != null)
                            {
                                progressStatusObserver.SetAllNotifyingThreads();
                                progressStatus.Register(progressStatusObserver);
                            }
                            modelReader.SetProgressStatus(progressStatus);
                            // A failed read does not throw here. It is logged and the progress
                            // status is canceled, and the method still goes on to build objects
                            // from whatever the model holds.
                            if (!modelReader.Read(new evdarex.Base_UTF16String(path), evdarexModel))
                            {
                                Debug.LogError($"Failed to read the file \"{Path.GetFileName(path)}\"..");
                                progressStatus.Cancel();
                            }
                            if (progressStatusObserver != null)
                            {
                                progressStatus.Unregister(progressStatusObserver);
                            }
                        }
                    }
                }
            }, token);

            // The model stays alive until the awaited task below completes, which is after the
            // ModelImported handlers ran and the five-frame wait ended. Leaving this block, by
            // result or by exception, disposes it.
            using (evdarexModel) {
                using (var observer = new EvdarexProgressObserver())
                {
#region Create Unity objects
                    var objectFactory = new evdarex.Unity_ObjectFactory();
                    // This uses Unity's object truth test, so a null or destroyed shader leaves
                    // the factory's own shader setting in place.
                    if (_shader)
                    {
                        objectFactory.Parameters().SetShader(_shader);
                    }

                    objectFactory.Parameters().SetImportPMI(_importPmi);
                    objectFactory.Parameters().SetScaleFactor(scaleFactor);
                    objectFactory.SetProgressStatusObserver(observer);

                    var progressStatus = objectFactory.ProgressStatus();
                    var customCancellationChecker = new EvdarexCancellationChecker();
                    progressStatus.SetCancellationChecker(customCancellationChecker);
                    // This is the last cheap exit before any GameObject exists; the exception
                    // still disposes the model and the observer through the using blocks.
                    if (token.IsCancellationRequested)
                        token.ThrowIfCancellationRequested();

                    // This must run before AssignUuids and CreateAsync, so the removed instances
                    // are already gone from the model when the factory walks it.
                    RemoveLineAndPointSetElements(evdarexModel);

                    // RunContinuationsAsynchronously keeps the code awaiting this task from
                    // running inline inside SetResult or TrySetCanceled, and so inside the factory
                    // callback.
                    var gameObjectsCreatedTcs = new TaskCompletionSource<GameObject>(TaskCreationOptions.RunContinuationsAsynchronously);
                    observer.Tcs = gameObjectsCreatedTcs;
                    // With useSynchronizationContext set, the callback is posted to the context
                    // current at this point instead of running on the thread that cancels the
                    // token. It only raises the flag, and the factory callback acts on it.
                    token.Register(_ =>
                    {
                        canceled = true;
                    }, progressStatus, useSynchronizationContext: true);

                    var rootName = evdarexModel.Name().ToString();
                    var objectDictionary = new Dictionary<GameObject, evdarex.ModelData_SceneGraphElement>();
                    evdarexModel.AssignUuids();
                    // The flag is checked first, so a cancel before creation ends destroys the
                    // root and the task ends canceled. Otherwise handlers get the root at once,
                    // and the task result waits five Update frames. A cancel during that wait
                    // still destroys the root that handlers were already given.
                    objectFactory.CreateAsync(evdarexModel, rootName, async rootObject =>
                    {
                        if (canceled)
                        {
                            GameObject.Destroy(rootObject);
                            gameObjectsCreatedTcs.TrySetCanceled();
                        }
                        else 
                        {
                            var importInfo = new EvdarexImportInfo { RootObject = rootObject, EvdarexModel = evdarexModel, GameObjectToSceneGraphElementLookup = objectDictionary };
                            OnEvdarexModelImported(importInfo);
                            try
                            {
                                await UniTask.DelayFrame(5, PlayerLoopTiming.Update, token);
                            }
                            catch (OperationCanceledException)
                            {
                                GameObject.Destroy(rootObject);
                                gameObjectsCreatedTcs.TrySetCanceled();
                                return;
                            }
                            gameObjectsCreatedTcs.SetResult(rootObject);
                        }
                    }, objectDictionary);

                    // Awaiting ends either with the root object or with a TaskCanceledException
                    // from TrySetCanceled.
                    return await gameObjectsCreatedTcs.Task;
#endregion
                }
            }
        }

        private void OnEvdarexModelImported(EvdarexImportInfo evdarexImportInfo)
        {
            // Handlers run synchronously inside the factory callback, before the five-frame wait
            // starts; with no subscribers the call is skipped.
            ModelImported?.Invoke(evdarexImportInfo);
        }

        /// <summary>
        /// Builds Unity rich text, one entry per pair, with the Key and Value labels in bold tags.
        /// For {a:1, b:2} with the default delimiter it gives "Key: a, Value: 1,  Key: b, Value: 2
        /// ", plus the tags. Every entry ends with a space, and the last entry gets no delimiter. A
        /// null or empty dictionary logs a warning and returns an empty string. ElementAt
        /// re-enumerates for each index, so the cost grows with the square of the count.
        /// </summary>
        public static string ConvertToString<TKey, T>(Dictionary<TKey, T> dictionary, string delimiter=", ")
        {
            if (dictionary == null || !dictionary.Any())
            {
                Debug.LogWarning("Cannot convert an empty Dictionary..");
                return string.Empty;
            }
            var dictionaryString = string.Empty;
            for (var i = 0; i < dictionary.Count; i++) 
            {
                var keyValuePair = dictionary.ElementAt(i);
                dictionaryString += $"<b>Key:</b> {keyValuePair.Key}, <b>Value</b>: {keyValuePair.Value}{(i != dictionary.Count - 1 ? delimiter : "")} ";
            }
            return dictionaryString;
        }

        /// <summary>
        /// The visitor collects first, and removal starts only after Accept has returned, so no
        /// assembly changes while the visitor is still walking it. Each queued instance is removed
        /// from the assembly it was found under.
        /// </summary>
        private void RemoveLineAndPointSetElements(evdarex.ModelData_Model evdarexModel)
        {
            var visitor = new FindNonTrianglePartsForDeletionVisitor();
            evdarexModel.Accept(visitor);
            foreach (var item in visitor.ElementsToDelete)
            {
                var (assembly, instances) = (item.Key, item.Value);
                foreach (var instance in instances)
                {
                    assembly.RemoveInstance(instance);
                }
            }
        }

#region readers
        /// <summary>
        /// Registers parameters for twelve formats on one reader, all with the same PMI flag and
        /// with delayed conversion turned on.
        /// </summary>
        private evdarex.ModelData_ModelReader CreateModelReader(bool importPmi, out float scaleFactor)
        {
            scaleFactor = _scaleFactor;
            var modelReader = new evdarex.ModelData_ModelReader();
            modelReader.SetReaderParameters(CreateJTReaderParameters(importPmi));
            modelReader.SetReaderParameters(CreateINVReaderParameters(importPmi));
            modelReader.SetReaderParameters(CreateCATReaderParameters(importPmi));
            modelReader.SetReaderParameters(CreateFBXReaderParameters(importPmi));
            modelReader.SetReaderParameters(CreateNXReaderParameters(importPmi));
            modelReader.SetReaderParameters(CreateOBJReaderParameters(importPmi));
            modelReader.SetReaderParameters(CreateSolidWorksReaderParameters(importPmi));
            modelReader.SetReaderParameters(CreateSTEPReaderParameters(importPmi));
            modelReader.SetReaderParameters(CreateSTLReaderParameters(importPmi));
            modelReader.SetReaderParameters(CreateSolidEdgeReaderParameters(importPmi));
            modelReader.SetReaderParameters(CreateCreoReaderParameters(importPmi));
            modelReader.SetReaderParameters(CreateIfcReaderParameters(importPmi));

            return modelReader;
        }
 
        /// <summary>
        /// Every reader-parameter factory below has this shape: a new parameter object with PMI
        /// reading set from the flag and delayed conversion on.
        /// </summary>
        private static evdarex.JT_ReaderParameters CreateJTReaderParameters(bool importPmi)
        {
            var readerParameters = new evdarex.JT_ReaderParameters();
            readerParameters.SetReadPMI(importPmi);
            readerParameters.SetDelayedConversion(true);
            return readerParameters;
        }
 
        private static evdarex.INV_ReaderParameters CreateINVReaderParameters(bool importPmi)
        {
            var readerParameters = new evdarex.INV_ReaderParameters();
            readerParameters.SetReadPMI(importPmi);
            readerParameters.SetDelayedConversion(true);
            return readerParameters;
        } 

        private static evdarex.CAT_ReaderParameters CreateCATReaderParameters(bool importPmi)
        {
            var readerParameters = new evdarex.CAT_ReaderParameters();
            readerParameters.SetReadPMI(importPmi);
            readerParameters.SetDelayedConversion(true);
            return readerParameters;
        } 

        private static evdarex.FBX_ReaderParameters CreateFBXReaderParameters(bool importPmi)
        {
            var readerParameters = new evdarex.FBX_ReaderParameters();
            readerParameters.SetReadPMI(importPmi);
            readerParameters.SetDelayedConversion(true);
            return readerParameters;
        }
 
        private static evdarex.NX_ReaderParameters CreateNXReaderParameters(bool importPMI)
        {
            var readerParameters = new evdarex.NX_ReaderParameters();
            readerParameters.SetReadPMI(importPMI);
            readerParameters.SetDelayedConversion(true);
            return readerParameters;
        }

        private static evdarex.OBJ_ReaderParameters CreateOBJReaderParameters(bool importPmi)
        {
            var readerParameters = new evdarex.OBJ_ReaderParameters();
            readerParameters.SetReadPMI(importPmi);
            readerParameters.SetDelayedConversion(true);
            return readerParameters;
        } 

        private static evdarex.SLD_ReaderParameters CreateSolidWorksReaderParameters(bool importPmi)
        {
            var readerParameters = new evdarex.SLD_ReaderParameters();
            readerParameters.SetReadPMI(importPmi);
            readerParameters.SetDelayedConversion(true);
            return readerParameters;
        }
 
        private static evdarex.STEP_ReaderParameters CreateSTEPReaderParameters(bool importPmi)
        {
            var readerParameters = new evdarex.STEP_ReaderParameters();
            readerParameters.SetReadPMI(importPmi);
            readerParameters.SetDelayedConversion(true);
            return readerParameters;
        }

        private static evdarex.STL_ReaderParameters CreateSTLReaderParameters(bool importPmi)
        {
            var readerParameters = new evdarex.STL_ReaderParameters();
            readerParameters.SetReadPMI(importPmi);
            readerParameters.SetDelayedConversion(true);
            return readerParameters;
        }

        private static evdarex.SLDE_ReaderParameters CreateSolidEdgeReaderParameters(bool importPMI)
        {
            var readerParameters = new evdarex.SLDE_ReaderParameters();
            readerParameters.SetReadPMI(importPMI);
            readerParameters.SetDelayedConversion(true);
            return readerParameters;
        }
 
        private static evdarex.Creo_ReaderParameters CreateCreoReaderParameters(bool importPMI)
        {
            var readerParameters = new evdarex.Creo_ReaderParameters();
            readerParameters.SetReadPMI(importPMI);
            readerParameters.SetDelayedConversion(true);
            return readerParameters;
        }

        private static evdarex.IFC_ReaderParameters CreateIfcReaderParameters(bool importPMI)
        {
            var readerParameters = new evdarex.IFC_ReaderParameters();
            readerParameters.SetReadPMI(importPMI);
            readerParameters.SetDelayedConversion(true);
            return readerParameters;
        }
#endregion
    }

    /// <summary>
    /// For every assembly visited, finds its instances whose referenced element is a part with at
    /// least one non-triangle polygon shape, and groups them by assembly in ElementsToDelete. It
    /// never changes the model itself.
    /// </summary>
    internal class FindNonTrianglePartsForDeletionVisitor : evdarex.ModelData_Model.VoidElementVisitor
    {
        public Dictionary<evdarex.ModelData_Assembly, List<evdarex.ModelData_Instance>> ElementsToDelete { get; private set; } = new Dictionary<evdarex.ModelData_Assembly, List<evdarex.ModelData_Instance>>();

        /// <summary>
        /// Elements that are not instances, and instances that reference something other than a
        /// part, are skipped. Returns true for every assembly.
        /// </summary>
        public override bool VisitEnter(evdarex.ModelData_Assembly assembly)
        {
            var iterator = new evdarex.ModelData_Model.ElementIterator(assembly);
            while (iterator.HasNext()) 
            {            
                var element = iterator.Next();
                var instanceElement = evdarex.ModelData_Instance.Cast(element);
                if (instanceElement != null)
                {
                    var part = evdarex.ModelData_Part.Cast(instanceElement.Reference());
                    if (part != null && ContainsLineOrPointSet(part))
                    {
                        // A part referenced by several instances of one assembly queues each of
                        // those instances.
                        if (ElementsToDelete.ContainsKey(assembly)) 
                        {
                            ElementsToDelete[assembly].Add(instanceElement);
                        } 
                        else 
                        {
                            ElementsToDelete[assembly] = new List<evdarex.ModelData_Instance>{instanceElement};
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true when any shape in the part's poly representation has a type other than the
        /// indexed triangle set. Shapes [triangle set, any other shape] give true, and [triangle
        /// set, triangle set] give false. A part with no poly representation or an empty list gives
        /// false and is kept. The loop does not stop at the first match.
        /// </summary>
        private static bool ContainsLineOrPointSet(evdarex.ModelData_Part part) 
        {
            var result = false;
            var polyRepresentation = part.PolyRepresentation(evdarex.ModelData_RepresentationMask.ModelData_RM_Poly);
            if (polyRepresentation != null)
            {
                var polyShapeList = polyRepresentation.Get();
                if (polyShapeList != null && polyShapeList.Size() > 0)
                {
                    var size = polyShapeList.Size();
                    for (uint i = 0; i < size; ++i)
                    {
                        if (polyShapeList.Element(i).TypeId() != evdarex.ModelData_IndexedTriangleSet.GetTypeId())
                        {
                            result = true;
                        }
                    }
                }
            }
            return result;
        }
    }

    /// <summary>
    /// All three notifications are ignored, and none of these overrides reads Tcs.
    /// </summary>
    internal class EvdarexProgressObserver : evdarex.Base_ProgressStatus.Observer
    {
        public TaskCompletionSource<GameObject> Tcs { get; set; }
        public override void Canceled(evdarex.Base_ProgressStatus status) {}
        public override void Completed(evdarex.Base_ProgressStatus status) {}
        public override void ChangedValue(evdarex.Base_ProgressStatus status) {}
    }

    /// <summary>
    /// Holds the canceled flag as an int so it can be read and written with Interlocked from any
    /// thread. Add with 0 serves as an atomic read, and true is stored as 1.
    /// </summary>
    internal class EvdarexCancellationChecker : evdarex.Base_ProgressStatus.CancellationChecker
    {
        public bool Canceled 
        { 
            get 
            {
                return Convert.ToBoolean(Interlocked.Add(ref _value, 0));
            }
            set 
            {
                var intValue = Convert.ToInt32(value);
                Interlocked.Exchange(ref _value, intValue);
            }
        }

        private int _value;

        /// <summary>
        /// Reports the current flag value to the progress status this checker is registered with.
        /// </summary>
        public override bool Apply() { return Canceled; }
    }
}
