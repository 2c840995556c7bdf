/*
 * Turns the screwdriver tip's trigger contacts into screw events for ScrewDriver, holding at most
 * one current screw. A free screw (Idle or GrabbedWithHand) that touches an empty tip becomes
 * current. Entering a free counterpart of the same group then starts screwing, and leaving that
 * counterpart while still Screwing cancels. The screw leaving the tip clears it.
 */
using CalriNia.Assembly.Attachments.Screws;
using CalriNia.Assembly.Attachments.Screws.Definitions;
using System;
using UnityEngine;

namespace CalriNia.Assembly.Tools.ScrewDriver
{
    public class ScrewDriverTipCollider : MonoBehaviour
    {
        Screw _currentScrew;

        public event Action<Screw> OnScrewCollided = null;
        public event Action<Screw> OnScrewExited = null;
        public event Action<Screw, ScrewCounterPart> OnStartedScrew = null;
        public event Action<Screw, ScrewCounterPart> OnCanceledScrew = null;
        public event Action<Screw, ScrewCounterPart> OnScrewed = null;

        void OnTriggerEnter(Collider other)
        {
            if (_currentScrew == null)
            {
                if (other.TryGetComponent(out Screw screw))
                {
                    ScrewStatus currentStatus = screw.ScrewStatus;
                    if (currentStatus == ScrewStatus.Idle || currentStatus == ScrewStatus.GrabbedWithHand)
                    {//Has not started using a screw yet
                        Debug.Log("<i>OnTriggerEnter with a Screw..</i>", screw.gameObject);
                        _currentScrew = screw;
                        OnScrewCollided?.Invoke(_currentScrew);
                        return;
                    }
                }
            }
            else
            {
                // Counterparts of another group, or ones that already hold a screw, are ignored.
                if (other.TryGetComponent(out ScrewCounterPart detectedCounterPart) && detectedCounterPart.GroupID == _currentScrew.GroupID && !detectedCounterPart.HasScrew)
                {
                    OnStartedScrew?.Invoke(_currentScrew, detectedCounterPart);
                }
            }
        }

        void OnTriggerExit(Collider other)
        {
            if (_currentScrew != null)
            {
                // The counterpart exit and the screw exit are checked separately, so one collider
                // carrying both components raises both events, in this order.
                if (other.TryGetComponent(out ScrewCounterPart detectedCounterPart))
                {
                    bool isStillScrewing = _currentScrew.ScrewStatus == ScrewStatus.Screwing;
                    bool counterPartIsNotNull = detectedCounterPart != null;
                    bool groupIDIsEqual = counterPartIsNotNull && _currentScrew.GroupID == detectedCounterPart.GroupID;

                    if (isStillScrewing && counterPartIsNotNull && groupIDIsEqual)
                    {
                        OnCanceledScrew?.Invoke(_currentScrew, detectedCounterPart);
                    }
                }

                if (other.TryGetComponent(out Screw screw) && screw == _currentScrew)
                {
                    _currentScrew = null;
                    OnScrewExited?.Invoke(screw);
                }
            }
        }

        internal void OnScrewFinished(Screw attachedScrew, ScrewCounterPart counterPart)
        {
            // The current screw is cleared first, so its later trigger exit raises no
            // OnScrewExited: OnTriggerExit ignores everything while no screw is current.
            _currentScrew = null;
            OnScrewed?.Invoke(attachedScrew, counterPart);
        }
    }
}
