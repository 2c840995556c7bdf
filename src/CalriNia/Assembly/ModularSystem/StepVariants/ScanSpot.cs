/*
 * Provides a step that is confirmed when its spot is scanned. Init points the step data at the
 * tooltip target and wraps it in ScanSpotData; Scanned confirms the step only while it is still
 * unconfirmed.
 */
using System.Xml.Serialization;
using CalriNia.Assembly.ModularSystem.Core;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using UnityEngine;


namespace CalriNia.Assembly.ModularSystem.StepVariants
{
    public class ScanSpot : Step
    {
        public GameObject ToolTipTarget;
        /// <summary>
        /// The cast holds only after Init has replaced Data with ScanSpotData.
        /// </summary>
        public ScanSpotData CustomData => (ScanSpotData)Data;

        public override void Init(StepData data, int correctIndex)
        {
            base.Init(data, correctIndex);

            Data.GameObjectReference = ToolTipTarget;
            // The reference is set before wrapping so the copy carries it.
            Data = new ScanSpotData(Data);

            IsInitialized = true;
        }

        /// <summary>
        /// The guard keeps repeated scans from confirming the step more than once.
        /// </summary>
        public void Scanned()
        {
            if(!IsConfirmed)
                ConfirmStepViaInteraction();
        }
    }

    /// <summary>
    /// Carries no fields of its own; it only gives the data its own XML namespace.
    /// </summary>
    [System.Serializable, XmlRoot(Namespace = "ScanSpotData")]
    public class ScanSpotData : StepData
    {
        public ScanSpotData() { }
        public ScanSpotData(StepData data)
        {
            CorrectIndex = data.CorrectIndex;
            GameObjectReference = data.GameObjectReference;
            PoseData = data.PoseData;
        }
    }
}
