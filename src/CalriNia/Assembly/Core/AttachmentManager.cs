/*
 * Builds and runs the attachable parts of one assembly. Construction immediately sets up every
 * virtual attachable, rigid part, screw, screw box, storage container, tool and counterpart
 * supplied by an AssemblyConfigInfo, and each attach or detach is recorded in ordered lists.
 * Outside training, these records can be exported as a CSV log and an XML TrainingFile. In
 * training, a loaded TrainingFile gives each part a correct index and the attachable list is
 * sorted by it. HandleNextAttachmentOrStepAsync then searches for the next expected part after
 * every attach, detach, confirmed step or settings change. Step sequencing is handed to a
 * ModularSystemManager, and most results are announced through static events that all managers
 * share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Attachments.Screws;
using CalriNia.Assembly.Attachments.Screws.Definitions;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.ModularSystem.Core;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using CalriNia.Assembly.ModularSystem.KinematicObjects;
using CalriNia.Assembly.Storage;
using CalriNia.Assembly.TimeMarkers;
using CalriNia.Assembly.Tools;
using CalriNia.Assembly.Tools.Scanning;
using CalriNia.Assembly.Tools.ScrewDriver;
using CalriNia.Assembly.Tools.Wiping;
using CalriNia.Assembly.ToolTips;
using CalriNia.Assembly.ToolTips.Definitions;
using CalriNia.Assembly.Training;
using CalriNia.Assembly.Training.Definitions;
using CalriNia.Assembly.Utilities;
using JetBrains.Annotations;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using static CalriNia.Assembly.Utilities.AssemblyFileIOUtilities;
using static CalriNia.Assembly.Utilities.Extensions;

#nullable enable

namespace CalriNia.Assembly.Core
{
    /// <summary>
    /// Instances come only from the internal constructor, which runs the whole Initialize pass
    /// before returning.
    /// </summary>
    public class AttachmentManager
    {
        /// <summary>
        /// Supplied once by the constructor and used to create, reset and show the order tooltips
        /// of attachables, screw counterparts and screw boxes.
        /// </summary>
        private readonly ToolTipManager _toolTipManager;

        /// <summary>
        /// Null until SetModularSystemManager is called. Members that dereference it with the
        /// null-forgiving operator throw NullReferenceException before then: HasModularStepData,
        /// ResetToInitialAsync, DefineOrderAsync, CheckIfTrainingDoneAsync and TryExportXml.
        /// </summary>
        private ModularSystemManager? _modularSystemManager;

        /// <summary>
        /// Set to true only at the very end of Initialize, immediately before the Initialized event
        /// is raised.
        /// </summary>
        [field: SerializeField] public bool IsInitialized { get; private set; }

        #region EVENTS

        public static event EventHandler<AttachmentManager> TrainingStarted;
        public static event EventHandler<AttachmentManager> TrainingCompleted;
        public static event EventHandler<AttachmentManager> TrainingEnded;
        /// <summary>
        /// Declared as a public static delegate field rather than an event, so outside code can
        /// invoke or replace it directly. The same holds for OrderVisibilityChanged,
        /// ToolTipUpdateRequested, SwitchingToEasyModeAttempted and the instance fields Attached,
        /// Detached and DifficultyChanged.
        /// </summary>
        public static EventHandler<Attachable> NextAttachableDetermined;
        public static event EventHandler<AttachmentManager> FreeHandModeDetected;
        public static event EventHandler<AttachmentManager> Initialized;
        /// <summary>
        /// Raised by Attachable_OnAttachedAsync only after the new record has been appended, so
        /// handlers already see the increased AttachedCount and the new CurrentAttachable.
        /// </summary>
        public EventHandler<Attachable> Attached;
        public EventHandler<Attachable> Detached;
        public static event EventHandler<AttachmentManager> AttachableUpdated;
        public static event EventHandler<AttachmentManager> StepsUpdated;
        /// <summary>
        /// During Initialize, every attachable's UpdateDifficulty is subscribed here, so a
        /// difficulty change reaches all parts.
        /// </summary>
        public EventHandler<TrainingDifficulty> DifficultyChanged;
        public static event EventHandler<Attachable> CurrentOrderRefreshed;
        public static EventHandler<bool> OrderVisibilityChanged;
        public static EventHandler<ToolTipVisibilityAffectors>? ToolTipUpdateRequested;
        /// <summary>
        /// The manager is passed as the first argument because the event is static and shared by
        /// all managers; listeners use it to tell assemblies apart.
        /// </summary>
        public static event Action<AttachmentManager, Attachable>? AnyPartAttached;
        public static event Action<AttachmentManager, Attachable>? AnyPartDetached;
        /// <summary>
        /// Raised from OnAnyPartDetached after a detach that leaves no attached part.
        /// </summary>
        public static event Action<AttachmentManager>? AllPartsDetached;
        public static EventHandler<AttachmentManager> SwitchingToEasyModeAttempted;

        #endregion

        #region CLASS PROPERTIES

        /// <summary>
        /// True from the end of StartTrainingAsync's setup until EndTrainingModeAsync.
        /// WasInTrainingMode is set when a training ends and cleared when the app switches to a
        /// mode other than Training. It selects the "Restarted" wording and the tooltip refresh on
        /// restart.
        /// </summary>
        [field: SerializeField] internal bool IsInTrainingMode { get; private set; }
        [field: SerializeField] internal bool WasInTrainingMode { get; private set; }

        internal TrainingFile? TrainingFile { get; private set; }
        /// <summary>
        /// Reads TrainingFile directly, so a training file must be loaded whenever this is read.
        /// </summary>
        public MixedRealityPose SavedRootObjectPose => TrainingFile.RootPose;

        /// <summary>
        /// Starts true, is set true again after every recorded attachment, and is cleared only by
        /// ExportList.
        /// </summary>
        internal bool HasUnsavedProgress { get; private set; } = true;

        /// <summary>
        /// The tail of _attachedAttachments, i.e. the most recently attached part that is still
        /// attached; null when nothing is attached.
        /// </summary>
        internal Attachable? CurrentAttachable => _attachedAttachments.Count == 0 ? null : _attachedAttachments[AttachedCount - 1].Attachable;

        [field: SerializeField] internal Attachable? NextCorrectAttachable { get; private set; }

        /// <summary>
        /// Undo is allowed only in training, with at least one attached part, and not in the state
        /// described by IsFirstStepOnFirstVirtualAttachable.
        /// </summary>
        public bool CanUndo => IsInTrainingMode && HasAnyAttachedPart && !IsFirstStepOnFirstVirtualAttachable();
        /// <summary>
        /// True only when exactly one part is attached, it is a VirtualAttachable with steps, and
        /// none of those steps is confirmed. CanUndo refuses an undo in exactly that state.
        /// </summary>
        private bool IsFirstStepOnFirstVirtualAttachable()
        {
            if (!HasAnyAttachedPart) return false;
            
            Attachable? lastAttachable = _attachedAttachments.First().Attachable;

            return _attachedAttachments.Count == 1 && lastAttachable is VirtualAttachable &&
                   lastAttachable.HasSteps && !lastAttachable.InternalStepContainer!.HasConfirmedSteps;
        }

        /// <summary>
        /// Drives whether a "next" action is possible: training must be active and either an
        /// attachable must be left or the current one must still have unconfirmed steps.
        /// </summary>
        public bool CanNext => IsInTrainingMode && HasRemainingStepsOrAttachables;

        [field: SerializeField] 
        internal TrainingDifficulty Difficulty { get; private set; } = TrainingDifficulty.Unspecified;

        public bool HasModularStepData => _modularSystemManager!.HasStepData;

        /// <summary>
        /// NonAttached checks each attachable's own IsAttached flag, not the attached list, so this
        /// stays true while any part reports itself unattached.
        /// </summary>
        public bool HasRemainingStepsOrAttachables =>
            NonAttached is not null && NonAttached.Any() ||
            CurrentHasRemainingSteps;

        public bool CurrentHasRemainingSteps => CurrentAttachable != null && CurrentAttachable.HasUnconfirmedSteps;

        public bool HasAnyAttachedPart => _attachedAttachments is null || _attachedAttachments.Any();

        /// <summary>
        /// Counts only correctly attached parts, giving the zero-based position in the sorted
        /// _attachables where the next-part search starts. Example: 6 attached with 2 wrong gives
        /// 4.
        /// </summary>
        public int CurrentCorrectIndex => AttachedCount - (HasWrongAssembledAttachables ? WrongAssembledAttachables!.Count : 0);

        /// <summary>
        /// One-based correct index of the candidate found by the last search, because
        /// _nextCandidateCounter is zero-based.
        /// </summary>
        public int CorrectNextIndex => _nextCandidateCounter + 1;


        /// <summary>
        /// Blocks a second automatic attach while one is still in progress. It is cleared on every
        /// exit path of DoNextAttachmentAutomaticAsync and by ResetToInitialAsync.
        /// </summary>
        private bool _isAutoAttaching;
        /// <summary>
        /// Zero-based scan position within _attachables used by HandleNextAttachmentOrStepAsync; it
        /// is left at the position of the chosen candidate.
        /// </summary>
        private int _nextCandidateCounter;
        /// <summary>
        /// Rebuilt by SetOrderVisibility, SetTrainingDifficultyAsync and StartTrainingAsync.
        /// Because it is static, the last manager to write it wins.
        /// </summary>
        public static CalriNia.Assembly.ToolTips.Definitions.ToolTipVisibilityAffectors CurrentToolTipVisibilityAffectors { get; private set; }

        /// <summary>
        /// Counted in Initialize for each counterpart that is moved under its parent's clone as
        /// pre-assembled.
        /// </summary>
        public int PreassembledPartsCount { get; private set; }

        public bool IsLockedGlobal { get; private set; }
        /// <summary>
        /// Stays null until SetOrderVisibility is first called, and each reader picks its own
        /// default. ShowOrderVisibility and the easy-mode tooltip use false,
        /// InitializeToolTipsAsync uses true, and SetTrainingDifficultyAsync reapplies the setting
        /// only when a value exists.
        /// </summary>
        bool? _showOrderVisibility;
        internal bool ShowOrderVisibility => _showOrderVisibility.GetValueOrDefault();


        /// <summary>
        /// Set while StartTrainingAsync runs its setup, and cleared once the start events have been
        /// raised.
        /// </summary>
        internal bool IsStartingTraining { get; private set; }
        /// <summary>
        /// True while the finishing sequence runs. CheckIfTrainingDoneAsync checks it so that
        /// overlapping checks start only one finishing sequence.
        /// </summary>
        public bool IsFinalizingTraining => _trainingFinishedAfterAssemblingAllAttachablesTask is {IsCompleted: false};

        private Task? _trainingFinishedAfterAssemblingAllAttachablesTask;

        #endregion

        #region COMPUTED PROPERTIES
        public int TotalNumberOfAttachables => _attachables.Count;
        /// <summary>
        /// Compares counts only, so it is true once every attachable has a record in the attached
        /// list.
        /// </summary>
        public bool AreAllAttachablesAttached => TotalNumberOfAttachables == _attachedAttachments.Count;
        /// <summary>
        /// A set difference against the attached records. List order is not preserved and duplicate
        /// references collapse, unlike NonAttached, which keeps _attachables order and relies on
        /// each part's IsAttached flag.
        /// </summary>
        public List<Attachable> Unattached
        {
            get
            {
                HashSet<Attachable> alreadyAttachedSet = new HashSet<Attachable>(_attachedAttachments.Select(x => x.Attachable));
                return new HashSet<Attachable>(_attachables).Except(alreadyAttachedSet).ToList();
            }
        }
        internal List<Attachable> NonAttached => _attachables.FindAll(attachable => !attachable.IsAttached);

        /// <summary>
        /// Lists the records whose part has IsAttachedCorrectly false. During training, that flag
        /// is written by SetAttachedCorrectly in OnAttachedInTraining.
        /// </summary>
        public List<AttachmentData> WrongAssembledAttachables =>
            _attachedAttachments.FindAll(attachmentData => !attachmentData.Attachable.IsAttachedCorrectly);

        /// <summary>
        /// Compares the one-based position at which each part was attached with its correct index.
        /// Example: a part with CorrectIndex 3 attached second has Index 2 and is listed.
        /// </summary>
        public List<AttachmentData> WrongOrderedAttachables => 
            _attachedAttachments.FindAll(attachmentData => attachmentData.Index != attachmentData.Attachable.CorrectIndex).ToList();

        public bool HasWrongAssembledAttachables => WrongAssembledAttachables is not {Count: 0};
        public bool HasWrongOrderedAttachables => WrongOrderedAttachables is not {Count: 0};

        /// <summary>
        /// Same value as AttachedCount, which is also the zero-based list position the next
        /// attached record will occupy.
        /// </summary>
        public int CurrentIndex => AttachedCount;

        public int AttachedCount => _attachedAttachments?.Any() ?? false ? _attachedAttachments.Count : 0;

        /// <summary>
        /// Returns 0 when the modular system has no step data; otherwise it is the number of
        /// confirmed steps held there.
        /// </summary>
        public int ConfirmedStepCount => !HasModularStepData ? 0 : _modularSystemManager!.ConfirmedSteps.Count;

        public AssemblyConfigInfo AssemblyConfigInfo => _assemblyConfigInfo;
        private AssemblyConfigInfo _assemblyConfigInfo;
        public string Name => _assemblyConfigInfo.FileName;

        public Transform RootObject => _assemblyConfigInfo.RootObject;

        /// <summary>
        /// These typed lists are filled or assigned during Initialize and are then iterated for
        /// resets, tooltips and screw-driver wiring.
        /// </summary>
        private List<RigidPart> _rigidParts = new List<RigidPart>();
        private List<VirtualAttachable> _virtualAttachables = new List<VirtualAttachable>();
        private List<ScrewCounterPart> _screwCounterParts = new List<ScrewCounterPart>();
        private List<Screw> _screws = new List<Screw>();
        private List<ScrewBox> _screwBoxes = new List<ScrewBox>();
        private List<ScrewDriver> _screwDrivers = new List<ScrewDriver>();
        private List<ToolBase> _tools = new List<ToolBase>();
        private List<MovableStorageContainer> _movableStorageContainers = new List<MovableStorageContainer>();

        [Obsolete("As the new version has determined Storage Containers, this should no longer be used from version 2023.0.0.0 onwards!")]
        private List<CalriNia.Assembly.Attachments.Table> _tables = new List<Table>();

        /// <summary>
        /// After Initialize this holds virtual attachables, then rigid parts, then screws.
        /// DefineOrderAsync replaces it with a copy sorted by CorrectIndex, after which position i
        /// holds correct index i+1 when the indices run contiguously from 1.
        /// </summary>
        private List<Attachable> _attachables = new List<Attachable>();
        /// <summary>
        /// The parts currently attached, in attach order. Each record's one-based Index is
        /// renumbered by UpdateToolTipIndexes when an earlier part is detached.
        /// </summary>
        private List<AttachmentData> _attachedAttachments = new List<AttachmentData>();
        /// <summary>
        /// Appended with one record per attach and per detach, and cleared only by
        /// ResetToInitialAsync.
        /// </summary>
        [UsedImplicitly] private List<AttachmentData> _attachmentHistory = new List<AttachmentData>();
        /// <summary>
        /// True while HandleNextAttachmentOrStepAsync runs; CheckIfTrainingDoneAsync waits for it
        /// to clear before deciding whether the training is finished.
        /// </summary>
        private bool _isUpdatingNextAttachmentOrStep;
        
        /// <summary>
        /// Filled by SaveTimeMarkerData. _initialKinematicObjectStates is filled at the first
        /// attachment in training when kinematic objects exist. Both are written into the XML file
        /// by TryExportXml.
        /// </summary>
        private List<TimeMarkerData>? _timeMarkerData;
        private List<KinematicStateData>? _initialKinematicObjectStates;
        public bool HasTimeMarkerData => _timeMarkerData is not {Count: 0};
        #endregion

        /// <summary>
        /// Initialize runs inside the constructor, so the static Initialized event fires before the
        /// caller receives the instance and before SetModularSystemManager can be called.
        /// </summary>
        internal AttachmentManager(AssemblyConfigInfo assemblyConfigInfo, ToolTipManager toolTipManager) 
        {
            _toolTipManager = toolTipManager;
            Initialize(assemblyConfigInfo);
        }

        /// <summary>
        /// Each call adds a new OnStepConfirmed handler to the passed manager. In training, every
        /// confirmed step then re-runs the next-part and step evaluation.
        /// </summary>
        internal void SetModularSystemManager(ModularSystemManager modularSystemManager)
        {
            _modularSystemManager = modularSystemManager;
            _modularSystemManager.OnStepConfirmed += (_, _) =>
            {
                if (IsInTrainingMode)
                {
                    // The returned task is not awaited; the update runs on its own after the
                    // handler returns.
                    HandleNextAttachmentOrStepAsync();
                }
            };
        }

        #region INITIALIZATION

        /// <summary>
        /// Passes run in a fixed order. Attachables are initialized and registered first, then
        /// containers and tables, then screws, screw drivers and counterparts. The final loops over
        /// _attachables therefore see every virtual attachable, rigid part and screw.
        /// </summary>
        private void Initialize(AssemblyConfigInfo assemblyConfigInfo)
        {
            Debug.Log($"Initializing AttachmentManager for <i>\"{assemblyConfigInfo.FileName}\"</i>", assemblyConfigInfo.RootObject);

            _assemblyConfigInfo = assemblyConfigInfo;
            // Rigid and screw counterparts are gathered so that one later pass can hide their
            // renderers and detect pre-assembled parts.
            List<AttachableCounterPartBase> allAttachableCounterParts = new List<AttachableCounterPartBase>();
            allAttachableCounterParts.AddRange(assemblyConfigInfo.RigidCounterParts);
            allAttachableCounterParts.AddRange(assemblyConfigInfo.ScrewCounterParts);

            foreach (VirtualAttachable virtualAttachable in assemblyConfigInfo.VirtualAttachables)
            {
                virtualAttachable.Init();
                RegisterToAttachableEvents(virtualAttachable);
                _virtualAttachables.Add(virtualAttachable);
            }

            foreach (RigidPart rigidPart in assemblyConfigInfo.RigidParts)
            {
                rigidPart.Init(_assemblyConfigInfo.ColliderPrefab, _assemblyConfigInfo.ObjectVisualizer, _assemblyConfigInfo.AudioSource, _assemblyConfigInfo.OnGrabSound, _assemblyConfigInfo.OnGrabReleaseSound);
                RegisterToAttachableEvents(rigidPart);
                _rigidParts.Add(rigidPart);
            }

            // An exact ordinal string comparison, so only a VersionNumber identical to the
            // constant's text turns on the conversion passes below.
            bool is2022_1_0_0 = string.Compare(assemblyConfigInfo.VersionNumber, CompatibilityManager.VERSION_2022_1_0_0.ToString(), StringComparison.Ordinal) == 0;
            if (is2022_1_0_0)
            {
                Debug.LogWarning($"Trying to convert RigidParts Setup for a Version 2022.1.0.0 model");
                // Every cloned grabbable becomes a RigidPart through EnsureComponent, which reuses
                // an existing component or adds one. Clones that carry a ToolBase, Scanner or
                // ScrewDriver component are skipped.
                foreach (var (customGrabber, originalTransform) in _assemblyConfigInfo.ClonesOfGrabbables)
                {
                    CustomGrabber grabbable = customGrabber;
                    Transform originalTrans = originalTransform;

                    //do not convert virtual attachables or containers with the following conditions (tools, objects are usually also at root level)
                    if (grabbable.TryGetComponent<ToolBase>(out _) || 
                        grabbable.TryGetComponent<Scanner>(out _) ||
                        grabbable.TryGetComponent<ScrewDriver>(out _))
                        continue;

                    RigidPart part = grabbable.EnsureComponent<RigidPart>();
                    part.Init(grabbable, originalTrans, _assemblyConfigInfo.ColliderPrefab, _assemblyConfigInfo.ObjectVisualizer, _assemblyConfigInfo.AudioSource, _assemblyConfigInfo.OnGrabSound, _assemblyConfigInfo.OnGrabReleaseSound);
                    RegisterToAttachableEvents(part);
                    _rigidParts.Add(part);
                }
            }

            //Initialize Storage Containers
            foreach (MovableStorageContainer storageContainer in RootObject.GetComponentsInChildren<MovableStorageContainer>())
            {
                // Each storage container receives the table-lock prefab and a GrabBlocker, and its
                // lock is shown from the start.
                storageContainer.Init(_assemblyConfigInfo.TableLockPrefab);
                storageContainer.gameObject.AddComponent<GrabBlocker>();
                storageContainer.SetLockVisibility(true);
                _movableStorageContainers.Add(storageContainer);
            }
            
            if (_movableStorageContainers.Count != 0)
            {
                UnityEngine.Debug.Log(
                    $"[Initializing] Initialized '{_movableStorageContainers.Count}' Storage Container{(_movableStorageContainers.Count == 1 ? "" : "s")}.");
            }

            if (is2022_1_0_0)
            {
                // Matched by name only. Any ObjectManipulator whose name contains "table" in any
                // letter case gets a Table component and a GrabBlocker.
                foreach (ObjectManipulator objectManipulator in
                         RootObject.GetComponentsInChildren<ObjectManipulator>())
                {
                    if (!objectManipulator.name.ToLower().Contains("table")) continue;
                    
                    Table tableComp = objectManipulator.gameObject.AddComponent<Table>();
                    tableComp.Init(objectManipulator, _assemblyConfigInfo.TableLockPrefab);
                    objectManipulator.gameObject.AddComponent<GrabBlocker>();
                    _tables.Add(tableComp);
                }
                
                if (_tables.Count != 0)
                {
                    UnityEngine.Debug.Log(
                        $"[Initializing] Initialized '{_tables.Count}' Table{(_tables.Count == 1 ? "" : "s")}.");
                }
            }

            ///////////////////////////////////
           _attachables.AddRange(_virtualAttachables);

            if (_virtualAttachables.Count != 0)
            {
                UnityEngine.Debug.Log(
                    $"[Initializing] Initialized '{_virtualAttachables.Count}' Virtual Attachables.");
            }

            ///////////////////////////////////
            _attachables.AddRange(_rigidParts);

            if (_rigidParts.Count != 0)
            {
                UnityEngine.Debug.Log(
                    $"[Initializing] Initialized '{_rigidParts.Count}' Rigid Parts.");
            }

            ///////////////////////////////////
            _screwCounterParts = assemblyConfigInfo.ScrewCounterParts;
            _screws = assemblyConfigInfo.Screws;
            _screwBoxes = assemblyConfigInfo.ScrewBoxes;
            _screwDrivers = assemblyConfigInfo.ScrewDrivers;
            _tools = assemblyConfigInfo.Tools;

            if (is2022_1_0_0)
            {
                Debug.LogWarning($"Trying to reconstruct all Group IDs for Screws of a Version 2022.1.0.0 model");
            }
            
            foreach (ScrewBox screwBox in _screwBoxes)
            {
                // For that version, the group ID is rebuilt from the box name: seven characters
                // starting at the second. For example, a box named "B1234567x" gets "1234567"; a
                // name shorter than eight characters makes Substring throw. Every screw under the
                // box and its OriginalScrew receive the same ID.
                if (is2022_1_0_0)
                {
                    //Reconstruct in older versions
                    screwBox.GroupID = screwBox.name.Substring(1, 7);
                    foreach (Screw screw in screwBox.GetComponentsInChildren<Screw>())
                    {
                        screw.GroupID = screwBox.GroupID;
                        screw.OriginalScrew.GroupID = screwBox.GroupID;
                    }
                }
                
                // Runs for every box after the group ID reconstruction, so Init sees the rebuilt
                // ID.
                screwBox.Init(this);
            }

            foreach (ScrewCounterPart screwCounterPart in _screwCounterParts)
            {
                // Counterparts must carry a trigger BoxCollider. An existing one is switched to
                // trigger, and a missing one is added with a warning.
                if (screwCounterPart.TryGetComponent(out BoxCollider coll))
                {
                    coll.isTrigger = true;
                }
                else
                {
                    Debug.LogWarning(
                        $"The Original Screw had no BoxCollider yet! Fixing it by adding it now, but this should have been prepared properly during the Model Preparation with VIPRA!:\n{screwCounterPart.name}",
                        screwCounterPart.gameObject);
                    screwCounterPart.gameObject.AddComponent<BoxCollider>();
                }
            }

            if (_screwCounterParts.Count != 0)
            {
                UnityEngine.Debug.Log(
                    $"[Initializing] Initialized '{_screwCounterParts.Count}' original Screws.");
            }

            foreach (Screw screw in _screws)
            {
                // A MeshCollider is added when missing, before screw.Initialize runs, so
                // initialization always finds one.
                if (!screw.TryGetComponent<MeshCollider>(out _))
                {
                    Debug.LogWarning(
                        $"The attachable Screw had no MeshCollider yet! Fixing it by adding it now, but this should have been prepared properly during the Model Preparation with VIPRA!:\n{screw.name}",
                        screw.gameObject);
                    screw.gameObject.AddComponent<MeshCollider>();
                }

                screw.Initialize();
                RegisterToAttachableEvents(screw);
            }

            // Screws are appended after virtual attachables and rigid parts, which fixes the
            // unsorted order used before DefineOrderAsync.
            _attachables.AddRange(_screws);

            if (_screws.Count != 0)
            {
                UnityEngine.Debug.Log(
                    $"[Initializing] Initialized '{_screws.Count}' attachable Screws.");
            }

            /////////////////////////////////////
            foreach (ScrewDriver screwDriver in _screwDrivers)
            {
                // Status changes drive the screwing sound, and the back-reference gives each screw
                // driver access to this manager.
                screwDriver.OnScrewDriverStatusChanged += ScrewDriver_OnScrewDriverStatusChanged;
                screwDriver._attachmentManager = this;
            }
            
            /////////////////////////////////////
            foreach (AttachableCounterPartBase assemblyConfigInfoRigidCounterPart in allAttachableCounterParts)
            {
                //Hide original parts initially
                if (assemblyConfigInfoRigidCounterPart.TryGetComponent(out MeshRenderer renderer))
                {
                    // Only the MeshRenderer on the counterpart itself is disabled; a counterpart
                    // without one is reported but left visible.
                    renderer.enabled = false;
                }
                else Debug.LogError($"The Original Part had no MeshRenderer! This should not happen and should be Fixed in the VIPRA Editor..", assemblyConfigInfoRigidCounterPart.gameObject);
                
                //Check if rigid original part is in a pre-assembled state, and if it is, put it under it's correct parent
                if (assemblyConfigInfoRigidCounterPart.transform.parent != null &&
                    assemblyConfigInfoRigidCounterPart.transform.parent.TryGetComponent(out AttachableCounterPartBase counterPartComponentParent) && 
                    assemblyConfigInfoRigidCounterPart.OriginalClonedPart != null)
                {
                    // Applies only when the counterpart's parent also has a counterpart component
                    // and both have a cloned part. The child is then marked pre-assembled relative
                    // to the parent's clone and counted in PreassembledPartsCount.
                    Transform counterPartParentTransform = counterPartComponentParent.OriginalClonedPart!.transform;
                    assemblyConfigInfoRigidCounterPart.SetPreassembledState(counterPartComponentParent.OriginalClonedPart!);
                    PreassembledPartsCount++;
                    Debug.Log($"Detected a <b>Pre-assembled Part</b>: <i>\"{assemblyConfigInfoRigidCounterPart.name}\"</i> will be moved to the hierarchy tree of <i>\"{counterPartParentTransform.name}\"</i>", assemblyConfigInfoRigidCounterPart.gameObject);
                }
            }

            foreach (KinematicObject kinematicObject in assemblyConfigInfo.KinematicObjects)
            {
                // Each kinematic object gets a new KinematicInteractionHandler that is initialized
                // immediately.
                kinematicObject.gameObject.AddComponent<KinematicInteractionHandler>().Initialize();
            }

            foreach (CleaningRag cleaningRag in assemblyConfigInfo.CleaningRags)
            {
                cleaningRag.gameObject.SetActive(true);
            }

            // The true argument includes inactive children, so buttons that start disabled are
            // found and switched on too.
            foreach (FunctionalPushButton functionalPushButton in RootObject.GetComponentsInChildren<FunctionalPushButton>(true))
            {
                functionalPushButton.gameObject.SetActive(true);
            }

            // Each attachable farther than this from its counterpart overwrites the static
            // Attachable.AlignmentMaxDistance, so the last such part in list order sets it.
            // Example: distances 2.0 and then 1.8 leave the value at 1.8, while 1.2 changes
            // nothing.
            const float alignmentThreshold = 1.5f;
            foreach (Attachable attachable in _attachables)
            {
                DifficultyChanged += attachable.UpdateDifficulty;
                float distanceToTargetPose = Vector3.Distance(attachable.transform.position, attachable.OriginalCounterPart.transform.position);
                if (distanceToTargetPose > alignmentThreshold)
                {
                    Attachable.AlignmentMaxDistance = distanceToTargetPose;
                }
            }

            // Static AppManager events: a mode switch resets tooltips, and the overlay setting
            // toggles part meshes.
            AppManager.AppModeSwitched += AppManager_OnAppModeSwitched;
            AppManager.OverlaySettingUpdated += ApplyOverlaySetting;

            IsInitialized = true;
            OnInitialization(this,this);
        }

        /// <summary>
        /// While the overlay is on, every attachable's own mesh renderer is hidden; turning it off
        /// shows the meshes again.
        /// </summary>
        private void ApplyOverlaySetting(bool doOverlay)
        {
            foreach (Attachable attachable in _attachables)
            {
                attachable.MeshRenderer.enabled = !doOverlay;
            }
        }

        private void OnInitialization(object?sender, AttachmentManager attachmentManager)
        {
            Initialized?.Invoke(sender, attachmentManager);
        }

        private void AppManager_OnAppModeSwitched(object? sender, AppMode appMode)
        {
            // The tooltip reset task is not awaited.
            _toolTipManager.ResetToolTipsAsync();

            if (appMode != AppMode.Training) WasInTrainingMode = false;
        }

        /// <summary>
        /// After a detach, every record at or after the removed position moves up by one, and the
        /// part's Index follows. Example: parts at 1,2,3,4 with 2 detached become 1,2,3. Values of
        /// 0 or below are ignored.
        /// </summary>
        private void UpdateToolTipIndexes([UsedImplicitly] object sender, int indexToStart)
        {
            if (indexToStart <= 0)
            {
                // Only this warning path casts the sender, which must then be an Attachable.
                var gameObj = ((Attachable)sender).gameObject;
                UnityEngine.Debug.LogWarning($"Ignoring the Update to the Indexes for the invalid specified Index <i>'{indexToStart}'</i>..", gameObj != null ? gameObj : null);
                return;
            }
            
            foreach (AttachmentData? attachmentData in _attachedAttachments)
            {
                if (attachmentData.Index < indexToStart) continue;

                attachmentData.Index--;
                attachmentData.Attachable.Index = attachmentData.Index;
            }
        }

        private void ScrewDriver_OnScrewDriverStatusChanged(ScrewDriver screwDriver,
            ScrewStatus screwDriverStatus)
        {
            // Nothing plays when the config has no audio source. Screwing plays the screwing clip
            // once, and any other status stops the shared source.
            if (_assemblyConfigInfo.AudioSource == null) return;

            if (screwDriverStatus == ScrewStatus.Screwing)
            {
                _assemblyConfigInfo.AudioSource.PlayOneShot(_assemblyConfigInfo.OnScrewingSound);
            }
            else
            {
                _assemblyConfigInfo.AudioSource.Stop();
            }
        }
        public void SetAttachmentMode(AttachmentMode mode)
        {
            foreach (Attachable attachable in _attachables)
            {
                attachable.SetAttachmentMode(mode);
            }
        }

        internal void SetAttachmentMode(bool newState)
        {
            // true selects Simple mode, false selects Realistic mode, for every attachable.
            SetAttachmentMode(newState ? AttachmentMode.Simple : AttachmentMode.Realistic);
        }

        /// <summary>
        /// Stores the setting and forwards it to the tooltip manager together with the difficulty.
        /// It then raises OrderVisibilityChanged, rebuilds and broadcasts the visibility affectors,
        /// and in training recomputes the next part without awaiting it.
        /// </summary>
        internal void SetOrderVisibility(bool newState)
        {
            _showOrderVisibility = newState;
            _toolTipManager.SetOrderVisibilityBasedOnSettings(newState, Difficulty);
            OnOrderVisibilityChanged(this, newState);
            CurrentToolTipVisibilityAffectors = new ToolTipVisibilityAffectors(IsInTrainingMode, Difficulty, newState);
            OnToolTipUpdateRequested(this, CurrentToolTipVisibilityAffectors);
            if (IsInTrainingMode)
                HandleNextAttachmentOrStepAsync();
        }

        private void OnToolTipUpdateRequested(object sender, ToolTipVisibilityAffectors currentToolTipVisibilityAffectors)
        {
            ToolTipUpdateRequested?.Invoke(sender, currentToolTipVisibilityAffectors);
        }
        private void OnOrderVisibilityChanged(object sender, bool newState)
        {
            OrderVisibilityChanged?.Invoke(sender, newState);
        }

        internal void SetLockState(bool newState)
        {
            // Stores the global flag and pushes the same lock state to every attachable;
            // RefreshLockState instead lets each attachable re-evaluate its own state.
            IsLockedGlobal = newState;
            foreach (Attachable attachable in _attachables)
            {
                attachable.SetLockState(newState);
            }
        }

        internal void RefreshLockState()
        {
            foreach (Attachable attachable in _attachables)
            {
                attachable.RefreshLockState();
            }
        }

        /// <summary>
        /// Resets in a fixed order: modular steps, tables, attachables, tools and kinematic
        /// objects, and only after that the manager's own next-part, auto-attach and attachment
        /// lists.
        /// </summary>
        internal async Task ResetToInitialAsync()
        {
            await _modularSystemManager!.ResetAsync();
            
            foreach (Table? table in _tables)
            {
                table.Reset();
            }

            // All attachable resets start together and are awaited as one batch with Task.WhenAll.
            var tasks = new Task[_attachables.Count];
            for (int i = 0; i < _attachables.Count; i++)
            {
                Attachable attachable = _attachables[i];
                tasks[i] = attachable.ResetAttachableAsync(true);
            }

            await Task.WhenAll(tasks);

            foreach (ToolBase toolBase in _tools)
            {
                toolBase.Reset();
            }

            foreach (KinematicObject kinematicObject in _assemblyConfigInfo.KinematicObjects)
            {
                // Kinematic objects return to their pose without animation, and manipulation is
                // disabled.
                kinematicObject.ResetPoseAsync(forced: true, doAnimate: false);
                kinematicObject.CustomGrabber.SetManipulationEnabledState(false);
            }
            
            NextCorrectAttachable = null;
            _isAutoAttaching = false;

            _attachedAttachments.Clear();
            _attachmentHistory.Clear();
        }

        /// <summary>
        /// An async void method, so callers cannot await it, and an exception in it is not returned
        /// to them. Setting the current difficulty again does nothing.
        /// </summary>
        public async void SetTrainingDifficultyAsync(TrainingDifficulty difficulty, bool forced = false)
        {
            if (Difficulty == difficulty) return;

            // In training, switching to Easy is refused while any part is wrong or out of order,
            // unless forced is true. SwitchingToEasyModeAttempted is raised instead.
            if (difficulty == TrainingDifficulty.Easy && !forced && IsInTrainingMode)
            {
                bool anyAssembledPartWrong = HasWrongAssembledAttachables || HasWrongOrderedAttachables;
                if (anyAssembledPartWrong)
                {
                    OnSwitchingToEasyModeAttempted(this, this);
                    return;
                }
            }

            var oldDifficulty = Difficulty;
            Difficulty = difficulty;

            OnDifficultyChanged(this, difficulty);
            CurrentToolTipVisibilityAffectors = new ToolTipVisibilityAffectors(IsInTrainingMode, difficulty, ShowOrderVisibility);
            OnToolTipUpdateRequested(this, CurrentToolTipVisibilityAffectors);

            Debug.Log($"Switched Difficulty from <b>'{oldDifficulty}'</b> to <b>'{difficulty}'</b> <i>(\"{AssemblyConfigInfo.FileName}\")</i>.");

            // Yields once so that handlers of the difficulty change run before order visibility is
            // reapplied and lock states are refreshed.
            await Task.Yield();
            if (_showOrderVisibility.HasValue)
            {
                SetOrderVisibility(_showOrderVisibility.Value);
            }
            RefreshLockState();
        }

        private void OnDifficultyChanged([UsedImplicitly]object sender, TrainingDifficulty difficulty)
        {
            DifficultyChanged?.Invoke(this, difficulty);
        }

        private void OnSwitchingToEasyModeAttempted(object sender, AttachmentManager attachmentManager)
        {
            SwitchingToEasyModeAttempted?.Invoke(sender, attachmentManager);
        }

        #endregion

        #region TRAINING

        /// <summary>
        /// Without a training file, it only warns and shows a toast. Otherwise it ends any running
        /// training, resets all objects and defines the order from the file. It then restores the
        /// saved kinematic poses, subscribes the training handlers and computes the first expected
        /// part.
        /// </summary>
        public async Task StartTrainingAsync()
        {
            if (TrainingFile is null)
            {
                string fileMissingMessage = $"Can not start the Training for <i>\"{Name}\"</i> without a Training File!";
                UnityEngine.Debug.LogWarning(fileMissingMessage);
                AppManager.Instance.ShowToastAsync(fileMissingMessage);
                return;
            }
            
            // EndTrainingModeAsync runs first, and it unsubscribes the training handlers from
            // every attachable, so the later subscription does not add them twice on a restart.
            IsStartingTraining = true;
            
            //cancel training in case it was not finished before
            await EndTrainingModeAsync();

            //Reset all attachables to the original state if any part of the assembly was already done
            await AppManager.Instance.ResetObjectsAsync();

            if (WasInTrainingMode)
            {
                Debug.Log($"Restarted the Training <i>(\"{Name}\")</i> while the Training was not yet finished.");
            }

            // On failure, the method returns here, before any handler is subscribed.
            bool success = await DefineOrderAsync();
            if (!success) return;

            if (!AppManager.Instance.IsDisplayingToast)
            {
                AppManager.Instance.ShowToastAsync($"Training {(WasInTrainingMode ? "Res" : "S")}tarted", Color.white, 1.5f);
            }

            // Captured after the reset; every attachable is expected to be unattached at this
            // point, which the warning below checks.
            var nonAttachedList = NonAttached;
            
            foreach (KinematicStateData kinematicState in TrainingFile.InitialKinematicStatesData)
            {
                // States whose Guid fails to parse, or matches no registered KinematicObject, are
                // skipped.
                if (Guid.TryParse(kinematicState.Guid, out Guid kinematicObjectId) &&
                    IdentifiableBehaviour.TryGetIdentifiableByGuid(kinematicObjectId, out KinematicObject? kinematicObject))
                {
                    kinematicObject!.SetPoseByCurrentIndexAsync(kinematicState.TargetState);
                }
            }

            if (nonAttachedList.Count != _attachables.Count)
            {
                Debug.LogWarning("Something is wrong and may lead to issues. At the beginning of this new Training, " +
                                 $"the Non-Attached amount (x{nonAttachedList.Count}) is not the same as the overall Attachables amount (x{_attachables.Count}).");
            }
            foreach (Attachable attachable in nonAttachedList)
            {
                attachable.SetIsNextInOrder(false);
                attachable.OnTrainingModeStarted(Difficulty);
                attachable.Attached += OnAttachedInTraining;
                attachable.Detached += OnDetachedInTraining;
            }

            // Must be set before HandleNextAttachmentOrStepAsync, which otherwise returns
            // immediately with a warning.
            IsInTrainingMode = true;

            await HandleNextAttachmentOrStepAsync();

            CurrentToolTipVisibilityAffectors =
                new ToolTipVisibilityAffectors(IsInTrainingMode, Difficulty, ShowOrderVisibility);
            // Not awaited; the tooltips are created over the following frames.
            InitializeToolTipsAsync(nonAttachedList);
            Debug.Log($"Started Training <i>\"{TrainingFile.Name}\"</i>", _assemblyConfigInfo.RootObject);
            OnTrainingStarted(this, this);
            OnAttachableUpdated(this, this);
            IsStartingTraining = false;
        }

        private void OnTrainingStarted(object sender, AttachmentManager attachmentManager)
        {
            TrainingStarted?.Invoke(sender, attachmentManager);
        }

        private void OnAttachableUpdated(object sender, AttachmentManager attachmentManager)
        {
            AttachableUpdated?.Invoke(sender, attachmentManager);
        }

        /// <summary>
        /// Creates tooltips for non-virtual unattached parts, every screw counterpart, and each
        /// screw box that still has a next index. A box that already has a tooltip handler is reset
        /// and given one frame before its replacement is created.
        /// </summary>
        private async void InitializeToolTipsAsync(List<Attachable> nonAttached)
        {
            foreach (Attachable attachable in nonAttached)
            {
                if (attachable.AttachableType == AttachedPartType.Virtual) continue;

                _toolTipManager.CreateToolTip(attachable, false);
            }

            foreach (ScrewCounterPart screwCounterPart in _screwCounterParts)
            {
                screwCounterPart.ToolTipHandler = _toolTipManager.CreateToolTip(screwCounterPart.gameObject, screwCounterPart.Index, false, true, null);
            }
            
            foreach (ScrewBox screwBox in _screwBoxes)
            {
                int? nextIndex = screwBox.NextIndexFromBox;

                if (nextIndex == null) continue;

                if (screwBox.ToolTipHandler != null)
                {
                    screwBox.Reset();
                    await Task.Yield();
                }
                screwBox.ToolTipHandler = _toolTipManager.CreateToolTip(screwBox.gameObject, nextIndex.Value, false, false, null);

            }

            // Only on a restart, visibility is refreshed one frame later, defaulting to shown when
            // order visibility was never set.
            if (WasInTrainingMode)
            {
                await Task.Yield();
                _toolTipManager.RefreshToolTipVisibility(_showOrderVisibility ?? true);
            }

        }

        /// <summary>
        /// Recomputes NextCorrectAttachable by scanning the sorted _attachables, then waits for the
        /// current part's step container if it is still initializing. It then raises either
        /// AttachableUpdated or StepsUpdated, and starts the completion check once nothing is left
        /// to attach.
        /// </summary>
        private async Task HandleNextAttachmentOrStepAsync()
        {
            if (!IsInTrainingMode)
            {
                Debug.LogWarning($"Could not Update Next Attachment or Step since the Order is only available in Training Mode!");
                return;
            }

            // The flag is raised before the yield, so CheckIfTrainingDoneAsync also waits for an
            // update that has been requested but has not scanned yet.
            _isUpdatingNextAttachmentOrStep = true;
            await Task.Yield();

            var nonAttached = NonAttached;
            bool noAttachablesLeft = false;
            if (nonAttached.Count > 0)
            {
                // The scan starts at the number of correctly attached parts. Example: 5 attached
                // with 1 wrong starts at position 4, which holds correct index 5 when indices are
                // contiguous.
                _nextCandidateCounter = CurrentCorrectIndex;
                Attachable? nextAttachableCandidate = null;
                while (_nextCandidateCounter < _attachables.Count)
                {
                    nextAttachableCandidate = _attachables[_nextCandidateCounter];
                    Screw? nextScrewCandidate = null;
                    bool isScrew = false;
                    if (nextAttachableCandidate is Screw nextScrew)
                    {
                        isScrew = true;
                        nextScrewCandidate = nextScrew;
                    }

                    if ((!nextAttachableCandidate.IsAttached || isScrew) && 
                        (!isScrew || !nextScrewCandidate!.OriginalScrew.IsOccupied || nextScrewCandidate.OriginalScrew.CurrentCounterpart.IsAttachedCorrectly)
                       ) break; //either non-attached, or a screw that is still free-standing is supposed to be attached next

                    // A rejected candidate is cleared, so running past the end of the list leaves
                    // null, which is logged below.
                    _nextCandidateCounter++;
                    nextAttachableCandidate = null;
                }

                if (nextAttachableCandidate == null) Debug.LogError("Could not determine the correct Next Attachable..");

                // The event is raised only when the chosen part differs from the previous one,
                // including changes to or from null.
                if (nextAttachableCandidate != NextCorrectAttachable)
                {
                    OnNextAttachableDetermined(this, nextAttachableCandidate);
                }

                NextCorrectAttachable = nextAttachableCandidate;

            }
            else noAttachablesLeft = true;

            //Update Steps System
            if (!noAttachablesLeft)
            {
                //Ensure that the current attachable is actually initialized before starting to use it
                if (CurrentAttachable != null &&
                    CurrentAttachable.HasSteps &&
                    !CurrentAttachable.InternalStepContainer!.IsInitialized &&
                    CurrentAttachable.InternalStepContainer!.IsValidTarget)
                {
                    // Waits each Update until the step container is initialized, the part no
                    // longer has steps, or the container stops being a valid target.
                    await UniTask.WaitUntil(
                        () =>
                            !CurrentAttachable.HasSteps ||
                            CurrentAttachable.InternalStepContainer!.IsInitialized ||
                            !CurrentAttachable.InternalStepContainer.IsValidTarget,
                        PlayerLoopTiming.Update,
                        CancellationToken.None);
                }
                
                // The next part is marked next-in-order only once the current part has no
                // unconfirmed steps; while steps remain, StepsUpdated is raised instead of
                // AttachableUpdated.
                NextCorrectAttachable?.SetIsNextInOrder(!CurrentHasRemainingSteps || !CurrentAttachable!.HasSteps);
                if (!CurrentHasRemainingSteps)
                {
                    OnAttachableUpdated(this, this);
                }
                else OnStepsUpdated(this, this);
            }

            if (noAttachablesLeft)
            {
                CheckIfTrainingDoneAsync();
            }

            // In Easy mode, a non-screw next part with a tooltip handler shows its correct index,
            // provided order visibility has been turned on.
            if (IsInTrainingMode && NextCorrectAttachable != null &&
                Difficulty == TrainingDifficulty.Easy && !typeof(Screw).IsAssignableFrom(NextCorrectAttachable!.GetType())
                && NextCorrectAttachable!.ToolTipHandler != null)
            {
                NextCorrectAttachable!.ToolTipHandler!.SetToolTip(_showOrderVisibility ?? false, NextCorrectAttachable!.CorrectIndex);
            }

            OnCurrentOrderRefreshed(this, NextCorrectAttachable);
            _isUpdatingNextAttachmentOrStep = false;
        }

        private void OnStepsUpdated(object sender, AttachmentManager attachmentManager)
        {
            StepsUpdated?.Invoke(sender, attachmentManager);
        }

        private void OnCurrentOrderRefreshed(object sender, Attachable? nextCorrectAttachable)
        {
            CurrentOrderRefreshed?.Invoke(sender, nextCorrectAttachable);
        }

        private void OnNextAttachableDetermined(object sender, Attachable? nextCorrectAttachable)
        {
            NextAttachableDetermined?.Invoke(sender, nextCorrectAttachable);
        }

        /// <summary>
        /// Yields and then waits until no next-part update and no step generation is running. It
        /// starts the finishing sequence only when no steps are open, training is still active and
        /// no finishing sequence is already running.
        /// </summary>
        private async void CheckIfTrainingDoneAsync()
        {
            //wait until other updates are finished
            await Task.Yield();
            await UniTask.WaitUntil(() => !_isUpdatingNextAttachmentOrStep && !_modularSystemManager!.IsGeneratingSteps);
            
            if (!_modularSystemManager!.HasOpenSteps && IsInTrainingMode && !IsFinalizingTraining)
            {
                _trainingFinishedAfterAssemblingAllAttachablesTask = TrainingFinishedAfterAssemblingAllAttachablesAsync();
                await _trainingFinishedAfterAssemblingAllAttachablesTask;
            }
        }

        /// <summary>
        /// Every attachable loses its next-in-order mark before the next part is recomputed, so no
        /// stale mark survives a detach.
        /// </summary>
        private void OnDetachedInTraining(object sender, Attachable attachable)
        {
            Debug.Log($"Detached <b>'#{attachable.Index}'</b> <i>\"{attachable.name}\"</i>.", attachable.gameObject);
            foreach (Attachable attachableToResetIsNextInOrder in _attachables)
            {
                attachableToResetIsNextInOrder.SetIsNextInOrder(false);
            }

            HandleNextAttachmentOrStepAsync();
        }

        private void OnAttachedInTraining(object sender, Attachable attachable)
        {
            // A part counts as correct only if it is the expected part and was marked next in
            // order. When both it and the expected part are screws, its own IsAttachedCorrectly
            // flag replaces the identity check.
            bool isCorrect = attachable == NextCorrectAttachable && attachable.IsNextInOrder;
            if (attachable.AttachableType == AttachedPartType.Screw && NextCorrectAttachable!.AttachableType == AttachedPartType.Screw)
            {
                isCorrect = attachable.IsAttachedCorrectly &&
                            attachable.IsNextInOrder;
            }

            attachable.SetAttachedCorrectly(isCorrect);

            if (isCorrect)
            {
                Debug.Log($"Correctly assembled <b>'#{attachable.CorrectIndex}'</b> - <i>\"{attachable.name}\"</i>.", attachable.gameObject);
            }
            else
            {
                // The toast is shown for difficulties ordered at or below Hard; the warning log is
                // always written.
                if (Difficulty <= TrainingDifficulty.Hard)
                {
                    AppManager.Instance.ShowToastAsync("Incorrectly assembled!", ColorHelper.WrongColor, 2f);
                }

                Debug.LogWarning($"Incorrectly assembled '#{attachable.Index}' - \"{attachable.name}\"!", attachable.gameObject);
            }

            // The mark is cleared before the recompute so that the attached part is not offered
            // again.
            attachable.SetIsNextInOrder(false);
            HandleNextAttachmentOrStepAsync();
        }

        /// <summary>
        /// Publishes the final state, logs the wrong and misordered counts, and raises
        /// TrainingCompleted. It then finishes remaining alignment animations before the completion
        /// toast and leaves training mode.
        /// </summary>
        private async Task TrainingFinishedAfterAssemblingAllAttachablesAsync()
        {
            OnAttachableUpdated(this, this);

            var wrongAssembled = WrongAssembledAttachables;
            var wrongOrdered = WrongOrderedAttachables;

            Debug.Log($"Finished the {nameof(Training)} <i>(\"{Name}\")</i> with <b>'{(wrongAssembled is null || wrongAssembled.Any() ? wrongAssembled.Count : 0)}'</b> " +
                      $"Wrong Assembled Parts and <b>'{(wrongOrdered is null || wrongOrdered.Any() ? wrongOrdered.Count : 0)}'</b> Parts in the Wrong Order!", _assemblyConfigInfo.RootObject);
            OnTrainingCompleted(this, this);

            await WaitForRemainingAnimationsAsync();
            
            AppManager.Instance.ShowToastAsync(
                "Training Completed. Press Start to repeat the Steps.", Color.white, 3f);

            await EndTrainingModeAsync();
        }

        /// <summary>
        /// Each attachable whose alignment animation can be sped up by a factor of 5 is waited on
        /// until it reports alignment with its target; when none can, the method returns at once.
        /// </summary>
        private async Task WaitForRemainingAnimationsAsync()
        {
            List<UniTask> toBeAwaitedAnimationTasks = new List<UniTask>();
            
            foreach (var attachable in _attachables)
            {
                if (attachable.TrySpeedUpCurrentAlignmentAnimation(5f))
                {
                    var infinitySpeedTask = UniTask.WaitUntil(() => attachable.IsAlignedWithTargetPosition, PlayerLoopTiming.Update, CancellationToken.None);
                    toBeAwaitedAnimationTasks.Add(infinitySpeedTask);
                    Debug.Log($"<i>Accelerating alignment animation of \"{attachable.name}\" since the Training is already done..</i>", attachable.gameObject);
                }
            }

            if (toBeAwaitedAnimationTasks.Any())
            {
                await UniTask.WhenAll(toBeAwaitedAnimationTasks);
            }
        }

        private void OnTrainingCompleted(object sender, AttachmentManager attachmentManager)
        {
            TrainingCompleted?.Invoke(sender, attachmentManager);
        }

        #endregion

        /// <summary>
        /// Registered for every attachable in every mode, so all attachments are recorded. The
        /// first attachment in training with kinematic objects also snapshots their initial states.
        /// </summary>
        private async void Attachable_OnAttachedAsync(object sender, Attachable attachable)
        {
            if (AppManager.CurrentAppMode == AppMode.Training &&
                _attachedAttachments.Count == 0 &&
                AppManager.CurrentAssemblyData.HasKinematicObjects)
            {
                SaveInitialKinematicStates();
            }

            AttachmentData newAttachmentData = new AttachmentData()
            {
                Attachable = attachable,
                TimeStamp = DateTime.Now,
                Attached = true,
                Index = _attachedAttachments.Count + 1
            };
            // The one-based index is taken from the count before any await below. Example: with 3
            // records present, the new part gets 4.
            attachable.Index = _attachedAttachments.Count + 1;

            GameObject attachableGameObject = attachable.gameObject;
            UnityEngine.Debug.Log($"[{(IsInTrainingMode ? "Training Mode" : "Admin Mode")}] "+
                                  $"Attached <b>'#{attachable.Index}'</b>: <i>\"{attachableGameObject.name}\"</i>", attachableGameObject);

            //Create needed ToolTip outside of the TrainingMode (if null)
            if (attachable.ToolTipHandler == null && attachable.AttachableType != AttachedPartType.Virtual)
            {
                UnityEngine.Debug.Log($"Created ToolTip with Index <b>'{attachable.Index}'</b> for <i>\"{attachableGameObject.name}\"</i>", attachableGameObject);
                // Tooltip creation is awaited before the record is appended, so until it finishes
                // AttachedCount and CurrentAttachable do not yet include this part.
                newAttachmentData.ToolTipHandler = await _toolTipManager.CreateToolTipAsync(newAttachmentData, false);
            }
            else if (attachable.ToolTipHandler != null)
            {
                newAttachmentData.ToolTipHandler = attachable.ToolTipHandler;
                if (attachable.AttachableType != AttachedPartType.Virtual)
                {
                    newAttachmentData.ToolTipHandler.SetToolTip(newAttachmentData.Index);
                }
            }

            // The record goes to the history and the attached list, and only then are the Attached
            // and AnyPartAttached events raised.
            _attachmentHistory.Add(newAttachmentData);

            _attachedAttachments.Add(newAttachmentData);
            OnAttached(this, newAttachmentData.Attachable);
            OnAnyPartAttached(this, attachable);

            await Task.Yield();
            HasUnsavedProgress = true;
        }

        /// <summary>
        /// Works only for the assembly whose root is the current assembly root. Each active time
        /// marker is stored with its combined step index and screw group, and the active training
        /// is re-serialized with these markers when it validates.
        /// </summary>
        public void SaveTimeMarkerData()
        {
            if (RootObject != AppManager.CurrentAssemblyData.AssemblyRoot.transform)
            {
                Debug.LogError("Can not Save Time Marker Data on an inactive Assembly!", RootObject.gameObject);
                return;
            }
            
            var importData = AppManager.CurrentAssemblyData;
            
            var activeTimeMarkers = importData.WorkTimeSystem.TimeMarkerRegistry.GetActiveTimeMarkers();
            List<TimeMarkerData> newTimeMarkerData = new ();
            foreach (var activeTimeMarker in activeTimeMarkers)
            {
                var originalStep = activeTimeMarker.Key;
                var combinedStepIndex = activeTimeMarker.Value.CombinedIndex;
                var screwGroupId = activeTimeMarker.Value.ScrewGroupId;
                
                TimeMarkerData serializableData = new (originalStep, combinedStepIndex, true, screwGroupId);
                newTimeMarkerData.Add(serializableData);
            }
            _timeMarkerData = newTimeMarkerData;
            
            //Update Training File and save the time marker information
            if (importData.ActiveTraining is not null && ValidateTrainingFile(importData.ActiveTraining))
            {
                // The file is written under a new name built from the current time, and the
                // training object itself receives the new markers.
                bool saved = TryExportXmlFromTrainingFile(
                    true,
                    importData.ActiveTraining,
                    overwriteFileDateString: GetFileDateAsString(out _),
                    overwriteTimeMarkerData: _timeMarkerData);

                if (!saved)
                {
                    UnityEngine.Debug.LogError("Could not create a new Training with the given Time Markers..");
                }
            }
        }

        /// <summary>
        /// Records one KinematicStateData per kinematic object and updates each object's serialized
        /// pose index; TryExportXml later stores the list as the initial states.
        /// </summary>
        private void SaveInitialKinematicStates()
        {
            _initialKinematicObjectStates = new List<KinematicStateData>();
            foreach (var kinematicObject in AssemblyConfigInfo.KinematicObjects)
            {
                _initialKinematicObjectStates.Add(new KinematicStateData(kinematicObject));

                //also make sure to update the serialized data
                kinematicObject.UpdateSerializedPoseIndex();
            }
        }

        private void OnAnyPartAttached([UsedImplicitly] AttachmentManager attachmentManager, Attachable attachable)
        {
            AnyPartAttached?.Invoke(this, attachable);
        }

        private void OnAttached(object sender, Attachable attachable)
        {
            Attached?.Invoke(sender, attachable);
        }


        /// <summary>
        /// Logs a detach record and clears the part's tooltip. It then removes the part's entry
        /// from the attached list and, unless skipped, renumbers the later entries.
        /// </summary>
        private void Attachable_OnDetached(object sender, Attachable detachedItem)
        {
            AttachmentData detachedData = new AttachmentData()
            {
                Attachable = detachedItem,
                TimeStamp = DateTime.Now,
                Attached = false,
            };
            _attachmentHistory.Add(detachedData);
            
            // Read before anything else changes the part, because this value decides both the skip
            // below and which entries are renumbered.
            int indexBeforeValueReset = detachedItem.Index;

            GameObject detachedItemGameObject = detachedItem.gameObject;
            // Outside training, a negative index ends the handler after the removal, without
            // AnyPartDetached and without renumbering.
            bool isWrongOrder = !IsInTrainingMode && indexBeforeValueReset < 0;
            UnityEngine.Debug.Log($"[{(IsInTrainingMode ? "Training Mode" : "Admin Mode")}] Detached <b>'#{detachedItem.Index}'</b>: " +
                                  $"<i>\"{detachedItemGameObject.name}\"</i>", detachedItemGameObject);
            if (detachedItem.ToolTipHandler != null)
            {
                detachedItem.ToolTipHandler.SetToolTip(false, null);
            }

            AttachmentData? foundToolTip = _attachedAttachments.FirstOrDefault(attachmentData => attachmentData.Attachable == detachedItem);
            _attachedAttachments.Remove(foundToolTip);

            if (isWrongOrder) return;
            
            OnAnyPartDetached(this, detachedItem);
            UpdateToolTipIndexes(sender, indexBeforeValueReset);
        }

        private void OnAnyPartDetached(AttachmentManager attachmentManager, Attachable detachedItem)
        {
            AnyPartDetached?.Invoke(attachmentManager, detachedItem);

            // AllPartsDetached follows AnyPartDetached only when the detach emptied the attached
            // list.
            if (attachmentManager.HasAnyAttachedPart == false)
            {
                AllPartsDetached?.Invoke(attachmentManager);
            }
        }

        /// <summary>
        /// Awaits the tooltip reset, then notifies and unsubscribes every attachable. The flags
        /// flip only when training was active, while TrainingEnded is raised on every call.
        /// </summary>
        internal async Task EndTrainingModeAsync()
        {
            await _toolTipManager.ResetToolTipsAsync();

            foreach (Attachable attachable in _attachables)
            {
                attachable.OnTrainingModeEnded();
                attachable.Attached -= OnAttachedInTraining;
                attachable.Detached -= OnDetachedInTraining;
            }

            if (IsInTrainingMode)
            {
                IsInTrainingMode = false;
                WasInTrainingMode = true;
            }
            
            OnTrainingEnded(this, this);
        }

        private void OnTrainingEnded(object sender, AttachmentManager attachmentManager)
        {
            TrainingEnded?.Invoke(sender, attachmentManager);
        }

        /// <summary>
        /// The part most recently attached automatically; a later call speeds up its alignment
        /// animation if it is still running.
        /// </summary>
        [CanBeNull] private Attachable? _currentAutoAttachedAttachable;

        /// <summary>
        /// Either attaches the expected part automatically or confirms the current part's next
        /// step, then waits until the attached count or step index changes and recomputes the
        /// order. With autoAttachAll it repeats until a guard stops it.
        /// </summary>
        internal async Task DoNextAttachmentAutomaticAsync(bool autoAttachAll)
        {
            if (!IsInTrainingMode)
            {
                Debug.LogError($"This function is only available during a Training!");
                return;
            }

            if (NextCorrectAttachable == null && CurrentAttachable != null && !CurrentAttachable.HasUnconfirmedSteps)
            {
                Debug.LogError($"Could not determinate the Next automated Attachment!");
                return;
            }

            if (!HasRemainingStepsOrAttachables)
            {
                UnityEngine.Debug.Log($"The Training has already been finished. There are no more steps to do!");
                return;
            }

            //ATTACH
            if (_isAutoAttaching)
            {
                UnityEngine.Debug.LogWarning($"Still waiting for the last automated Attachment to finish!");
                return;
            }

            //check if the alignment animation is still going on -> then just accelerate to final position
            if (_currentAutoAttachedAttachable != null &&
                _currentAutoAttachedAttachable.IsAnimating &&
                _currentAutoAttachedAttachable.TrySpeedUpCurrentAlignmentAnimation(5f))
            {
                UnityEngine.Debug.Log(
                    $"<i>Accelerating previous unfinished alignment animation..</i>",
                    _currentAutoAttachedAttachable.gameObject);
            }

            _isAutoAttaching = true;
            
            // Snapshots taken before acting; the wait below compares against them to detect that
            // the attach or step confirmation has taken effect.
            int currentAttachableCount = AttachedCount;
            int currentStepIndex = 
                CurrentAttachable != null && CurrentAttachable.HasSteps ? 
                    CurrentAttachable.InternalStepContainer.CurrentStepIndex : 
                    0;

            var wrongAssembled = WrongAssembledAttachables;
            // Automatic attaching is refused while any part is assembled wrongly; the toast asks
            // the user to correct it first.
            if (wrongAssembled is null || wrongAssembled.Any())
            {
                UnityEngine.Debug.LogWarning(
                    $"Found an issue in the assembly Order while Trying to Auto-Attach the Next Part: " +
                    $"Attached Part with Index '#{wrongAssembled.First().Index}' should have an Index of " +
                    $"'#{wrongAssembled.First().Attachable.CorrectIndex}'!", wrongAssembled.First().Attachable.gameObject);
                AppManager.Instance.ShowToastAsync(
                    "There is at least one wrong assembled Part, you need to fix this before you can use this function!", Color.white, 3f);
                _isAutoAttaching = false;
                return;
            }

            // With no current part, or a current part with no unconfirmed steps, the expected part
            // is attached; otherwise the next step is confirmed instead.
            if (CurrentAttachable == null ||
                (CurrentAttachable != null &&
                 (!CurrentAttachable.HasSteps || (CurrentAttachable.HasSteps && 
                                                  !CurrentAttachable.InternalStepContainer.HasUnconfirmedSteps))))
            {
                _currentAutoAttachedAttachable = NextCorrectAttachable;
                NextCorrectAttachable.AttachAutomatically();
            }
            else
            {
                //Confirm next step, if there are remaining steps
                await CurrentAttachable!.InternalStepContainer.DoNextStepConfirmAutomaticAsync(false);
                // After a step confirmation, one frame passes before the auto-attach guard is
                // released.
                await UniTask.DelayFrame(1);
                _isAutoAttaching = false;
            }

            //Wait for Event to attach the new Part, or check if Step has changed
            await UniTask.WaitUntil(() =>
            {
                // The wait also ends when no current part or no step container exists, so it
                // cannot hang in those states.
                return AttachedCount != currentAttachableCount || CurrentAttachable == null ||
                       CurrentAttachable.InternalStepContainer is null ||
                       (CurrentAttachable.HasSteps &&
                        CurrentAttachable.InternalStepContainer.CurrentStepIndex != currentStepIndex);
            }, PlayerLoopTiming.Update, CancellationToken.None);

            if (HasRemainingStepsOrAttachables)
            {
                await HandleNextAttachmentOrStepAsync();
            }

            _isAutoAttaching = false;
            // The guard is released before the recursion; with autoAttachAll each round starts
            // only after the previous one has finished.
            if (autoAttachAll) await DoNextAttachmentAutomaticAsync(true);
        }

        /// <summary>
        /// Holds the running undo so IsUndoing can report it. A nested undo started from inside
        /// replaces it with the nested task.
        /// </summary>
        private Task<bool>? _undoingTask;
        internal bool IsUndoing => _undoingTask is {IsCompleted: false};

        internal async Task<bool> UndoLastAttachmentAsync()
        {
            _undoingTask = UndoLastAttachmentTaskAsync();
            return await _undoingTask;
        }

        /// <summary>
        /// If the current part has no confirmed steps, it is reset as a whole; otherwise only its
        /// last confirmed step is undone. Either way the next part is then recomputed.
        /// </summary>
        internal async Task<bool> UndoLastAttachmentTaskAsync()
        {
            
            if (!CanUndo)
            {
                Debug.LogWarning("No more assembled Attachables available!");
                return false;
            }

            //Just undo Attachment to remove steps!
            if (AttachedCount >= 1)
            {
                if (!CurrentAttachable!.HasConfirmedSteps)
                {
                    await CurrentAttachable.ResetAttachableAsync(false);
                    // CurrentAttachable is read again after the reset. When none remains the undo
                    // reports false; when it is virtual, the order is refreshed and the undo
                    // repeats.
                    if (CurrentAttachable == null) return false;
                    
                    if (CurrentAttachable.AttachableType == AttachedPartType.Virtual)
                    {
                        await HandleNextAttachmentOrStepAsync();
                        return await UndoLastAttachmentAsync();
                    }
                }
                else //undo last step, set all to not next in order
                {
                    // After undoing a step, every attachable loses its next-in-order mark so that
                    // the recomputation can set a fresh one.
                    CurrentAttachable.InternalStepContainer.UndoStep();
                    foreach (Attachable attachable in _attachables)
                    {
                        attachable.SetIsNextInOrder(false);
                    }
                }

                await Task.Yield();
                await HandleNextAttachmentOrStepAsync();
                return true;

            }

            Debug.LogError("There are no more Attachables even though there should be..");
            return false;
        }

        /// <summary>
        /// Clears the training file both here and in the current assembly data, then announces
        /// free-hand mode.
        /// </summary>
        internal void OnFreeHandModeDetected()
        {
            TrainingFile = null;
            AppManager.CurrentAssemblyData.SetActiveTraining(TrainingFile);
            FreeHandModeDetected?.Invoke(this, this);
            Debug.Log($"Detected 'FreeHand' Mode", RootObject);
        }

        /// <summary>
        /// Assigned before validation, and validation can clear it again through
        /// OnFreeHandModeDetected when the app is in Training mode.
        /// </summary>
        internal void SetTrainingFile(TrainingFile trainingFile)
        {
            TrainingFile = trainingFile;
            if (ValidateTrainingFile(trainingFile))
            {
                OnAttachableUpdated(this,this);
            }
        }

        /// <summary>
        /// Null is invalid. A deserialized file is valid only if it holds exactly one attachment
        /// entry per attachable; for example, 12 entries for 13 attachables is rejected. In
        /// Training app mode, an invalid file switches to free-hand mode.
        /// </summary>
        private bool ValidateTrainingFile(TrainingFile trainingFile)
        {
            bool isValid = true;
            
            if (trainingFile is not {})
            {
                Debug.LogWarning($"Can't validate Training, because there is no saved Training File!");
                isValid = false;
            }
            //Defensive Programming: Since version 2022.1.0.0 we missed additional checks and it is uncertain if it may lead to issues, so we add the check now..
            else if (trainingFile.IsDeserialized)
            {
                //Defensive Programming: Ensure that the Parts and Training Data fit together completely according to the amount of respective parts
                int expectedAmountOfParts = _attachables.Count;
                int expectedAmountOfAttachmentData = trainingFile.AttachmentData.Count;
                if (expectedAmountOfParts != expectedAmountOfAttachmentData)
                {
                    Debug.LogError($"Training Corrupted - Number of Attachables mismatch:\n" +
                                   $"Expected data for <b>'x{expectedAmountOfParts}'</b> Attachables but detected " +
                                   $"{(expectedAmountOfParts > expectedAmountOfAttachmentData ? "only" : "a total of")} " +
                                   $"<b>'x{expectedAmountOfAttachmentData}'</b> in the Training File <i>(\"{trainingFile.Name}\")</i>!");
                    AppManager.Instance.ShowToastAsync("Training is Corrupted - Number of Attachables mismatch!", Color.white, 3f);
                    isValid = false;
                }
            }

            if (!isValid && AppManager.CurrentAppMode == AppMode.Training)
            {
                OnFreeHandModeDetected();
                Debug.LogWarning($"Switching to <b>'FreeHand'</b> Mode as there is no valid Training..", RootObject);
            }
            
            return isValid;
        }

        /// <summary>
        /// Gives each attachable the index of the file entry with the same name, registers screws
        /// with their boxes and marks virtual attachables without step data as dummies. It then
        /// sorts _attachables by CorrectIndex and hands the step data to the modular system.
        /// </summary>
        public async Task<bool> DefineOrderAsync()
        {
            Debug.Log($"For AttachmentManager <i>'{Name}'</i> we are using this Training File:\n\"{TrainingFile!.FullPath}\"");

            foreach (AttachmentDataSerialized attachmentDataSerialized in TrainingFile.AttachmentData)
            {
                // Matching is by GameObject name only; attachables sharing a name receive the
                // index of every entry with that name, and the last entry applied remains.
                foreach (Attachable attachable in _attachables)
                {
                    if (attachable.name != attachmentDataSerialized.Name) continue;

                    int index = attachmentDataSerialized.Index;
                    attachable.SetCorrectIndex(index);

                    if (attachmentDataSerialized.PartType == AttachedPartType.Screw &&
                        attachable.AttachableType == AttachedPartType.Screw)
                    {
                        Screw? currentScrew = (Screw)attachable;
                        currentScrew.ScrewBox!.AddScrewToSequence(currentScrew);
                    }

                    // CorrectIndex was set just above, so HasStepDataForAttachable already
                    // compares with the index from this file.
                    if (attachmentDataSerialized.PartType == AttachedPartType.Virtual &&
                        attachable.AttachableType == AttachedPartType.Virtual && !HasStepDataForAttachable(attachable))
                    {
                        if (AppManager.Instance.DoHideVirtualDummyObjects)
                        {
                            attachable.gameObject.SetActive(false);
                        }

                        var virtualAttachable = attachable as VirtualAttachable;
                        if (virtualAttachable != null) virtualAttachable.IsDummyObject = true;
                    }
                }
            }

            // OrderBy keeps equal indices in their previous order; attachables that no file entry
            // matched keep the CorrectIndex they had before.
            _attachables = _attachables.OrderBy(x => x.CorrectIndex).ToList();
            await Task.Yield();

            foreach (ScrewBox screwBox in _screwBoxes)
            {
                screwBox.ResetAllScrewIdentifications();
            }
            
            //related to training Steps
            _modularSystemManager!.SetTrainingStepDataAsync(TrainingFile.StepData);

            return true;
        }

        /// <summary>
        /// True when any step in the current training file belongs to the same correct index; the
        /// training file must be loaded.
        /// </summary>
        internal bool HasStepDataForAttachable(Attachable attachable)
        {
            return TrainingFile!.StepData.Any(stepData => stepData.CorrectIndex == attachable.CorrectIndex);
        }


        /// <summary>
        /// Loads the file matching Name through a new TrainingLoader and validates it, which may
        /// switch to free-hand mode; it returns null when validation fails.
        /// </summary>
        private TrainingFile? GetTrainingFile(bool displayVisualFeedback = true)
        {
            TrainingLoader trainingLoader = new TrainingLoader();
            trainingLoader.Init();

            TrainingFile? trainingFile = trainingLoader.GetCorrectTrainingFile(Name);

            if (ValidateTrainingFile(trainingFile))
            {
                return trainingFile;
            }
            else
            {
                if (displayVisualFeedback)
                {
                    Debug.LogError($"Failed to serialize or load the Training File for <i>\"{Name}\"</i>!");
                    AppManager.Instance.ShowToastAsync(
                        $"Could not load Training File \"{Name}\"!", Color.red);
                }

                return null;
            }
        }

        public void RefreshTrainingFile()
        {
            // Overwrites the current file even with null when loading fails, unlike
            // TryGetTrainingFile, which keeps the old one.
            TrainingFile = GetTrainingFile(false);
            AppManager.CurrentAssemblyData.SetActiveTraining(TrainingFile);
        }

        public bool TryGetTrainingFile(out TrainingFile? trainingFile)
        {
            trainingFile = GetTrainingFile(false);

            if (trainingFile != null)
            {
                TrainingFile = trainingFile;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the internal list itself; in training it is the list sorted by correct index.
        /// </summary>
        public List<Attachable> GetAttachables()
        {
            return _attachables;
        }

        /// <summary>
        /// These two handlers are registered once per attachable during Initialize and are never
        /// removed in the code shown.
        /// </summary>
        private void RegisterToAttachableEvents(in Attachable attachable)
        {
            attachable.Attached += Attachable_OnAttachedAsync;
            attachable.Detached += Attachable_OnDetached;
        }

        /// <summary>
        /// Takes a one-based correct index and relies on _attachables being sorted with contiguous
        /// indices; 0 or a value above the count throws ArgumentOutOfRangeException.
        /// </summary>
        internal Attachable GetAttachableByCorrectIndex(int index)
        {
            return _attachables[index - 1];
        }

        internal List<Attachable> GetAttachablesByIdentifier(string id)
        {
            return _attachables.FindAll(attachable => attachable.GroupID == id);
        }

        /// <summary>
        /// Converts the attached list into file entries in attach order. A screw is stored under
        /// the name and group ID of the counterpart it sits in, while other parts use their own
        /// name.
        /// </summary>
        private List<AttachmentDataSerialized> GetSerializedAttachmentData()
        {
            var attachmentDataSerializedList = new List<AttachmentDataSerialized>();
            for (var i = 0; i < _attachedAttachments.Count; i++)
            {
                var data = _attachedAttachments[i];
                var attachmentDataSerialized = new AttachmentDataSerialized();

                string dataAttachableName = data.Attachable.name;
                
                attachmentDataSerialized.Index = data.Index;
                attachmentDataSerialized.PartType = data.Attachable.AttachableType;
                if (data.Attachable.AttachableType == AttachedPartType.Screw)
                {
                    var screw = (Screw)data.Attachable;
                    attachmentDataSerialized.Name = screw.CurrentCounterPart.OriginalClonedPart.name;
                    attachmentDataSerialized.Identifier = screw.CurrentCounterPart.GroupID;
                }
                else
                {
                    attachmentDataSerialized.Name = dataAttachableName;
                }


                attachmentDataSerializedList.Add(attachmentDataSerialized);
            }

            return attachmentDataSerializedList;
        }

        /// <summary>
        /// Fields are not zero-padded, so 9:05:03 becomes "9_5_3" in the time part, and the string
        /// is used as the file-name suffix.
        /// </summary>
        private string GetFileDateAsString(out DateTime dateTimeNow)
        {
            dateTimeNow = DateTime.Now;
            return $"{dateTimeNow.Year}_{dateTimeNow.Month}_{dateTimeNow.Day}-" +
                   $"{dateTimeNow.Hour}_{dateTimeNow.Minute}_{dateTimeNow.Second}";
        }

        /// <summary>
        /// Writes a semicolon-separated file: an export-time line, two blank lines, a column
        /// header, then one row per attached part with its timestamp, name and one-based list
        /// position.
        /// </summary>
        private bool TryExportCsv(string fileDateString, DateTime currentTimestamp, out string fileName)
        {
            string path = GetSequenceDirectoryPath(SequenceFileExtension.CSV).FullSystemPath;
            string sequenceFileExtension = GetSequenceFileExtension(SequenceFileExtension.CSV);
            fileName = $"{Name}_{fileDateString}{sequenceFileExtension}";
            string filePath = System.IO.Path.Combine(path, fileName);

            try
            {
                var stringBuilder = new System.Text.StringBuilder();
                var nowStringDay = $"{currentTimestamp.Year}.{currentTimestamp.Month}.{currentTimestamp.Day} ";
                var nowStringTime = $"{currentTimestamp.Hour}:{currentTimestamp.Minute}:{currentTimestamp.Second}.{currentTimestamp.Millisecond}";

                var nowString = nowStringDay + nowStringTime; 
                stringBuilder.AppendLine($"Assembly Sequence exported:;{nowString}");
                stringBuilder.AppendLine();
                stringBuilder.AppendLine();

                stringBuilder.AppendLine($"Timestamp;Part ID;Order Nr");
                UnityEngine.Debug.Log($"Saving <b>'{_attachedAttachments.Count}'</b> AttachmentData to the File <i>\"{fileName}\"</i>..");
                for (var i = 0; i < _attachedAttachments.Count; i++)
                {
                    var data = _attachedAttachments[i];
                    string dataAttachableName = data.Attachable.name;
                    // The order number is the row position i+1, not the record's stored Index; the
                    // timestamp uses the general "G" format of the current culture.
                    var line = $"{data.TimeStamp.ToString("G")};{dataAttachableName};{(i+1).ToString()};";
                    stringBuilder.AppendLine(line);
                }

                System.IO.File.WriteAllText(filePath, stringBuilder.ToString(), System.Text.Encoding.UTF8);
            }
            catch (Exception e)
            {
                Debug.LogError($"Could not save the Training information to a .CSV file for \"{Name}\"..:\n" +
                               e.AggregateMessages());
                return false;
            }

            // Success means only that the file exists after writing; any exception is logged and
            // yields false.
            return System.IO.File.Exists(filePath);
        }

        /// <summary>
        /// Any argument left null falls back to the value already in trainingFile. The chosen
        /// values are written back into trainingFile even when saveTrainingToSystem is false, so
        /// the caller's object changes in every case.
        /// </summary>
        private bool TryExportXmlFromTrainingFile(
            bool saveTrainingToSystem,
            TrainingFile trainingFile,
            [CanBeNull] string? overwriteFileDateString = null,
            [CanBeNull] List<AttachmentDataSerialized>? overwriteSerializedAttachmentData = null,
            [CanBeNull] List<StepData>? overwriteStepData = null,
            [CanBeNull] List<TimeMarkerData>? overwriteTimeMarkerData = null,
            [CanBeNull] List<KinematicStateData>? overwriteKinematicStateData = null)
        {
            // Without an override, the date part comes from the file name with "Name_" removed.
            // For example, Name "Pump" and file name "Pump_A" give "A".
            var fileDateString = overwriteFileDateString ?? trainingFile.Name.Replace(Name + "_", "");
            var attachmentDataSerialized = overwriteSerializedAttachmentData ?? trainingFile.AttachmentData;
            var stepData = overwriteStepData ?? trainingFile.StepData;
            var timeMarkerData = overwriteTimeMarkerData ?? trainingFile.TimeMarkerData;
            var kinematicStatesData = overwriteKinematicStateData ?? trainingFile.InitialKinematicStatesData;
            
            trainingFile.AttachmentData = attachmentDataSerialized;
            trainingFile.StepData = stepData;
            trainingFile.TimeMarkerData = timeMarkerData;
            trainingFile.InitialKinematicStatesData = kinematicStatesData;

            if (saveTrainingToSystem)
            {
                string path = GetSequenceDirectoryPath(SequenceFileExtension.XML).FullSystemPath;
                string fileName = $"{Name}_{fileDateString}";
                return trainingFile.Serialize(path, fileName);
            }

            return true;
        }

        /// <summary>
        /// Builds a new TrainingFile from the current attachments, step data, time markers and
        /// initial kinematic states. It adds the root pose and QR-alignment flag, and serializes
        /// the file only when saveTrainingToSystem is true.
        /// </summary>
        private bool TryExportXml(
            bool saveTrainingToSystem,
            string fileDateString,
            List<AttachmentDataSerialized> attachmentDataSerializedList,
            out TrainingFile? trainingFile)
        {
            trainingFile = null;
            try
            {
                trainingFile = new TrainingFile()
                {
                    AttachmentData = attachmentDataSerializedList,
                    StepData = _modularSystemManager!.GetStepDataFromSteps(),
                    TimeMarkerData = _timeMarkerData,
                    InitialKinematicStatesData = _initialKinematicObjectStates
                };
                    
                //Convert to local positions as we may have a different assembly obj on root or a different assembly placement for this room..
                foreach (var stepData in trainingFile.StepData)
                {
                    // Global step positions are stored relative to RootObject so that they fit a
                    // differently placed assembly. The rotation is copied unchanged and the pose
                    // stays tagged Global.
                    if (stepData.PoseData.WorldOrientation == WorldOrientation.Global)
                    {
                        MixedRealityPose originalPose = stepData.PoseData.Pose;
                        stepData.PoseData = new PoseData(new MixedRealityPose(RootObject.InverseTransformPoint(originalPose.Position), originalPose.Rotation), WorldOrientation.Global);
                    }
                }
                    
                trainingFile.RootObjectPosition = RootObject.position;
                trainingFile.RootObjectRotation = RootObject.rotation;
                trainingFile.RootPose = RootObject.GetPoseFromTransform(false);
                if (RootObject.TryGetComponent(out AssemblyRoot assemblyRoot))
                {
                    // Copied only when the root carries an AssemblyRoot; otherwise IsAlignedWithQr
                    // keeps its default.
                    trainingFile.IsAlignedWithQr = assemblyRoot.TransformationPoseHandler.IsTransformationApplied;
                }
                else UnityEngine.Debug.LogWarning("Could not find the expected AssemblyRoot class on the Root Object of the current Assembly!");
            }
            catch (Exception e)
            {
                Debug.LogError($"Could not save a Training as .XML file for \"{Name}\"..:\n" +
                               e.AggregateMessages());
                return false;
            }

            if (saveTrainingToSystem)
            {
                string path = GetSequenceDirectoryPath(SequenceFileExtension.XML).FullSystemPath;
                string fileName = $"{Name}_{fileDateString}";
                return trainingFile.Serialize(path, fileName);
            }

            return true;
        }

        /// <summary>
        /// Only outside training: the current attachments are packed into an XML TrainingFile in
        /// memory without writing it to disk.
        /// </summary>
        public bool TryGetTemporaryTrainingFileFromCurrentAdminProgress(
            out TrainingFile? xmlTrainingFile)
        {
            xmlTrainingFile = null;

            if (IsInTrainingMode)
            {
                Debug.LogError($"The method \"{nameof(TryGetTemporaryTrainingFileFromCurrentAdminProgress)}\" should only be used in Admin Mode..");
                return false;
            }

            string fileDateString = GetFileDateAsString(out _);
            var attachmentDataSerializedList = GetSerializedAttachmentData();
            return TryExportXml(false, fileDateString, attachmentDataSerializedList, out xmlTrainingFile);
        }

        public bool ExportList(out string? fileName)
        {
            // An empty attached list exports nothing and returns an empty file name.
            if (_attachedAttachments.Count == 0)
            {
                fileName = "";
                UnityEngine.Debug.LogWarning("No Attachments found! Exporting canceled since the File would be empty!");
                return false;
            }
            string fileDateString = GetFileDateAsString(out var timeStamp);
            var attachmentDataSerializedList = GetSerializedAttachmentData();

            // The CSV and XML files share one time suffix; the CSV result is not used for the
            // return value.
            TryExportCsv(fileDateString, timeStamp, out fileName);
            bool xmlSaved = TryExportXml(true, fileDateString, attachmentDataSerializedList, out TrainingFile? trainingFile);

            // Unsaved progress is cleared after both attempts whatever their outcome, and only the
            // XML result is returned.
            HasUnsavedProgress = false;
            return xmlSaved;
        }
    }
}
