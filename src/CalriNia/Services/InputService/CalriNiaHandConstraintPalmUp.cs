/*
 * Extends MRTK's HandConstraintPalmUp solver with events that report palm detection and loss,
 * along with the handedness the solver handler is tracking when the event is raised. The
 * interface's source detected and lost events have empty accessors, so subscribing to them has no
 * effect and they are never raised.
 */
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using CalriNia.VeldeLin.Definitions.InputService;
using System;
using UnityEngine.EventSystems;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.Services.InputService {
    public class CalriNiaHandConstraintPalmUp : HandConstraintPalmUp, ICalriNiaHandConstraintPalmUp {
        #region ICalriNiaHandConstraintPalmUp implementation
        public event CalriNiaSourcePoseEventHandler OnSourceDetectedEvent {
            add {}
            remove {}
        }

        public event CalriNiaSourcePoseEventHandler OnSourceLostEvent {
            add {}
            remove {}
        }

        public event EventHandler<Handedness> HandPalmDetectedEvent;
        public event EventHandler<Handedness> HandPalmLostEvent;

        public void RaiseHandPalmDetectedEvent() {
            HandPalmDetectedEvent?.Invoke(this, SolverHandler.CurrentTrackedHandedness);
        }

        public void RaiseHandPalmLostEvent() {
            HandPalmLostEvent?.Invoke(this, SolverHandler.CurrentTrackedHandedness);
        }
        #endregion

    }

}
