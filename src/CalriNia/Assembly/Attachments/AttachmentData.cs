using System;

using CalriNia.Assembly.ToolTips;

using Sirenix.OdinInspector;
using Sirenix.Serialization;

namespace CalriNia.Assembly.Attachments
{
    /// <summary>
    /// This class is used to determine data used during the connection process of two <see cref="Attachable"/> components.
    /// </summary>
    [Serializable]
    public class AttachmentData
    {
        /// <summary>
        /// This <see cref="int"/> in combination with <see cref="TimeStamp"/> can be used to identify if the <see cref="AttachmentData"/> was created by this <see cref="int"/>-Indexed Attachable.
        /// </summary>
        public int Index;
        /// <summary>
        /// If set to <see langword="true"/> this marks the <see cref="ToolTipHandler"/> as part of the attachment between two <see cref="Attachable"/> parts. <br/>
        /// If <see langword="false"/>, the ToolTip can be dragged by hand.
        /// </summary>
        public bool Attached;
        /// <summary>
        /// This <see cref="DateTime"/> in combination with <see cref="Index"/> can be used to identify if the <see cref="AttachmentData"/> was created by this specific Attachable.
        /// </summary>
        [NonSerialized, OdinSerialize]
        public DateTime TimeStamp;
        /// <summary>
        /// The <see cref="CalriNia.Assembly.Attachments.Attachable"/> as the source of this data.
        /// </summary>
        public Attachable Attachable;
        /// <summary>
        /// The <see cref="ToolTipHandler"/> visually providing information is this connector holds valid target information relative to <see cref="Attachable"/>.
        /// </summary>
        public ToolTipHandler ToolTipHandler;
    }
}
