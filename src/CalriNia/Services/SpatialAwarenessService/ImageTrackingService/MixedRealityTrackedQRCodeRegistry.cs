using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService;
using Microsoft.MixedReality.QR;
using UnityEngine;


namespace CalriNia.Services.SpatialAwarenessService.ImageTrackingService
{
    /// <summary>
    /// Manages interaction between multiple QRCodes managed by the MixedReality QR Code Watcher and the app.
    /// </summary>
    public class MixedRealityTrackedQRCodeRegistry : MonoBehaviour
    {
        /// <summary>
        /// The prefab must carry a QRCodeCoordinateSystem component. CreateQRCodeCoordinateSystem
        /// uses it without a null check.
        /// </summary>
        [Tooltip("A GameObject that has a QRCodeCoordinateSystem component")]
        [SerializeField]
        private GameObject _qrCodeCoordinateSystemPrefab = null;
        /// <summary>
        /// Maps each watcher code Id to the transform of its own prefab instance, with one entry
        /// per Id.
        /// </summary>
        protected Dictionary<Guid, Transform> _qrCodeCoordinateSystems = new Dictionary<Guid, Transform>();

        public event EventHandler<ImageTrackingEventArgs> ReferenceFound;
        public event EventHandler<ImageTrackingEventArgs> ReferenceLost;

        /// <summary>
        /// Hands out the live dictionary, not a copy, so changes made by callers alter the
        /// registry.
        /// </summary>
        public Dictionary<Guid, Transform> QrCodeCoordinateSystems { get => _qrCodeCoordinateSystems; private set => _qrCodeCoordinateSystems = value; }

        /// <summary>
        /// Registers when enabled. OnDisable and OnDestroy both unregister, and the second removal
        /// does nothing.
        /// </summary>
        protected void OnEnable()
        {
            RegisterToMRQRAPICallbacks();
        }

        protected virtual void OnDisable()
        {
            UnregisterFromMRQRAPICallbacks();
        }

        private void OnDestroy()
        {
            UnregisterFromMRQRAPICallbacks();
        }

        /// <summary>
        /// Binds the MixedRealityQRCodeAPI's actions to the QRCode tracker's methods
        /// </summary>
        private void RegisterToMRQRAPICallbacks()
        {
            MixedRealityQRCodeAPI.MRQRAPI_CodeAdded += QrApi_OnAdded;
            MixedRealityQRCodeAPI.MRQRAPI_CodeUpdated += QrApi_OnUpdated;
            MixedRealityQRCodeAPI.MRQRAPI_CodeRemoved += QrApi_OnRemoved;
            MixedRealityQRCodeAPI.MRQRAPI_QRTrackerDisposed += QrApi_OnQRTrackerDisposed;
        }

        /// <summary>
        /// Unhinges the MixedRealityQRCodeAPI's actions from the QRCode tracker's methods.
        /// </summary>
        private void UnregisterFromMRQRAPICallbacks()
        {
            MixedRealityQRCodeAPI.MRQRAPI_CodeAdded -= QrApi_OnAdded;
            MixedRealityQRCodeAPI.MRQRAPI_CodeUpdated -= QrApi_OnUpdated;
            MixedRealityQRCodeAPI.MRQRAPI_CodeRemoved -= QrApi_OnRemoved;
            MixedRealityQRCodeAPI.MRQRAPI_QRTrackerDisposed -= QrApi_OnQRTrackerDisposed;
        }

        /// <summary>
        /// Binds to the CodeAdded action of the QRCodeAPI.
        /// Clones a QRCodeCoordinateSystem prefab to be placed on the QRCode, moving it with the QRCode during its tracking.
        /// After placing the QRCodeCoordinateSystem prefab, initializes it with the QRCode data to move it with the QRCode.
        /// </summary>
        /// <param name="args"></param>
        private void QrApi_OnAdded(MixedRealityQRCodeAPI.QRCodeAddedEventArgs args)
        {
            Guid key = args.Code.Id;
            Debug.Log(string.Format("QrCode added with Id: {0}", key));

            Transform qrTransform = CreateQRCodeCoordinateSystem(args.Code);
            // The indexer overwrites. A second Added event for the same Id replaces the entry, and
            // the earlier instance is no longer tracked here.
            _qrCodeCoordinateSystems[key] = qrTransform;
            UpdateTransform(qrTransform, args.Code.PhysicalSideLength);
            // UpdateTransform has just copied the prefab's scale, and this zeroes it again. The
            // registry object stays hidden until an update copies a scale back. Added events raise
            // no ReferenceFound.
            transform.localScale = Vector3.zero; //make the QRCode transform scale zero when its detected.
        }

