/*
 * Carries the state of one import for its whole life: its identity, settings, progress, lifecycle
 * state, any exceptions raised along the way, and the GameObjects it produced. The import service
 * changes a single instance as the import and its post-procedures advance, and passes that same
 * instance to every event. It also keys post-procedure progress by this object, and since Equals
 * is not overridden, that key is the object reference. The collection properties return fresh
 * copies, so callers change the sets only through the Add, Set and Reset methods. ImportException
 * pairs an ErrorCode with a message.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.Transforms;
using JetBrains.Annotations;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.GeneralImportService
{
    public class ImportEventArgs : EventArgs
    {
        public readonly int ImportId;
        public readonly string ServiceName;

        /// <summary>
        /// All objects that originated from this import and where not applied to the scene. "ImportingProgress" is not inclided in this list. 
        /// </summary>
        private readonly HashSet<GameObject> _relatedGameObjects = new HashSet<GameObject>();
        /// <summary>
        /// Parent of all imported objects. This is null if nothing got imported.
        /// </summary>
        private readonly HashSet<GameObject> _rootGameObjects = new HashSet<GameObject>();
        /// <summary>
        /// Transformation matrix of all imported objects. Needed to recreate the transformation when the hirarchy changes.
        /// </summary>
        public readonly Dictionary<Transform, TransformInfo> OriginalTransformations;

        /// <summary>
        /// Errors are collected here rather than thrown, so one import can record several;
        /// Exceptions exposes them together.
        /// </summary>
        private readonly List<Exception> _raisedExceptions = new List<Exception>();

        private CustomImportState _state;
        public float ImportProgress;
        public float ProcedureProgress;
        private uint _procedureCount;
        
        public CustomImportServiceSettings Settings { get; private set; }
        public CustomImportState State => _state;
        /// <summary>
        /// Weighs import progress as one share and procedure progress as _procedureCount shares;
        /// with a count of 2, ImportProgress 1 and ProcedureProgress 0.5 give (1 + 1) / 3 ≈ 0.67,
        /// and with a count of 0 Progress equals ImportProgress.
        /// </summary>
        public float Progress => (ImportProgress + ProcedureProgress * _procedureCount) / (_procedureCount + 1);
        [UsedImplicitly]
        public System.Collections.ObjectModel.ReadOnlyCollection<UnityEngine.GameObject> RelatedGameObjects => new List<GameObject>(_relatedGameObjects).AsReadOnly(); // deep copy
        public List<UnityEngine.GameObject> RootGameObjects => new List<UnityEngine.GameObject>(_rootGameObjects); // deep copy
        /// <summary>
        /// Returns null when nothing was raised, and a new AggregateException on each read
        /// otherwise.
        /// </summary>
        public AggregateException Exceptions => _raisedExceptions.Count > 0 ? new AggregateException(_raisedExceptions) : null;

        public string CurrentInternalStateIdentifier = "Started";

        protected ImportEventArgs(int importId, string serviceName, CustomImportServiceSettings settings, HashSet<GameObject> roots = null)
        {
            ImportId = importId;
            ServiceName = serviceName;
            Settings = settings;
            ImportProgress = 0f;
            OriginalTransformations = new Dictionary<Transform, TransformInfo>();
            // A supplied set is stored by reference rather than copied, so SetRootGameObjects and
            // Reset also clear the caller's set.
            if(roots != null)
            {
                _rootGameObjects = roots;
            }
        }

        /// <summary>
        /// No transition checks are made; any state may follow any other.
        /// </summary>
        public void SetState(CustomImportState state)
        {
            _state = state;
        }

        public void RaiseException(Exception exception)
        {
            _raisedExceptions.Add(exception);
        }

        public void OverrideSettings(CustomImportServiceSettings settings)
        {
            Settings = settings;
        }

        public void AddRelatedGameObject(GameObject gameObject)
        {
            _relatedGameObjects.Add(gameObject);
        }

        private void AddRootGameObject(GameObject root)
        {
            _rootGameObjects.Add(root);
        }
        public void SetRootGameObjects(IEnumerable<GameObject> roots)
        {
            _rootGameObjects.Clear();
            foreach (var root in roots)
            {
                AddRootGameObject(root);
            }
        }

        /// <summary>
        /// Clears only the object sets; state, exceptions, progress and OriginalTransformations are
        /// kept.
        /// </summary>
        public void Reset()
        {
            _relatedGameObjects.Clear();
            _rootGameObjects.Clear();
        }
    }
    
    public class ImportException : Exception
    {
        public readonly ErrorCode ErrorCode;
        /// <summary>
        /// Overrides the base message with the constructor value, so omitting message leaves
        /// Message null.
        /// </summary>
        public override string Message { get; }

        public ImportException(ErrorCode errorCode, string message = null)
        {
            ErrorCode = errorCode;
            Message = message;
        }
    }
}
