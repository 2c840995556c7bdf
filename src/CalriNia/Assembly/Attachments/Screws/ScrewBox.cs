/*
 * Groups the Screws that share one GroupID and hands them out in a training order. Initialize sets
 * the import ID and GroupID and registers the box in the static ScrewBoxData registry. Init links
 * the box to an AttachmentManager and subscribes to its events. AddScrewToSequence fills
 * _originalScrewOrder, which maps each correct index to its ScrewCounterPart. In Easy training
 * difficulty, the event handlers use that map to show the next index on the box's and the target
 * counterpart's tooltips. GetNextScrewFromBox picks a screw for the manager's next step and tags
 * it with its correct target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.ToolTips;
using CalriNia.VeldeLin.Utilities.LogUtils;
using UnityEngine;

namespace CalriNia.Assembly.Attachments.Screws
{
    /// <summary>
    /// GroupID comes from IdentifiableBehaviour and is the key that ties this box to its screws and
    /// to the manager's next correct attachable.
    /// </summary>
    public class ScrewBox : IdentifiableBehaviour
    {
       
        /// <summary>
        /// Stays null until Initialize runs; Initialize reads .Value on it, so it must be set
        /// first.
        /// </summary>
        public int? ImportID { get; private set; }
        /// <summary>
        /// Shared by every ScrewBox. The key is an import ID, and each value holds the boxes
        /// registered under that ID.
        /// </summary>
        public static Dictionary<int, HashSet<ScrewBox>> ScrewBoxData { get; private set; } = new ();
        /// <summary>
        /// Serialized list that BoxedScrewsCount, GetNextScrewFromBox and
        /// ResetAllScrewIdentifications read. OnEnable only sets each child screw's back-reference
        /// and does not fill this list.
        /// </summary>
        [SerializeField] private List<Screw> _screws = new();
        /// <summary>
        /// Maps a correct index (1 or greater) to the counterpart that index belongs to. Only
        /// AddScrewToSequence adds entries, and for a duplicate index the first entry is kept.
        /// </summary>
        [Space] private Dictionary<int, ScrewCounterPart> _originalScrewOrder = new();
        private AttachmentManager _attachmentManager;
        /// <summary>
        /// Last order-visibility state received from the manager; starts as true.
        /// </summary>
        private bool _showOrder = true;
        private bool _isNextInOrder;
        /// <summary>
        /// Assigned from outside this class and may be null. UpdateNextIndexAsync waits for it
        /// before showing a tooltip.
        /// </summary>
        internal ToolTipHandler ToolTipHandler;

        /// <summary>
        /// Determines if this ScrewBox has a valid Identifier set (not null or empty) and is <b>NOT</b> <see cref="IsEmpty"/>.
        /// </summary>
        public override bool HasGroupIdentifier => !string.IsNullOrEmpty(GroupID) && !IsEmpty;
        
        /// <summary>
        /// Determines if this ScrewBox is empty, which means no Children <see cref="Screw"/> are existing at this moment.
        /// If every <see cref="Screw"/> was <b>Removed</b> (while being Attached to <see cref="Attachable"/> of ScrewCounters)
        /// </summary>
        public bool IsEmpty => transform.childCount == 0 || (!_screws?.Any() ?? true);

        /// <summary>
        /// Returns 0 when the list is null or empty; otherwise counts the screws whose IsBoxed is
        /// set.
        /// </summary>
        public int BoxedScrewsCount => !_screws?.Any() ?? true ? 0 : _screws.FindAll(screw => screw.IsBoxed).Count;
        /// <summary>
        /// Counts import IDs, not boxes. Two boxes registered under one import ID give 1.
        /// </summary>
        public int ActiveBoxes => !ScrewBoxData?.Any() ?? true ? 0 : ScrewBoxData.Count(); 
        
        public int? NextIndexFromBox
        {        
            get
            {
                // All on an empty map is true, so a box with no sequence also returns null here.
                if (_originalScrewOrder.Values.All(v => v.IsOccupied)) return null;
                
                // Takes the first unoccupied entry in the dictionary's enumeration order, which is
                // not necessarily the lowest key.
                return _originalScrewOrder.First(v => !v.Value.IsOccupied).Key;
            }
        }

        public bool HasNextCorrectIdentifierInOrder
        {
            get
            {
                // True only in training mode, and only when the manager's next correct attachable
                // is a Screw with this box's GroupID.
                return _attachmentManager is { IsInTrainingMode: true } && _attachmentManager.NextCorrectAttachable != null && _attachmentManager.NextCorrectAttachable is Screw && _attachmentManager.NextCorrectAttachable.GroupID == this.GroupID;
            }
        }
        
        public bool IsNextInOrder => HasNextCorrectIdentifierInOrder && _isNextInOrder;

        public bool IsInitialized { get; private set; } = false;
        
        #region Initialization & Destruction
        /// <summary>
        /// Subscribes three handlers to static AttachmentManager events and DifficultyChanged to
        /// this manager instance. Setting IsInitialized lets OnDestroy unsubscribe symmetrically.
        /// </summary>
        internal void Init(AttachmentManager attachmentManager)
        {
            _attachmentManager = attachmentManager;
            AttachmentManager.CurrentOrderRefreshed += AttachmentManager_CurrentOrderRefreshed;
            AttachmentManager.TrainingEnded += AttachmentManager_TrainingEnded;
  
            AttachmentManager.OrderVisibilityChanged += AttachmentManager_OrderVisibilityChanged;
            _attachmentManager.DifficultyChanged += AttachmentManager_DifficultyChanged;
            IsInitialized = true;
        }

        private void AttachmentManager_TrainingEnded(object sender, AttachmentManager e)
        {
            if (ToolTipHandler != null)
            {
                ToolTipHandler.SetToolTip(false, null);
            }
        }

        /// <summary>
        /// Task.Yield lets the raising code finish before this handler reads
        /// CurrentHasRemainingSteps. The next-index tooltip is refreshed only when the current step
        /// has no remaining steps; otherwise it is hidden.
        /// </summary>
        private async void AttachmentManager_CurrentOrderRefreshed(object sender, Attachable attachable)
        {
            await Task.Yield();
            if (!_attachmentManager.CurrentHasRemainingSteps)
            {
                UpdateNextIndexAsync();
            }
            else 
            {
                ToolTipHandler.SetToolTip(false, null);
            }
        }

        internal void SetIsNextInOrder(bool isCorrect) => _isNextInOrder = isCorrect;

        /// <summary>
        /// Shows the box tooltip only if all of these hold: Easy difficulty, an unoccupied index
        /// exists, that index equals the manager's CorrectNextIndex, and order visibility is on.
        /// For example, NextIndexFromBox 3 with CorrectNextIndex 3 shows 3, while CorrectNextIndex
        /// 4 hides it.
        /// </summary>
        private void AttachmentManager_DifficultyChanged(object sender, Core.Definitions.TrainingDifficulty difficulty)
        {
            if (!_attachmentManager.IsInTrainingMode || ToolTipHandler == null)
            {
                return;
            }
            
            var nextIndex = NextIndexFromBox;
            ToolTipHandler.SetToolTip(_attachmentManager.Difficulty is Core.Definitions.TrainingDifficulty.Easy && nextIndex != null &&
                                      nextIndex == _attachmentManager.CorrectNextIndex &&
                                      _attachmentManager.ShowOrderVisibility, nextIndex);
        }

        private void AttachmentManager_OrderVisibilityChanged(object sender, bool newState)
        {
            if (!_attachmentManager.IsInTrainingMode || ToolTipHandler == null)
            {
                return;
            }
            
            // Stored before refreshing, because UpdateNextIndexAsync reads _showOrder after its
            // yield.
            _showOrder = newState;
            UpdateNextIndexAsync();
        }

        /// <summary>
        /// Checks training mode both before and after the yield, because the mode can change while
        /// the method is suspended. Only Easy difficulty shows hints.
        /// </summary>
        private async void UpdateNextIndexAsync()
        {
            if (!_attachmentManager.IsInTrainingMode)
            {
                return;
            }

            await Task.Yield();
            if (!_attachmentManager.IsInTrainingMode)
            {
                return;
            }

            if (_attachmentManager.Difficulty != Core.Definitions.TrainingDifficulty.Easy)
            {
                return;
            }

            var nextIndex = NextIndexFromBox;

            ScrewCounterPart originalScrew = null;
            if (nextIndex != null && HasNextCorrectIdentifierInOrder && _showOrder)
            {
                _originalScrewOrder.TryGetValue(nextIndex.Value, out originalScrew);
                // Polls once per frame until a handler is assigned, so the tooltip is not lost if
                // the handler arrives late.
                await UniTask.WaitUntil(() => ToolTipHandler != null);
                ToolTipHandler.SetToolTip(true, nextIndex);
                if (originalScrew != null)
                {
                    originalScrew.ToolTipHandler.SetToolTip(true, nextIndex);
                }
            }
            else
            {
                ToolTipHandler.SetToolTip(false, null);
            }
        }

        #endregion

        /// <summary>
        /// Screws whose GroupID differs from the box's are rejected. An index of 0 or less is
        /// logged and never added. A repeated index is logged, and the earlier counterpart stays.
        /// For example, CorrectIndex values 1, 2, 2 produce keys 1 and 2 plus one log entry.
        /// </summary>
        internal void AddScrewToSequence(Screw screw)
        {
            if (screw.GroupID != this.GroupID)
            {
                Debug.LogError($"Trying to add a Screw with another Identifier <b>(\"{screw.GroupID}\")</b> to this Boxes Screw Sequence!", gameObject);
                return;
            }
            
            var index = screw.CorrectIndex;
            
            // Runs before the index is validated, so even an invalid index is copied onto the
            // counterpart.
            screw.OriginalScrew.Index = index;
            ScrewCounterPart originalScrewPart = screw.OriginalScrew;
            if (index <= 0)
            {
                Debug.LogError($"Could not add the Original Screw, because the given Index <b>('{index}')</b> is not set properly <i>(should be 1 or greater)</i>!", gameObject);
            }
            
            if (!_originalScrewOrder.TryGetValue(index, out _) && index > 0)
            {
                _originalScrewOrder.Add(index, originalScrewPart);
                return;
            }
            
            Debug.Log("The Screw was already added to the Original Screw Order list..", gameObject);
        }

        internal void ResetAllScrewIdentifications()
        {
            foreach (var screw in _screws)
            {
                ResetScrewIdentification(screw);
            }
        }
        
        /// <summary>
        /// -1 marks a screw as having no assigned or correct index.
        /// </summary>
        internal static void ResetScrewIdentification(Screw screw)
        {
            screw.Index = -1;
            screw.CorrectIndex = -1;
            
            screw.SetCorrectCounterPart(null);
        }
        
        /// <summary>
        /// The wanted key is AttachedCount + 1; for example, 2 attached parts look up key 3. If no
        /// counterpart is stored for that key, both the result and the out value are null.
        /// </summary>
        internal Screw GetNextScrewFromBox(out ScrewCounterPart correctCounterpart)
        {
            ScrewCounterPart originalScrew;
            var nextIndex = _attachmentManager.AttachedCount + 1;
            _originalScrewOrder.TryGetValue(nextIndex, out originalScrew);
            correctCounterpart = null;
            if (originalScrew != null)
            {
                correctCounterpart = originalScrew;
                Screw resultantScrew;
                if (BoxedScrewsCount != 0)
                {
                    var availableBoxedScrews = _screws.FindAll(screw => screw.IsBoxed);
                    // The integer overload of Random.Range excludes its maximum, so this picks
                    // from 0 to Count - 1.
                    var randomIndex = UnityEngine.Random.Range(0, availableBoxedScrews.Count);
                    resultantScrew = availableBoxedScrews[randomIndex];
                }
                else
                {
                    var unusedUnboxedScrews = GetUnusedUnboxedScrews().ToList();
                    // When no screw is boxed, this prefers the counterpart's own cloned part if
                    // some unused screw points back to that counterpart; otherwise it takes the
                    // first unused screw, or null. The as cast gives null if the cloned part is
                    // not a Screw.
                    resultantScrew = unusedUnboxedScrews.Any(x => x.OriginalScrew == originalScrew) ? originalScrew.OriginalClonedPart as Screw : unusedUnboxedScrews.FirstOrDefault();
                }
                
                // An async void call that runs without being awaited, so the tagging can finish
                // after this method returns.
                DefineCorrectIdentificationForScrewAsync(resultantScrew);
                return resultantScrew;
            }
            
            Debug.LogError($"This {nameof(ScrewBox)} has no boxed & unattached Screw with the next demanded Index ('{nextIndex}')!", gameObject);
            return null;
        }

        /// <summary>
        /// Looks up the manager's CorrectNextIndex, which can differ from the AttachedCount + 1 key
        /// used in GetNextScrewFromBox. Outside training mode, or when this box is not next in
        /// order, the screw is left untouched.
        /// </summary>
        internal async void DefineCorrectIdentificationForScrewAsync(Screw screw)
        {
            if (!_attachmentManager.IsInTrainingMode)
            {
                return;
            }
            
            if (!HasNextCorrectIdentifierInOrder && _attachmentManager.IsInTrainingMode)
            {
                Debug.LogWarning("Screw is not the Correct Next Attachable!", screw.gameObject);
                return;
            }
            
            var correctIndex = _attachmentManager.CorrectNextIndex;
            
            _originalScrewOrder.TryGetValue(correctIndex, out ScrewCounterPart originalScrew);
            if (originalScrew != null)
            {
                if (HasNextCorrectIdentifierInOrder)
                {
                    screw.SetCorrectCounterPart(originalScrew);
                    screw.SetCorrectIndex(correctIndex);
                }
                
                screw.Index = correctIndex;
                await Task.Yield();
            }
            else
            {
                Debug.LogWarning($"Could not determinate the Correct Target for this Screw with a Correct Index of '{correctIndex}', probably it is not the next Screw in the defined Order!", screw.gameObject);
            }
        }

        private IEnumerable<Screw> GetUnusedUnboxedScrews()
        {
            // Screws that are neither boxed nor attached.
            return _screws.FindAll(x => !x.IsBoxed && !x.IsAttached);
        }
        
        private void OnEnable()
        {
            // The parameterless GetComponentsInChildren returns only active components, so
            // inactive screws keep their previous ScrewBox reference.
            var screws = GetComponentsInChildren<Screw>();
            for (var i = 0; i < screws.Length; i++)
            {
                screws[i].ScrewBox = this;
            }
        }

        internal void Reset()
        {
            if (ToolTipHandler != null)
            {
                Destroy(ToolTipHandler.gameObject);
            }
        }

        /// <summary>
        /// Unsubscribes only after Init has run; without Init, _attachmentManager is null and the
        /// instance event could not be reached.
        /// </summary>
        private void OnDestroy()
        {
            if (IsInitialized)
            {
                AttachmentManager.CurrentOrderRefreshed -= AttachmentManager_CurrentOrderRefreshed;
                AttachmentManager.TrainingEnded -= AttachmentManager_TrainingEnded;
 
                AttachmentManager.OrderVisibilityChanged -= AttachmentManager_OrderVisibilityChanged;
                _attachmentManager.DifficultyChanged -= AttachmentManager_DifficultyChanged;
            }            
        }
        #region Identification & Initialization

        /// <summary>
        /// Reads GroupID from the first active Screw in this hierarchy. The box is refused if the
        /// registry already holds a box with this GroupID under the same import ID, or if IsUnique
        /// finds no box with it under the AssemblyRoot. When it is refused, the component is
        /// destroyed and the registered box is returned; that box may be null. With no
        /// AssemblyRoot, the method returns null.
        /// </summary>
        public ScrewBox Initialize(int importId)
        {
            ImportID = importId;
            var screw = GetComponentsInChildren<Screw>().FirstOrDefault();
            if (screw != null && !string.IsNullOrEmpty(screw.GroupID))
            {
                GroupID = screw.GroupID;
                GroupIDWasGenerated = screw.GroupIDWasGenerated;
            }
            else
            {
                Debug.LogError("No valid Group ID detected, please check your VIPRA Setup to ensure all Screws have a valid Group ID..", this.gameObject);
            }

            // Replaces the registry only when it is null or empty, so existing entries are never
            // discarded here.
            if (!ScrewBoxData?.Any() ?? true)
            {
                ScrewBoxData = new();
            }

            var dataPerImportIndex = ScrewBoxData;
            
            if (!dataPerImportIndex.TryGetValue(ImportID.Value, out var correspondingIdentifiers))
            {
                correspondingIdentifiers = new();
                // The per-import set is created before the duplicate checks, so an empty set can
                // remain even when this box is refused.
                dataPerImportIndex.Add(ImportID.Value, correspondingIdentifiers);
            }

            var alreadyExistingBox = GetBoxWithID(ImportID.Value, GroupID);

            var isUniqueResult = IsUnique(GroupID);
            if (isUniqueResult == null)
            {
                return null;
            }
            
            if (alreadyExistingBox != null || !isUniqueResult.Value)
            {
                Debug.LogError($"Aborting the Box Initialization and Deleting the Box since there is already a ScrewBox with the given Identifier (\"{GroupID}\")!", alreadyExistingBox);
                // DestroyImmediate(this) removes only this component, not its GameObject.
                DestroyImmediate(this);
                return alreadyExistingBox;
            }
            
            correspondingIdentifiers.Add(this);
            HasGroupIdentifier = true;
            return this;
        }

        /// <summary>
        /// Returns null when the import ID has no entry; otherwise returns the first matching box.
        /// </summary>
        public static ScrewBox GetBoxWithID(int importID, string identifier)
        {
            if (!ScrewBoxData.TryGetValue(importID, out var boxes)) return null;
            
            return GetBoxFromList(boxes.ToList(), identifier);
        }

        private static ScrewBox GetBoxFromList(List<ScrewBox> screwBoxes, string identifier)
        {
            var boxesWithGivenId = screwBoxes.FindAll(box => box.GroupID == identifier);
            // Unity's overloaded null check also removes boxes that have already been destroyed.
            boxesWithGivenId.RemoveAll(x => x == null);
            
            if (boxesWithGivenId.Any() && boxesWithGivenId.Count > 1)
            {
                Debug.LogError($"Found multiple Instances of a ScrewBox with an ID of {identifier}!:\n{boxesWithGivenId.ConvertNamesToReadableString(";\n")}");
            }
            
            if (boxesWithGivenId.Any()) return boxesWithGivenId.First();
            
            return null;
        }

        /// <summary>
        /// Determines if a ScrewBox with the given Identifier exists below the Root of this Assembly.
        /// </summary>
        /// <param name="identifier">Identifier<see cref="GroupID"/> to search for.</param>
        /// <returns>True if a ScrewBox with this Identifier was found, False if not, null if the Root of this Assembly could not be determined.</returns>
        private bool? IsUnique(string identifier)
        {
            var rootAssembly = gameObject.GetComponentInParent<AssemblyRoot>();
            if (rootAssembly == null)
            {
                Debug.LogWarning("Could not determinate Uniqueness since the Root of this Assembly could not be determined!", gameObject);
                return null;
            }
            
            // The search covers only active boxes and includes this box, so a box whose own
            // GroupID matches makes the result true.
            var foundBoxes = rootAssembly.GetComponentsInChildren<ScrewBox>();

            return GetBoxFromList(foundBoxes.ToList(), identifier) != null;
        }
        #endregion

    }
}
