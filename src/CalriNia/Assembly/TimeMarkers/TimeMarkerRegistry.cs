/*
 * Stores at most one TimeMarker per ITimeMarkableStep and finds markers again for steps that may
 * be separate instances. StepData is matched by equality, screws by their position in the
 * installation order plus group id, and other steps by dictionary key. ImportTimeMarkers empties
 * the registry and rebuilds it from a TrainingFile's marker records, logging records it cannot
 * resolve. GetActiveTimeMarkers hands out the live dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Attachments.Screws;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using CalriNia.Assembly.Training.Definitions;
using Sirenix.Serialization;
using UnityEngine;

namespace CalriNia.Assembly.TimeMarkers
{
    [System.Serializable]
    public class TimeMarkerRegistry
    {
        [OdinSerialize] private readonly Dictionary<ITimeMarkableStep, TimeMarker> _timeMarkers =
            new Dictionary<ITimeMarkableStep, TimeMarker>();

        private WorkInstructionsModel _workInstructionsModel;

        public TimeMarkerRegistry(WorkInstructionsModel workInstructionsModel)
        {
            _workInstructionsModel = workInstructionsModel;
        }

        /// <summary>
        /// The log runs before the insert; TryAdd returns false and keeps the existing marker when
        /// the step is already a key.
        /// </summary>
        public bool AddTimeMarker(TimeMarker timeMarker)
        {
            Debug.Log(
                "[TIME MARKER REGISTRY] " +
                $"added marker: {timeMarker.Description}, " +
                $"combined index: {timeMarker.CombinedIndex}, " +
                $"step: {timeMarker.Step}");

            return _timeMarkers.TryAdd(timeMarker.Step, timeMarker);
        }

        public void RemoveTimeMarker(ITimeMarkableStep step)
        {
            _timeMarkers.Remove(step);
        }

        public TimeMarker GetMarker(ITimeMarkableStep step)
        {
            // checks if the given type of step is a StepData
            // the upper branch is used as a workaround to ensure equality between the data structures, i.e. tackling
            // issues that compiling the training data introduces
            if (step is StepData)
            {
                // Scans every marker and compares with StepData.Equals instead of the key, so an
                // equal but separate StepData instance still finds its marker; markers without a
                // step are skipped, and the first match or null is returned.
                var correctIndexStepData = (StepData)step;
                return _timeMarkers
                    .Where(timeMarker => timeMarker.Value.Step != null
                                         && correctIndexStepData.Equals(timeMarker.Value.Step as StepData))
                    .Select(timeMarker => timeMarker.Value)
                    .FirstOrDefault();
            }

            if (step is Screw)
            {
                // The result is 1-based or -1, never int.MinValue, so markers created without a
                // combined index cannot match here.
                var combinedIndex = CalculateCombinedIndex(step);
                var screwGroupId = ((Screw)step).GroupID;

                // Screws match by position and group, not identity: a screw at position 3 in group
                // "A" finds any marker with CombinedIndex 3 and ScrewGroupId "A".
                return _timeMarkers
                    .Where(timeMarker => timeMarker.Value.CombinedIndex == combinedIndex
                                         && timeMarker.Value.ScrewGroupId == screwGroupId)
                    .Select(timeMarker => timeMarker.Value)
                    .FirstOrDefault();
            }

            // Any other step needs the exact key; a miss gives null.
            return _timeMarkers.GetValueOrDefault(step);
        }

        /// <summary>
        /// Example with order [A, B, C]: B gives 2, a step not in the list gives 4 (Count + 1), and
        /// a missing order list gives -1.
        /// </summary>
        private int CalculateCombinedIndex(ITimeMarkableStep step)
        {
            var orderedSteps = _workInstructionsModel.ActualStepInstallationOrder;
            if (orderedSteps == null)
            {
                return -1;
            }

            // if not in there, set to count
            if (orderedSteps.Contains(step) == false)
            {
                return orderedSteps.Count + 1;
            }

            // if in there, set to corresponding
            return orderedSteps.IndexOf(step) + 1;
        }

        internal void ImportTimeMarkers(TrainingFile trainingFile)
        {
            // clear all CombinedIndexes
            foreach (var itemWithTimeMarker in new List<ITimeMarkableStep>(_timeMarkers.Keys))
            {
                // The keys were copied to a new list first, because removing entries while
                // enumerating the dictionary itself would throw.
                _timeMarkers.Remove(itemWithTimeMarker);
            }

            // add CombinedIndexes where they belong
            foreach (var timeMarkerData in trainingFile.TimeMarkerData)
            {
                // Only records with an attachable id and no step type are restored as attachables.
                // Records carrying both, as written for a StepData under a managing attachable, go
                // to the StepData branch.
                if (timeMarkerData.AttachableId != null
                    && timeMarkerData.StepType == null)
                {
                    // The id is parsed as a Guid, so a malformed string throws instead of reaching
                    // the log below.
                    if (IdentifiableBehaviour.TryGetIdentifiableByGuid<Attachable>(
                            new System.Guid(timeMarkerData.AttachableId),
                            out var attachable))
                    {
                        var restoredTimeMarker = new TimeMarker(attachable, "Restoration Attempt for Attachable with GUID: " + timeMarkerData.AttachableId, timeMarkerData.CombinedIndex, timeMarkerData.GroupId);
                        AddTimeMarker(restoredTimeMarker);
                    }
                    else
                    {
                        Debug.LogError($"Could not restore an {nameof(ITimeMarkableStep)} for the {nameof(Attachable)} with Unique ID \"{timeMarkerData.AttachableId}\" as there is no {nameof(IdentifiableBehaviour)} with the given Guid..");
                    }
                }
                else
                {
                    // A StepData matches on CorrectIndex and on its derived type's short name, as
                    // stored in StepType; the first match is used.
                    var correspondingStepDataObject = trainingFile.StepData.FirstOrDefault(x =>
                        x.CorrectIndex == timeMarkerData.StepIndex &&
                        x.GetDerivedType().Name.Equals(timeMarkerData.StepType));

                    if (correspondingStepDataObject != null)
                    {
                        var description = $"Restoration Attempt for the {nameof(StepData)} with StepType/Index: {timeMarkerData.StepType}/{timeMarkerData.StepIndex}";
                        var restoredTimeMarker = new TimeMarker(correspondingStepDataObject, description, timeMarkerData.CombinedIndex, timeMarkerData.GroupId);
                        AddTimeMarker(restoredTimeMarker);
                    }
                    else
                    {
                        Debug.LogError(
                            $"Could not restore an {nameof(ITimeMarkableStep)} for the {nameof(StepData)} with StepType/Index \"{timeMarkerData.StepType}/{timeMarkerData.StepIndex}\" as there is no {nameof(StepData)} with the required conditions in the given Training File..");
                    }
                }
            }
        }

        internal Dictionary<ITimeMarkableStep, TimeMarker> GetActiveTimeMarkers()
        {
            return _timeMarkers;
        }
    }
}
