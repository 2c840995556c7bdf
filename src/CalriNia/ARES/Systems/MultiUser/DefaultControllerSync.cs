/*
 * Mirrors a two-hand controller rig between users. On the local instance it copies the input
 * system's left and right pose events onto two transforms; on a remote instance it leaves input
 * alone and shows the two visualizers instead. Initialize registers the handlers first, then puts
 * one DefaultControllerSyncData per hand into the base container array, indexed by the MRTK
 * Handedness value. Terminate undoes the registration and destroys the object.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser
{
    public class DefaultControllerSync : ControllerSync, IMixedRealityInputHandler<MixedRealityPose>
    {
        [SerializeField]
        private Transform _rightController;

        [SerializeField]
        private Transform _leftController;

        [SerializeField]
        private GameObject _rightVisualizer;

        [SerializeField]
        private GameObject _leftVisualizer;

        public override void Initialize(BinarySerializationProvider serializationProvider, float sendRate, bool isLocal)
        {
            base.Initialize(serializationProvider, sendRate, isLocal);
            RegisterController();

            // Handedness is a flags enum in MRTK, so Right casts to 2 and Left to 1, and the base
            // array has to reach index 2.
            int rightHandContainerIndex = (int)Handedness.Right;
            int leftHandContainerIndex = (int)Handedness.Left;
            ControllerSynchronizationContainers[rightHandContainerIndex] = new DefaultControllerSyncData(InterpolationRate, _rightController, _rightVisualizer);
            ControllerSynchronizationContainers[leftHandContainerIndex] = new DefaultControllerSyncData(InterpolationRate, _leftController, _leftVisualizer);
        }

        public override void Terminate()
        {
            UnregisterController();
            // Unregistering first stops further pose events reaching the object, which is then
            // destroyed after a 0.5-second delay.
            Destroy(gameObject, 0.5f);
        }

        private void RegisterController()
        {
            _rightVisualizer.SetActive(!IsLocal);
            _leftVisualizer.SetActive(!IsLocal);

            // Remote copies never subscribe; only a local instance with an input system does, and
            // UnregisterController uses the same test so removal matches registration.
            if (!IsLocal || CoreServices.InputSystem == null)
                return;

            CoreServices.InputSystem.RegisterHandler<IMixedRealityInputHandler<MixedRealityPose>>(this);
            CoreServices.InputSystem.RegisterHandler<IMixedRealitySourceStateHandler>(this);
        }

        private void UnregisterController()
        {
            if (!IsLocal || CoreServices.InputSystem == null)
                return;

            CoreServices.InputSystem.UnregisterHandler<IMixedRealityInputHandler<MixedRealityPose>>(this);
            CoreServices.InputSystem.UnregisterHandler<IMixedRealitySourceStateHandler>(this);
        }

        public void OnInputChanged(InputEventData<MixedRealityPose> eventData)
        {
            // Events of any other handedness, such as None, are ignored, and a missing transform
            // is skipped rather than written.
            switch (eventData.Handedness)
            {
                case Handedness.Right:
                    if (_rightController)
                    {
                        _rightController.position = eventData.InputData.Position;
                        _rightController.rotation = eventData.InputData.Rotation;
                    }

                    break;
                case Handedness.Left:
                    if (_leftController)
                    {
                        _leftController.position = eventData.InputData.Position;
                        _leftController.rotation = eventData.InputData.Rotation;
                    }

                    break;
            }
        }
    }
}
