/*
 * Carries the state of one Peldevik export or import job between its caller and the processor.
 * Both job kinds share a base that holds a target name, a task id, input bytes and a state value.
 * Initialize must run once to attach a progress record and set Started; InitializeProgressSupport
 * may then set Progress and register a callback. The progress record keeps one fraction per
 * processing step, only ever raises each value, and invokes the callback on each rise.
 * FinishExport or FinishImport store the results and set Finished, while FailProcessing and
 * CancelProcessing set Failed or Closed.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Definitions.SceneManagement;
using UnityEngine;

namespace CalriNia.Peldevik
{
    /// <summary>
    /// Export job: the objects to save, the format version, source states and destination come in
    /// through the constructor, and the bytes and file come out through FinishExport.
    /// </summary>
    public class PeldevikExportArgs : PeldevikProcessingArgs
    {
        public readonly GameObject[] ObjectsToSave;
        public readonly PeldevikVersion ExportVersion;
        public readonly SourceImportStates SourceStates;
        public readonly ICalriNiaDirectory TargetDirectory;
        public readonly bool IncludeInactive;

        /// <summary>
        /// Null until FinishExport runs.
        /// </summary>
        public byte[] ResultData
        {
            get;
            private set;
        }
        
        public ICalriNiaFile ResultFile
        {
            get;
            private set;
        }

        /// <summary>
        /// targetName and taskId go to the base; the other arguments are stored as given, with no
        /// checks.
        /// </summary>
        public PeldevikExportArgs(GameObject[] objectsToSave, PeldevikVersion exportVersion, int taskId, SourceImportStates sourceStates, ICalriNiaDirectory targetDirectory, string targetName, bool includeInactive = true) : base(targetName, taskId)
        {
            ExportVersion = exportVersion;
            ObjectsToSave = objectsToSave;
            SourceStates = sourceStates;
            TargetDirectory = targetDirectory;
            IncludeInactive = includeInactive;
        }

        /// <summary>
        /// Stores the serialized bytes and the written file and sets Finished; the current state is
        /// not checked, so a Failed or Closed state is overwritten too.
        /// </summary>
        public void FinishExport(byte[] data, ICalriNiaFile file)
        {
            ResultData = data;
            CurrentState = PeldevikProcessingState.Finished;
            ResultFile = file;
        }
    }
    
    public class PeldevikImportArgs : PeldevikProcessingArgs
    {
        public readonly FileImportEventArgs FileImportEventArgs;

        /// <summary>
        /// Null until FinishImport runs.
        /// </summary>
        public GameObject[] ResultObjects
        {
            get;
            private set;
        }
        
        public int ImportVersion
        {
            get; 
            private set;
        }

        /// <summary>
        /// The target name comes from the imported file's name and the task id from its import id,
        /// so inputFile and its File must be non-null here.
        /// </summary>
        public PeldevikImportArgs(FileImportEventArgs inputFile) : base(inputFile.File.FileName, inputFile.ImportId)
        {
            FileImportEventArgs = inputFile;
        }
        
        /// <summary>
        /// Sets Finished regardless of the previous state, as FinishExport does.
        /// </summary>
        public void FinishImport(GameObject[] resultObjects)
        {
            ResultObjects = resultObjects;
            CurrentState = PeldevikProcessingState.Finished;
        }
    }

    public class PeldevikProcessingArgs
    {
        public readonly string TargetName;
        public readonly int TaskId;
        
        /// <summary>
        /// Public and settable by anyone; no constructor fills it.
        /// </summary>
        public byte[] InputData;
        public PeldevikProcessingStateInformation ProcessingStateInformation
        {
            get;
            private set;
        }

        public PeldevikProcessingState CurrentState
        {
            get;
            set;
        }
        
        protected PeldevikProcessingArgs(string targetName, int taskId)
        {
            TargetName = targetName;
            TaskId = taskId;
        }
        
        /// <summary>
        /// Must run once per job, before InitializeProgressSupport; a non-null progress record
        /// marks the job as already set up, so a second call throws.
        /// </summary>
        internal void Initialize(PeldevikProcessor processor)
        {
            if (ProcessingStateInformation != null)
            {
                throw new Exception("Importer already initialized");
            }
            
            ProcessingStateInformation = new PeldevikProcessingStateInformation(processor);
            CurrentState = PeldevikProcessingState.Started;
        }
        
        /// <summary>
        /// Valid only directly after Initialize. Any state other than Started logs an error and
        /// turns the job Failed instead of throwing. On success, the callback goes to the progress
        /// record and fires whenever a step's fraction rises.
        /// </summary>
        internal void InitializeProgressSupport(Action onProgress)
        {
            if (CurrentState != PeldevikProcessingState.Started)
            {
                Debug.LogError("Import already started");
                CurrentState = PeldevikProcessingState.Failed;
                return;
            }
            
            CurrentState = PeldevikProcessingState.Progress;
            ProcessingStateInformation.SetProgressCallback(onProgress);
        }

        public void FailProcessing()
        {
            CurrentState = PeldevikProcessingState.Failed;
        }

        public void CancelProcessing()
        {
            CurrentState = PeldevikProcessingState.Closed;
        }
    }

    public class PeldevikProcessingStateInformation
    {
        public readonly PeldevikProcessor Processor;
       
        /// <summary>
        /// Weighted mean of the six step fractions, with weights 1, 2, 2, 3, 1, 1 (sum 10).
        /// Example: initialization at 1 and mesh at 0.5 with the rest at 0 gives (1·1 + 2·0.5) / 10
        /// = 0.2. The numerator is a float, so the division is not integer division.
        /// </summary>
        public float Progress => (_initializationValueCount * _initializationProgress + _meshValueCount * _meshProgress + _transformValueCount * _transformProgress + _rendererValueCount * _rendererProgress + _collectValueCount * _collectProgress + _serializationValueCount * _serializationProgress)
                                 / (_initializationValueCount + _meshValueCount + _transformValueCount + _rendererValueCount + _collectValueCount + _serializationValueCount);

        /// <summary>
        /// Step weights used by Progress; none of them changes in this class after construction.
        /// </summary>
        private int _initializationValueCount = 1;
        private int _meshValueCount = 2;
        private int _transformValueCount = 2;
        private int _rendererValueCount = 3;
        private int _collectValueCount = 1;
        private int _serializationValueCount = 1;
        
        private float _initializationProgress;
        private float _meshProgress;
        private float _transformProgress;
        private float _rendererProgress;
        private float _collectProgress;
        private float _serializationProgress;
        
        /// <summary>
        /// Updated on every SetProgress call, even when the value does not rise or the step matches
        /// no case.
        /// </summary>
        public PeldevikProcessingStep LastProgressStep
        {
            get; 
            private set;
        }

        /// <summary>
        /// A HashSet, so adding the same exception instance twice keeps a single entry, and
        /// insertion order is not kept.
        /// </summary>
        public readonly HashSet<Exception> ExceptionStack = new HashSet<Exception>();
        
        Action _onExportProgress;

        internal PeldevikProcessingStateInformation(PeldevikProcessor processor)
        {
            Processor = processor;
        }

        
        /// <summary>
        /// Routes a step to its fraction field; Hierarchy feeds the transform slot. A step outside
        /// the six cases changes only LastProgressStep.
        /// </summary>
        internal void SetProgress(PeldevikProcessingStep step, float value)
        {
            LastProgressStep = step;
            
            switch (step)
            {
                case PeldevikProcessingStep.Initialization:
                    SetProgress(ref _initializationProgress, value);
                    break;
                case PeldevikProcessingStep.Mesh:
                    SetProgress(ref _meshProgress, value);
                    break;
                case PeldevikProcessingStep.Hierarchy:
                    SetProgress(ref _transformProgress, value);
                    break;
                case PeldevikProcessingStep.Renderer:
                    SetProgress(ref _rendererProgress, value);
                    break;
                case PeldevikProcessingStep.Collect:
                    SetProgress(ref _collectProgress, value);
                    break;
                case PeldevikProcessingStep.Serialization:
                    SetProgress(ref _serializationProgress, value);
                    break;
            }
        }

        internal void SetProgressCallback(Action onExportProgress)
        {
            _onExportProgress = onExportProgress;
        }
        
        /// <summary>
        /// Progress only moves forward. Example: if 0.4 is stored, a value of 0.3 or 0.4 is ignored
        /// and fires no callback, while 0.6 is stored and invokes the callback if one was
        /// registered.
        /// </summary>
        private void SetProgress(ref float progress, float value)
        {
            if (progress >= value)
            {
                return;
            }

            progress = value;
            
            _onExportProgress?.Invoke();
        }
    }
}
