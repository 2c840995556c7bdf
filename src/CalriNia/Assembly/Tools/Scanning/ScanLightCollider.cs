/*
 * Detects when the scanner's light stays on a collider tagged as a barcode for longer than a set
 * time. The ScanSpot it finds is reported through three events: scanning started, scanned, and
 * scanning abandoned by leaving.
 */
using CalriNia.Assembly.ModularSystem.StepVariants;
using System;
using UnityEngine;

namespace CalriNia.Assembly.Tools.Scanning
{
    public class ScanLightCollider : MonoBehaviour
    {
        private const string BARCODE_TAGNAME = "BarCode";
        float _collisionTime;
        float _collisionTimeNeeded = 0.5f;
        ScanSpot _scanSpot;

        public event EventHandler<ScanSpot> OnScanned;
        public event EventHandler<ScanSpot> OnScanningCodeStarted;
        public event EventHandler<ScanSpot> OnScanningCodeExited;

        public void SetCollisionTimeNeeded(float collisionTimeNeeded)
        {
            _collisionTimeNeeded = collisionTimeNeeded;
        }

        void OnTriggerEnter(Collider target)
        {
            if (target.gameObject.tag.Equals(BARCODE_TAGNAME))
            {
                _scanSpot = target.GetComponent<ScanSpot>();
                _collisionTime = Time.time;
                OnScanningCodeStarted?.Invoke(this, _scanSpot);
            }
        }

        void OnTriggerStay(Collider target)
        {
            // Fires OnScanned once per entry. With the default 0.5 s, a spot entered at t = 2.0 s
            // is reported on the first stay callback after t = 2.5 s, and then _scanSpot is
            // cleared so the check stops.
            if (_scanSpot != null && Time.time - _collisionTime > _collisionTimeNeeded)
            {
                OnScanned?.Invoke(this, _scanSpot);
                _scanSpot = null;
            }
        }

        void OnTriggerExit(Collider target)
        {
            if (_scanSpot != null && target.GetComponent<ScanSpot>() != null)
            {
                _collisionTime = 0;
                OnScanningCodeExited?.Invoke(this, _scanSpot);
                _scanSpot = null;
            }
        }
    }
}
