/*
 * Provides a step that is confirmed by touching a HoloLens 2 pressable button. Init points the
 * step data at the tooltip target and wraps it in SnapSpotData; the touch listener is added only
 * in training mode.
 */
using System.Xml.Serialization;
using CalriNia.Assembly.ModularSystem.Core;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;


namespace CalriNia.Assembly.ModularSystem.StepVariants
{
    public class SnapSpot : Step
    {
        public GameObject ToolTipTarget;
        /// <summary>
        /// The cast holds only after Init has replaced Data with SnapSpotData.
        /// </summary>
        public SnapSpotData CustomData => (SnapSpotData)Data;
        [SerializeField] private PressableButtonHoloLens2 _pressableButton;

        public override void Init(StepData data, int correctIndex)
        {
            base.Init(data, correctIndex);

            Data.GameObjectReference = ToolTipTarget;
            // The reference is set before wrapping so the copy carries it.
            Data = new SnapSpotData(Data);

            if (_isInTrainingMode)
            {
                // The listener is added on each Init call in training mode, and the first touch
                // confirms the step.
                _pressableButton.TouchBegin.AddListener(ConfirmStepViaInteraction);
            }

            IsInitialized = true;
        }
    }

    /// <summary>
    /// Carries no fields of its own; it only gives the data its own XML namespace.
    /// </summary>
    [System.Serializable, XmlRoot(Namespace = "SnapSpotData")]
    public class SnapSpotData : StepData
    {
        public SnapSpotData() { }
        public SnapSpotData(StepData data)
        {
            CorrectIndex = data.CorrectIndex;
            GameObjectReference = data.GameObjectReference;
            PoseData = data.PoseData;
        }
    }
}
