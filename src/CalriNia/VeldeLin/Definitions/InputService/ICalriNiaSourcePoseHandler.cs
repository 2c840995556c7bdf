/*
 * The non-generic source pose handler, with detected and lost events that both use
 * CalriNiaSourcePoseEventHandler and non-generic SourcePoseEventArgs.
 */
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine.EventSystems;

namespace CalriNia.VeldeLin.Definitions.InputService
{
    /// <summary>
    /// Non-generic form; ICalriNiaSourcePoseHandler&lt;T&gt; adds the pose change event.
    /// </summary>
    public delegate void CalriNiaSourcePoseEventHandler(object sender, SourcePoseEventArgs args);

    public interface ICalriNiaSourcePoseHandler : IEventSystemHandler
    {
        event CalriNiaSourcePoseEventHandler OnSourceDetectedEvent;
        event CalriNiaSourcePoseEventHandler OnSourceLostEvent;
    }
}
