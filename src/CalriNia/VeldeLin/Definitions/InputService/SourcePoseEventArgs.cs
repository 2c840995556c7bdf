using System;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.InputService
{
    /// <summary>
    /// Contains input source information: source state and source type.
    /// </summary>
    public class SourcePoseEventArgs : EventArgs
    {
        /// <summary>
        /// eventData and its InputSource must be non-null. SourceType is copied here and does not
        /// follow later changes to the event data.
        /// </summary>
        public SourcePoseEventArgs(SourceStateEventData eventData)
        {
            this.SourceStateData = eventData;
            this.SourceType = eventData.InputSource.SourceType;
        }

        public SourceStateEventData SourceStateData;
        public InputSourceType SourceType;
    }
    
    
    /// <summary>
    /// Contains input source information including the source pose data.
    /// </summary>
    public class SourcePoseEventArgs<T> : SourcePoseEventArgs
    {
        public SourcePoseEventArgs(SourcePoseEventData<T> eventData) : base(eventData)
        {
            this.SourcePoseData = eventData;
            // The base constructor already copied SourceType from the same input source.
            this.SourceType = eventData.InputSource.SourceType;
        }


        public SourcePoseEventData<T> SourcePoseData;
    }
}
