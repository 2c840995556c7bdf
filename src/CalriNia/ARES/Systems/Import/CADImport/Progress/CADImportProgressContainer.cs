/*
 * Tracks one CAD import: the import arguments, the created roots and hierarchy tree, several
 * import choices, and four progress values whose changes are reported through
 * OnCompleteProgressUpdate. CompleteProgress combines the four into one weighted figure, and each
 * ready flag turns true once its value reaches 1. ImportSettingProps is a separate plain data
 * holder of setting id lists with selected indexes.
 */
using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using CalriNia.Services.HierarchyService;
using UnityEngine;

namespace CalriNia.ARES.Systems.Import.CADImport.Progress
{
    public class ImportSettingProps
    {
        public int ImportId;
        public string FileExtension;
        public List<string> ScaleIds;
        public int ScaleSelectedIndex;
        public List<string> UpVectorIds;
        public int UpVectorSelectedIndex;
        public List<string> ImportUnitIds;
        public int ImportUnitSelectedIndex;
        public List<string> ObjectPositionIds;
        public int ObjectPositionIndex;
        public string KeyScale;
        public string KeyUpVector;
        public string ImportUnit;
    }

    public class CADImportProgressContainer
    {
        public readonly FileImportEventArgs Arguments;
        public readonly bool SupportsARESImportProfile;
        public List<Transform> Roots = new List<Transform>();

        public UpVector ModelUpVector = UpVector.Y;
        public Transform RootParentInScene;
        public HierarchyTree Tree;
        public bool HasManipulationPriviledge;

        public Action<CADImportProgressContainer> OnCompleteProgressUpdate;

        public float DebugValueReached;
        public string DebugStepReached;
        public ImportUnit TemporaryImportUnitIndex;
        public int? TemporaryImportScaleIndex { get; set; }

        public ReferencePosition PivotReference;

        private float _importProgress;
        private float _treeProgress;
        private float _visualizerProgress;
        private float _selectionProgress;

        /// <summary>
        /// A stage counts as ready at 1 or above; values over 1 are not clamped.
        /// </summary>
        public bool ImportReady => ImportProgress >= 1;
        public bool TreeReady => TreeProgress >= 1;
        public bool VisualizerReady => VisualizerProgress >= 1;
        public bool SelectionReady => SelectionProgress >= 1;

        public bool ReadyToFinalize;

        public float ImportProgress
        {
            get => _importProgress;
            set
            {
                // Import progress only rises: a value equal to or below the current one is ignored
                // and raises no event, unlike the other three setters, which accept any different
                // value, including a lower one.
                if (_importProgress >= value)
                {
                    return;
                }

                _importProgress = value;
                // Listeners get the whole container, so they can read every stage and
                // CompleteProgress in one call.
                OnCompleteProgressUpdate?.Invoke(this);
            }
        }
        public float TreeProgress
        {
            get => _treeProgress;
            set
            {
                if (_treeProgress == value)
                {
                    return;
                }

                _treeProgress = value;
                OnCompleteProgressUpdate?.Invoke(this);
            }
        }

        public float VisualizerProgress
        {
            get => _visualizerProgress;
            set
            {
                if (_visualizerProgress == value)
                {
                    return;
                }

                _visualizerProgress = value;
                OnCompleteProgressUpdate?.Invoke(this);
            }
        }

        public float SelectionProgress
        {
            get => _selectionProgress;
            set
            {
                if (_selectionProgress == value)
                {
                    return;
                }

                _selectionProgress = value;
                OnCompleteProgressUpdate?.Invoke(this);
            }
        }

        /// <summary>
        /// Weights sum to 1: import counts 70 percent, the other stages 10 percent each; e.g.
        /// import 1 and tree 0.5 with the rest 0 give 0.7 + 0.05 = 0.75.
        /// </summary>
        public float CompleteProgress => ImportProgress * 0.7f
                                         + TreeProgress * 0.1f
                                         + VisualizerProgress * 0.1f
                                         + SelectionProgress * 0.1f;

        public CADImportProgressContainer(FileImportEventArgs args)
        {
            Arguments = args;
            // Always set to true here, and readonly, so every container reports support for the
            // import profile.
            SupportsARESImportProfile = true;
        }
    }
}
