using System;

namespace CalriNia.Assembly.Core.Definitions
{
    /// <summary>
    /// This Enum stores all types of Parts, the AttachmentSystem VIPRA Add-on does support.
    /// All Part Base Types are specified inside this Database for easy and consistent access.
    /// <br/>
    /// This enum is extensive; therefore we do not state default behaviours and implications in this Documentation. Check
    /// our VIPRA Documentation for further Information.
    /// </summary>
    public enum AttachedPartType
    {
        /// <summary>Every type of non-specified Part defaults to this value. Check for this case when implementing new Counterpart Logic.</summary>
        Unspecified = -1,
        /// <summary><see cref="ExtRigidPart"/> the base type for most of the applications</summary>
        RigidPart = 0,
        /// <summary><see cref="ExtScrew"/> specified Sub-Type of <see cref="RigidPart"/> with additional logic and behaviour.</summary>
        Screw = 1, //Is Sub-Type of RigidPart
        /// <summary><see cref="ExtAttachable"/> specified Logic Attachable which should be used to replace Physical and Visual attachments with Canvases or Violation Logic.</summary>
        Virtual = 2
    }
}
