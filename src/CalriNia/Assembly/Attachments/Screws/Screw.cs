/*
 * Models a screw whose lifecycle status (idle, held by hand, on a screwdriver, idle on a
 * screwdriver, screwed) drives everything it does. Grab, screwdriver and screwing callbacks all go
 * through SetStatusAsync, which applies changes one at a time behind a stored task and then runs
 * StatusUpdaterAsync. Leaving Screwed detaches the screw from its hole and raises OnUnScrewed.
 * Entering Screwed raises OnScrewed and snaps the screw onto the hole, except outside training
 * mode when the screw is not the hole's original, where the two screws swap instead. The owning
 * ScrewBox supplies the next-in-order flag, the correct hole in training mode and the next screw
 * for automatic attachment, while colors and hole highlighting follow status and training
 * difficulty.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Attachments.Screws.Definitions;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Tools.ScrewDriver;
using CalriNia.Assembly.ToolTips;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Assembly.Attachments.Screws
{
public  class Screw : Attachable
{
   [SerializeField]
   internal ScrewBox ScrewBox;
   public event Action<Screw> OnScrewed;
   public event Action<Screw> OnUnScrewed;
   /// <summary>
   /// Last ScrewBox.IsNextInOrder value seen by the IsNextInOrder getter; it starts null, so the
   /// first read always counts as a change.
   /// </summary>
   private bool? _isNextBackupValue;
   /// <summary>
   /// Task of the most recent StatusUpdaterAsync run; SetStatusAsync waits on it so that status
   /// changes never overlap.
   /// </summary>
   private Task _statusUpdateTask;
   [field: SerializeField]
   public ScrewCounterPart CurrentCounterPart
   {
      get ;
      private set ;
   }
   public override AttachableCounterPartBase TargetCounterPart => CurrentCounterPart;
   /// <summary>
   /// True only while the screw sits under a ScrewBox in the hierarchy, holds a ScrewBox reference
   /// and is not attached.
   /// </summary>
   public bool IsBoxed => GetComponentInParent<ScrewBox>() && ScrewBox != null && !_isAttached ;
   public override AttachedPartType AttachableType => AttachedPartType.Screw;
   [field: SerializeField]
   internal ScrewStatus ScrewStatus { get; private set; }
   internal ScrewStatus PreviousScrewStatus { get; private set; }
   /// <summary>
   /// Every status except the three resting ones (Idle, IdleOnDrill, Screwed) counts as active
   /// handling.
   /// </summary>
   private bool IsBeingInteractedWith => ScrewStatus is not (ScrewStatus.Idle or ScrewStatus.IdleOnDrill or ScrewStatus.Screwed);
   public ScrewCounterPart OriginalScrew => OriginalInstance ? OriginalInstance.GetComponent<ScrewCounterPart>() : null;

   [field: Header("Training Mode Properties")]
   [field: SerializeField]
   internal ScrewCounterPart CorrectCounterpart { get; private set; }
   /// <summary>
   /// An Index of -1 counts as not initialized, even when a group identifier and a correct hole are
   /// set.
   /// </summary>
   public bool IsInitialized => HasGroupIdentifier  && CorrectCounterpart != null && Index != -1 ;
   public override bool IsNextInOrder
   {
      // This getter has a side effect: when the box's flag differs from the last value read, it
      // calls OnSelectedAsNextInOrder before returning.
      get
      {
         var isNextInOrder = ScrewBox.IsNextInOrder;
         if (_isNextBackupValue != isNextInOrder)
         {
            _isNextBackupValue = isNextInOrder;
            OnSelectedAsNextInOrder(this, isNextInOrder);
         }

         return isNextInOrder;
      }
   }
   public override ToolTipHandler ToolTipHandler => CurrentCounterPart != null ? CurrentCounterPart.ToolTipHandler : null;
   public override bool IsAttachedCorrectly => _isAttached && CorrectCounterpart == CurrentCounterPart  ;
   public bool IsUpdatingStatus
   {
      get
      {
         var statusUpdateTask = _statusUpdateTask;
         // Copied to a local so that the null check and the completion check see the same task.
         return statusUpdateTask != null && !statusUpdateTask.IsCompleted;
      }
   }
   public bool IsAlignedWithCurrentTargetPosition => CurrentCounterPart != null && transform.position == CurrentCounterPart.transform.position;

   protected override void Awake()
   {
      base.Awake();

      // Order changes only matter while the screw is being handled; resting statuses recolor
      // through the status update path instead.
      SelectedAsNextInOrder += (_, _) =>
      {
         switch (ScrewStatus)
         {
            case ScrewStatus.GrabbedWithHand:
            case ScrewStatus.AttachedToDrill:
               HandleOrderChange();
               break;
         }
      };
   }

   /// <summary>
   /// CurrentCounterPart must be set before the status change, because the Screwed handling reads
   /// it to report, swap and align.
   /// </summary>
   internal void Screwed(ScrewCounterPart counterPart)
   {
      CurrentCounterPart = counterPart;
      CurrentCounterPart.ScrewedAsync(this);
      SetStatusAsync(ScrewStatus.Screwed);
   }
   /// <summary>
   /// An attached screw is first set to Idle, which unscrews it from its hole, and gets half a
   /// second before the base grab logic runs; async void, so callers do not wait for any of this.
   /// </summary>
   protected override async void CustomGrabber_OnGrabbingStart(CustomHand customHand)
   {
      if (_isAttached)
      {
         SetStatusAsync(ScrewStatus.Idle);

         Debug.Log("<i>Screw was attached and is now being detached by grabbing..</i>", this.gameObject);
         await Task.Delay(TimeSpan.FromSeconds(0.5));
      }

      base.CustomGrabber_OnGrabbingStart(customHand);
      
      if( IsTrainingMode )
         ScrewBox.DefineCorrectIdentificationForScrewAsync(this);
      
      await SetStatusAsync(ScrewStatus.GrabbedWithHand);
   }
   protected override void CustomGrabber_OnGrabbingEnd(CustomHand customHand)
   {
      base.CustomGrabber_OnGrabbingEnd(customHand);
      SetStatusAsync(ScrewStatus.Idle);
   }
   internal void OnScrewDriverBeingGrabbedStart()
   {
      if (IsTrainingMode)
         ScrewBox.DefineCorrectIdentificationForScrewAsync(this);
      
      SetStatusAsync(ScrewStatus.AttachedToDrill);
   }
   internal void OnScrewDriverBeingGrabbedEnd(CustomHand hand)
   {
      SetStatusAsync(ScrewStatus.IdleOnDrill);
   }

   /// <summary>
   /// Yielding once defers the highlight until after the current synchronous work.
   /// </summary>
   protected override async void HighlightCounterPart()
   {
      await Task.Yield();
      if( CorrectCounterpart != null )
         CorrectCounterpart.Highlight();
   }
   protected override void UnHighlightCounterPart()
   {
      if (CorrectCounterpart != null)
         CorrectCounterpart.UnHighlight();
   }

   /// <summary>
   /// Waits in a loop rather than once, since another caller may start a new update while this one
   /// is awaiting. For example, going from Screwed to Idle records Previous = Screwed and Status =
   /// Idle, so the updater takes its unscrew branch.
   /// </summary>
   internal async Task SetStatusAsync(ScrewStatus newScrewStatus)
   {
      while (IsUpdatingStatus)
      {
         Debug.LogWarning($"Still processing previous Status: {PreviousScrewStatus}", this.gameObject);
         await _statusUpdateTask;
      }

      PreviousScrewStatus = ScrewStatus;
      ScrewStatus = newScrewStatus;
      _statusUpdateTask = StatusUpdaterAsync();
      await _statusUpdateTask;
   }
   /// <summary>
   /// Acts on the transition from PreviousScrewStatus to ScrewStatus, not on the new status alone.
   /// </summary>
   private async Task StatusUpdaterAsync()
   {
      // handle release of Screw
      if (PreviousScrewStatus is ScrewStatus.Screwed && ScrewStatus is not ScrewStatus.Screwed)
      {
         // remove Screw from counterPart
         CurrentCounterPart.UnScrewed();
         // Cleared only after UnScrewed has been told, so that later alignment finds no stale
         // hole.
         CurrentCounterPart = null;

         OnDetached(this, this);
         OnUnScrewed?.Invoke(this);

         if (_isTrainingMode && !IsPreAssembled)
            SetLockState(true);
      }
      
      // Highlighting ends on leaving either handling status, for example AttachedToDrill to
      // IdleOnDrill.
      if((PreviousScrewStatus is ScrewStatus.GrabbedWithHand && ScrewStatus is not ScrewStatus.GrabbedWithHand)
         || (PreviousScrewStatus is ScrewStatus.AttachedToDrill && ScrewStatus is not ScrewStatus.AttachedToDrill))
         UnHighlightCounterPart();

      await HandleNewStatusAsync();
   }
   private async Task HandleNewStatusAsync()
   {
      if (ScrewStatus is ScrewStatus.Screwed)
      {
         // check if this Screw is the one that is assembled in place
         if (_isTrainingMode)
         {
            OnScrewed?.Invoke(this);

            if ( !CurrentCounterPart.IsPreAssembled)
               SetLockState(true);

            OnAttached(this, this);
         }
         else
         {
            // Outside training, only the hole's original screw may stay there; any other screw
            // returns early after swapping, because the original's own Screwed call finishes the
            // work.
            var original = (Screw) CurrentCounterPart.OriginalClonedPart;
            if( this == original )
            {
               OnScrewed?.Invoke(this);
               OnAttached(original, original);

               await Task.Yield();
            }
            else
            {
               await SwapWithOriginalAsync(original);
               return;
            }
         }

         // make Screw Position snap to target Position if possible
         if (!IsAlignedWithCurrentTargetPosition)
         {
            if (CurrentCounterPart != null)
            {
               // Alignment uses _animationForceEndCTS so that it can be cut short by a forced end.
               await AlignToTargetPositionAsync(transform, CurrentCounterPart.transform, _animationForceEndCTS.Token);
            }
            else
            {
               Debug.LogWarning($"There is no CounterPart to align to!", this.gameObject);
            }
         }
      }

      // Runs for every new status, so colors and highlights always reflect the latest status.
      HandleOrderChange();

      // if was attached to a Screw-driver, we need to re-define the new correct Parts
      if (ScrewStatus is ScrewStatus.Idle or ScrewStatus.IdleOnDrill && ScrewStatus is not ScrewStatus.Screwed)
         ScrewBox.ResetScrewIdentification(this);
   }
   /// <summary>
   /// Outside training or on Hard, the color comes only from the status. On Easy and Medium,
   /// handling an out-of-order screw shows WrongColor, and the correct hole is highlighted only
   /// while the screw is next in order, being handled and not attached.
   /// </summary>
   private void HandleOrderChange()
   {
      if ( !_isTrainingMode || _difficulty == TrainingDifficulty.Hard )
         SetColor(ColorHelper.GetScrewColorByStatus(ScrewStatus));

      if (!_isTrainingMode || _difficulty is not (TrainingDifficulty.Easy or TrainingDifficulty.Medium))
         return;

      if (!IsNextInOrder && IsBeingInteractedWith)
         SetColor(ColorHelper.WrongColor);
      else
         SetColor(ColorHelper.GetScrewColorByStatus(IsPreAssembled ? ScrewStatus.Preassembled : ScrewStatus));

      if (IsNextInOrder && IsBeingInteractedWith && !IsAttached)
         HighlightCounterPart();
      else
         UnHighlightCounterPart();
   }

   /// <summary>
   /// The hand is released first so that the screw is held only by the driver. Outside training
   /// mode the driver always gets Medium difficulty and no correct hole.
   /// </summary>
   internal void AttachToScrewDriver(ScrewDriver screwDriver)
   {
      // detach Screw from Hand
      Grabber.ForceEndManipulation(Handedness.Both);
      
      if (_isTrainingMode)
      {
         ScrewBox.DefineCorrectIdentificationForScrewAsync(this);

         screwDriver.SetDifficulty(_difficulty);
         screwDriver.SetCorrectCounterPart(CorrectCounterpart);
      }
      else
      {
         screwDriver.SetDifficulty(TrainingDifficulty.Medium);
      }
      SetStatusAsync(ScrewStatus.AttachedToDrill);
   }
   internal void SetCorrectCounterPart(ScrewCounterPart correctCounterpart)
   {
      CorrectCounterpart = correctCounterpart;
   }
   private async Task SwapWithOriginalAsync(Screw originalScrewClone)
   {
      Debug.LogWarning("Swapping a Screw with the VIPRA original for the specified Screw-hole..", originalScrewClone.gameObject);

      // The hole is saved up front because the Idle step below unscrews this screw and clears
      // CurrentCounterPart.
      var screwCounterPart = CurrentCounterPart;
      var thisTransform = transform;
      var thisPosition = thisTransform.position;
      var thisRotation = thisTransform.rotation;
      var parent = thisTransform.parent;

      // move this Screw to where the original was
      var originalCloneTransform = originalScrewClone.transform;
      transform.SetPositionAndRotation(originalCloneTransform.position, originalCloneTransform.rotation);
      transform.SetParent(originalCloneTransform.parent, true);
      await SetStatusAsync(ScrewStatus.Idle);

      CurrentCounterPart = null;

      // exchange the Index with the original
      (originalScrewClone.Index, Index) = (Index, originalScrewClone.Index);

      // put the original into the Screw-hole
      originalScrewClone.transform.SetPositionAndRotation(thisPosition, thisRotation);
      originalScrewClone.transform.SetParent(parent, true);
      originalScrewClone.Screwed(screwCounterPart);
   }
 
   protected override async Task ResetState(bool isGlobalReset)
   {
      // stop any ongoing animations
      if(IsAnimating )
         StopAlignmentAnimation();

      // For preassembled origins, the method waits for the ProximityTarget's root to detach before
      // disposing it. It then waits until the screw is detached, the component is destroyed and no
      // proxy remains.
      if (OriginalCounterPart.IsPreAssembled)
      {
         // dispose the calculated ProximityTarget, reset Screw lock state & snap Position back to origin
         if (TryGetComponent<ProximityTarget>(out var pXTarget))
         {
            await UniTask.WaitUntil(() => !pXTarget.IsRootAttached);
            
            pXTarget.Dispose();

            await UniTask.WaitUntil(() => !_isAttached && pXTarget == null && !AttachableProxy.DoesExistForAttachable(this, out _) );
         }
      }

      // cancel any ongoing Status update
      await SetStatusAsync(ScrewStatus.Idle);

      // wait for SetStatusAsync to verify its state was applied successfully
      await UniTask.WaitUntil( () => !IsUpdatingStatus );
      
      // Without a saved origin, the screw is reparented to its ScrewBox and its pose is left
      // unchanged.
      if (OriginalTransform != null)
      {
         transform.SetPositionAndRotation(OriginalTransform.position, OriginalTransform.rotation);
         transform.SetParent(OriginalParentTransform, true);
      }
      else
      {
         Debug.LogWarning($"There was no saved OriginalTransform for this Screw:\n{name}\nThe Screw should have a saved reference to its ScrewBox!", this.gameObject);

         transform.SetParent(ScrewBox.transform, true);
      }

      if( CorrectCounterpart != null )
         CorrectCounterpart.UnHighlight();

      await base.ResetState(isGlobalReset);
   }

   /// <summary>
   /// Asks the box for the next screw and its hole, which may be a different screw than this one.
   /// The result is true only when the box had one.
   /// </summary>
   internal override bool AttachAutomatically()
   {
      var nextBolt = ScrewBox.GetNextScrewFromBox(out var screwCounterPart);
      if (nextBolt != null)
         nextBolt.Screwed(screwCounterPart);

      return nextBolt != null;
   }
   internal override bool ForceDetach()
   {
      // Computed before the reset to Idle, so it reflects the status as it was: a screwed screw
      // gives true, and its Idle update then unscrews it.
      var requiredDetach = ScrewStatus is not ScrewStatus.Idle and not ScrewStatus.GrabbedWithHand;

      if (_isAttached)
         Debug.LogWarning($"Force-Detaching <i>\"{this.name}\"</i>", this.gameObject);

      if (IsAnimating)
         StopAlignmentAnimation();

      // cancel any ongoing Status update
      SetStatusAsync(ScrewStatus.Idle);
      return requiredDetach;
   }
   /// <summary>
   /// Preassembled screws keep the base behavior only. Outside training, manipulation is re-enabled
   /// whatever isLocked is; in training it is disabled only while attached, and otherwise left as
   /// it is.
   /// </summary>
   public override void SetLockState(bool isLocked)
   {
      base.SetLockState(isLocked);

      if (IsPreAssembled)
         return;
      
      if( !IsTrainingMode )
      {
         Grabber.SetManipulationEnabledState( true );
      }
      else if ( _isTrainingMode && _isAttached)
      {
         Grabber.SetManipulationEnabledState( false );
      }
   }
   internal override void SetIsNextInOrder(bool isCorrect)
   {
      base.SetIsNextInOrder(isCorrect);
      // Forwarded to the box as well, because the IsNextInOrder getter reads the box's flag.
      ScrewBox.SetIsNextInOrder(isCorrect);
   }

   protected override void CustomGrabber_OnTryingToManipulateStart(CustomHand customHand)
   {
      base.CustomGrabber_OnTryingToManipulateStart(customHand);
      
      if(!IsPreAssembled && _isTrainingMode && _isAttached )
         AppManager.Instance.ShowToastAsync(
            "You can only detach regular Screws via the Undo Button in your Right-Hand Menu!", Color.white, 3f);

      // In Easy mode a correctly attached preassembled part gets its own message; other attached
      // preassembled parts get a shorter generic lock toast.
      if (IsPreAssembled && _isTrainingMode && _isAttachedCorrectly && _difficulty is TrainingDifficulty.Easy)
      {
         AppManager.Instance.ShowToastAsync(
            "Correctly attached sub-parts are always locked in Easy Mode!", Color.white, 3f);
      }
      else if (IsPreAssembled && _isAttached)
      {
         const float hint = 0.75f;
         AppManager.Instance.ShowToastAsync(
            "Objects are Locked!", Color.white, hint);
      }
   }
}
}