        /// <summary>
        /// Binds to the updated action of the QRCode API.
        /// If the updated QR code is not already registered add the QR code to the registry,
        /// this mostly happens when use gets the dictionary by requesting registry.QrCodeCoordinateSystems
        /// While the QR code was not visible.
        /// If QR Code is already registered, updates the QR code in "Code" property of the coordinate system created for the QR code.
        /// Updates the transform of the QR code.
        /// </summary>
        /// <param name="args"></param>
        private void QrApi_OnUpdated(MixedRealityQRCodeAPI.QRCodeUpdatedEventArgs args)
        {
            Guid key = args.Code.Id;
            Debug.Log(string.Format("QrCode updated with Id: {0}", key));
            Transform qrTransform;

            //When the program is resumed from IDLE, tracker can enumerate all QR codes it is aware of in a short moment.
            //Accordingly, Updated event can be called without an Added event for the same QR code.
            if (!_qrCodeCoordinateSystems.ContainsKey(key))
            {
                // The new instance is stored a few lines below, before any lookup by Id.
                qrTransform = CreateQRCodeCoordinateSystem(args.Code);
            }
            else
            {
                qrTransform = _qrCodeCoordinateSystems[key];
            }

            //update the QR code data that is stored in the coordinate system prefab
            var qrCodeCoordinateSystem = qrTransform.GetComponent<QRCodeCoordinateSystem>();
            // The Unity bool check is false when the component is missing or destroyed. In that
            // case the stored QRCode is left unchanged.
            if (qrCodeCoordinateSystem)
            {
                qrCodeCoordinateSystem.QRCode = args.Code;
            }

            _qrCodeCoordinateSystems[key] = qrTransform;
            UpdateTransform(_qrCodeCoordinateSystems[key], args.Code.PhysicalSideLength);
            // Must run after the entry is stored, because the raise method looks the transform up
            // by Id.
            RaiseReferenceFound(args);
        }

        /// <summary>
        /// Binds to the removed action of the QRCode API. Makes the referenced QRCode Coordinate system scale to Zero to hide it from the user.
        /// </summary>
        /// <param name="args"></param>
        private void QrApi_OnRemoved(MixedRealityQRCodeAPI.QRCodeRemovedEventArgs args)
        {
            Guid key = args.Code.Id;
            Debug.Log(string.Format("QrCode lost with Id: {0}", key));

            // Stays null for an unknown Id, so ReferenceLost listeners can receive a null
            // transform.
            Transform qrTransform = null;
            if (_qrCodeCoordinateSystems.ContainsKey(key))
            {
                qrTransform = _qrCodeCoordinateSystems[key];
                // Only the dictionary entry is removed. The prefab instance stays in the scene.
                _qrCodeCoordinateSystems.Remove(key);
            }
            RaiseReferenceLost(args, qrTransform);
        }

        /// <summary>
        /// Dispose all qr code instances
        /// </summary>
        private void QrApi_OnQRTrackerDisposed()
        {
            // The dictionary is not modified inside the loop. Clearing it inside the loop would
            // throw during enumeration.
            foreach (Guid key in _qrCodeCoordinateSystems.Keys)
            {
                // Unity defers Destroy to the end of the frame.
                Destroy(_qrCodeCoordinateSystems[key].gameObject);
            }
            _qrCodeCoordinateSystems.Clear();
        }


        /// <summary>
        /// Throws KeyNotFoundException if the Id has not been stored first.
        /// </summary>
        protected virtual void RaiseReferenceFound(MixedRealityQRCodeAPI.QRCodeAddedEventArgs args)
        {
            ReferenceFound?.Invoke(this,
                new ImageTrackingEventArgs(args.Code.Id, _qrCodeCoordinateSystems[args.Code.Id]));
        }
        
        protected virtual void RaiseReferenceFound(MixedRealityQRCodeAPI.QRCodeUpdatedEventArgs args)
        {
            ReferenceFound?.Invoke(this,
                new ImageTrackingEventArgs(args.Code.Id, _qrCodeCoordinateSystems[args.Code.Id]));
        }

        protected virtual void RaiseReferenceLost(MixedRealityQRCodeAPI.QRCodeRemovedEventArgs args, Transform qrCodeTransform)
        {
            ReferenceLost?.Invoke(this, new ImageTrackingEventArgs(args.Code.Id, qrCodeTransform));
        }

        /// <summary>
        /// Updates the transform of the QRCode Registry.
        /// </summary>
        /// <param name="qrCodeTransform">the transform containing the orientation reference</param>
        /// <param name="physicalQRCodeSize">the real life size of the QRCode</param>
        private void UpdateTransform(Transform qrCodeTransform, float physicalQRCodeSize)
        {
            // Copies the code's pose and scale onto the registry's own transform, so it follows
            // the most recently added or updated code.
            transform.position = qrCodeTransform.position;
            transform.rotation = qrCodeTransform.rotation;
            transform.localScale = qrCodeTransform.localScale;
        }

        /// <summary>
        /// Instantiates a new qr code coordinate system prefab and binds it to be represented by the QRCode, moving with every tracking event.
        /// </summary>
        /// <param name="qrCode">The qrCode this QRCodeCordinateSystem prefab will represent.</param>
        /// <returns></returns>
        private Transform CreateQRCodeCoordinateSystem(QRCode qrCode)
        {
            // Spawned at the origin with no rotation. The QRCode is assigned before Initialize,
            // which runs with that code.
            GameObject qrCoordinateSystem = Instantiate(_qrCodeCoordinateSystemPrefab, new Vector3(0, 0, 0), Quaternion.identity);
            var qrComponent = qrCoordinateSystem.GetComponent<QRCodeCoordinateSystem>();
            qrComponent.QRCode = qrCode;
            qrComponent.Initialize();

            return qrCoordinateSystem.transform;
        }
    }
}
