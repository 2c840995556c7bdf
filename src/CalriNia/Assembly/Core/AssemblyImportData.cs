/*
 * Holds the state of one imported assembly: its root, config, attachment and modular managers,
 * work-time system and the active training file. Activating or deactivating it walks every
 * CustomGrabber and ObjectManipulator under the config's root object. Deactivating turns grabbing
 * off, shows a toast when a grab is attempted, and records which manipulators were on, so that
 * activating turns on only those. ActiveTrainingChanged is raised only when the active training
 * actually changes. Most members read AssemblyConfigInfo.RootObject, so the config must be set
 * before they are called; IsImported is the only one that tolerates its absence.
 */
using System;
using System.Collections.Generic;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Core.Definitions.Compatibility;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.TimeMarkers;
using CalriNia.Assembly.Training.Definitions;
using Microsoft.MixedReality.Toolkit.UI;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Assembly.Utilities;

namespace CalriNia.Assembly.Core
{
    [Serializable]
    public class AssemblyImportData
    {
        public event Action<TrainingFile> ActiveTrainingChanged;

        public int ImportId;
        public string FileName;

        [field: SerializeField]
        public bool IsActive { get; private set; }

        [field: SerializeField]
        public bool IsInitialized { get; internal set; }

        [UsedImplicitly]
        public string Version;

        [UsedImplicitly]
        public CompatibilityResult Compatibility;

        /// <summary>
        /// True only when an AssemblyRoot is set and its pose handler both holds a transformation
        /// pose and has applied it.
        /// </summary>
        public bool IsTransformationPoseApplied => AssemblyRoot && AssemblyRoot.TransformationPoseHandler.HasTransformationPose && AssemblyRoot.TransformationPoseHandler.IsTransformationApplied;

        public AssemblyRoot AssemblyRoot;
        public AssemblyConfigInfo AssemblyConfigInfo;
        public AttachmentManager AttachmentManager;
        public ModularSystemManager ModularSystemManager;
        public TrainingFile ActiveTraining { get; private set; }

        public bool HasKinematicObjects => AssemblyConfigInfo != null && AssemblyConfigInfo.KinematicObjects.Count > 0;

        public WorkTimeSystem WorkTimeSystem;

        /// <summary>
        /// The manipulators that were on when the assembly was set inactive; only these are turned
        /// on again when it becomes active.
        /// </summary>
        private readonly HashSet<ObjectManipulator> _manipulatorsDisabledWhileInactive = new HashSet<ObjectManipulator>();

        [UsedImplicitly]
        public bool IsImported()
        {
            // Any exception, such as a null config or root object, is treated as "not imported"
            // rather than passed to the caller.
            try
            {
                var model = AssemblyConfigInfo.RootObject.GetComponent<AresModel>();

                return model != null;
            }
            catch
            {
                return false;
            }
        }

        internal void SetAsActiveAssembly()
        {
            SetAssemblyActiveState(true);
        }

        internal void SetAsInactiveAssembly()
        {
            SetAssemblyActiveState(false);
        }

        internal void SetActiveTraining(TrainingFile newTrainingFile)
        {
            var oldTraining = ActiveTraining;

            ActiveTraining = newTrainingFile;


            // Setting the same training again raises no event.
            if (oldTraining != newTrainingFile)
            {
                OnActiveTrainingChanged();
            }
        }

        internal void OnActiveTrainingChanged()
        {
            // Subscribers receive the new training, which may be null.
            ActiveTrainingChanged?.Invoke(ActiveTraining);
        }

        private void SetAssemblyActiveState(bool newState)
        {
            var root = AssemblyConfigInfo.RootObject;

            // Passing true also collects components on inactive children, so hidden parts are
            // switched as well.
            var customGrabbers = root.GetComponentsInChildren<CustomGrabber>(true);
            var objectManipulators = root.GetComponentsInChildren<ObjectManipulator>(true);

            foreach (var grabber in customGrabbers)
            {
                if (newState)
                {
                    // Activation removes the toast listener that deactivation added, so grabbing
                    // an active assembly shows no toast.
                    grabber.TryingToManipulateStarted.RemoveListener(InactiveAssemblyToast);
                }
                else
                {
                    grabber.TryingToManipulateStarted.AddListener(InactiveAssemblyToast);
                }

                grabber.SetManipulationEnabledState(newState);
            }


            foreach (var objectManipulator in objectManipulators)
            {
                // Activation turns on only what deactivation turned off; any other manipulator,
                // such as a locked storage container's, is turned off.
                if (!newState && objectManipulator.enabled)
                {
                    _manipulatorsDisabledWhileInactive.Add(objectManipulator);
                }

                // Example: a manipulator that is on at deactivation goes into the set and is
                // turned off; on activation Remove returns true, so it is turned back on and
                // leaves the set. One that was already off at deactivation never enters the set,
                // so Remove returns false and it stays off.
                objectManipulator.enabled = newState && _manipulatorsDisabledWhileInactive.Remove(objectManipulator);
            }

            IsActive = newState;
        }

        private void InactiveAssemblyToast(CustomHand customHand)
        {
            AppManager.Instance.ShowToastAsync("Assembly is inactive!");
        }

        public bool IsObjectPartOfCurrentAssembly(GameObject gameObject)
        {
            // Unity's IsChildOf also returns true for the root object itself, not only for its
            // descendants.
            return gameObject.transform.IsChildOf(AssemblyConfigInfo.RootObject);
        }

        public void LoadNewestTrainingFile()
        {
            // On success the file goes through SetActiveTraining, so the event fires only if it
            // differs; on failure the current training is kept and only a warning is logged.
            if (AttachmentManager.TryGetTrainingFile(out var trainingFile))
            {
                SetActiveTraining(trainingFile);
                return;
            }
            Debug.LogWarning($"Could not load a valid Training File for \"{FileName}\"..");
        }
    }
}
