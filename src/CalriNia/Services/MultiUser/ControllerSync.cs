/*
 * Base component that keeps one ControllerSyncData container per controller id and moves their
 * data between the network and the scene. The sub-service calls ToBytes on the local instance and
 * FromBytes on remote ones, and each frame Update has every container apply what it received. As a
 * source-state handler it shows or hides a container when a matching input source is detected or
 * lost. The dictionary starts empty here, so both byte methods throw KeyNotFoundException for an
 * id that has no container.
 */
namespace CalriNia.Services.MultiUser
{
    using System.Collections.Generic;
    using CalriNia.VeldeLin.Definitions.Serialization;
    using Microsoft.MixedReality.Toolkit.Input;
    using Microsoft.MixedReality.Toolkit.Utilities;
    using UnityEngine;

    /// <summary>
    /// Base <see cref="MonoBehaviour"/> including core functionality to synchronize different controllers over network.
    /// Use in conjunction with <see cref="ControllerSyncData"/>
    /// </summary>
    public class ControllerSync : MonoBehaviour, IMixedRealitySourceStateHandler
    {
        /// <summary>
        /// Controller sources use these ids instead of their Handedness value.
        /// </summary>
        protected const int LEFT_CONTROLLER_ID = 3;
        protected const int RIGHT_CONTROLLER_ID = 4;

        public readonly Dictionary<int, ControllerSyncData> ControllerSynchronizationContainers = new Dictionary<int, ControllerSyncData>();

        protected BinarySerializationProvider SerializationProvider;
        protected bool IsLocal;
        protected float InterpolationRate;

        /// <summary>
        /// Configures ControllerSync to run for remote- and local sessions
        /// </summary>
        public virtual void Initialize(BinarySerializationProvider serializationProvider, float sendRate, bool isLocal)
        {
            SerializationProvider = serializationProvider;
            IsLocal = isLocal;
            // A sendRate of 0.2 gives an InterpolationRate of 5.
            InterpolationRate = 1f / sendRate;
        }

        protected virtual void Update()
        {
            foreach (var container in ControllerSynchronizationContainers.Values)
            {
                container.ApplyReceivedValues();
            }
        }

        /// <summary>
        /// Does nothing here; subclasses may override it.
        /// </summary>
        public virtual void Terminate()
        {
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider, int controllerHandedness)
        {
            return ControllerSynchronizationContainers[controllerHandedness].ToBytes(serializationProvider);
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, int controllerHandedness, ref System.ArraySegment<byte> bytes)
        {
            ControllerSynchronizationContainers[controllerHandedness].FromBytes(serializationProvider, ref bytes);
        }

        public void OnSourceDetected(SourceStateEventData eventData)
        {
            SetVisibilityOfControllers(eventData, true);
        }

        public void OnSourceLost(SourceStateEventData eventData)
        {
            SetVisibilityOfControllers(eventData, false);
        }

        private void SetVisibilityOfControllers(SourceStateEventData eventData, bool value)
        {
            var controller = eventData.Controller;
            if (controller == null)
            {
                return;
            }

            int controllerHandedness;
            // Controller sources map to 3 or 4, with any non-left controller counted as right;
            // every other source type uses its Handedness value cast to int.
            if (eventData.InputSource.SourceType == InputSourceType.Controller)
            {
                controllerHandedness =
                    controller.ControllerHandedness == Handedness.Left ? LEFT_CONTROLLER_ID : RIGHT_CONTROLLER_ID;
            }
            else
            {
                controllerHandedness = (int)controller.ControllerHandedness;
            }

            // Ids without a container are ignored.
            if (ControllerSynchronizationContainers.ContainsKey(controllerHandedness))
            {
                ControllerSynchronizationContainers[controllerHandedness].IsControllerVisible = value;
            }
        }
    }
}
