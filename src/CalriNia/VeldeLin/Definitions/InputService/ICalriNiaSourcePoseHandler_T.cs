/*
 * A generic source pose handler whose pose-changed event carries SourcePoseEventArgs<T>; the
 * detected and lost events come from the non-generic base.
 */
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine.EventSystems;


namespace CalriNia.VeldeLin.Definitions.InputService
{
    public delegate void CalriNiaSourcePoseEventHandler<T>(object sender, SourcePoseEventArgs<T> args);

    public interface ICalriNiaSourcePoseHandler<T> : ICalriNiaSourcePoseHandler
    {
        event CalriNiaSourcePoseEventHandler<T> OnSourcePoseChangedEvent;
    }
}
