/*
 * A source pose handler that also raises events carrying the Handedness when a palm is detected or
 * lost.
 */
using System;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine.EventSystems;


namespace CalriNia.VeldeLin.Definitions.InputService
{
    public interface ICalriNiaHandConstraintPalmUp : ICalriNiaSourcePoseHandler, IEventSystemHandler
    {
        event EventHandler<Handedness> HandPalmDetectedEvent;
        event EventHandler<Handedness> HandPalmLostEvent;
    }
}
