/*
 * Declares a counterpart type that adds no members to AttachableCounterPartBase. RigidPart.Init
 * adds this component to the target object to mark it as the counterpart of a rigid part.
 */
using System.Threading.Tasks;
using DG.Tweening;
using DG.Tweening.Core;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Utilities;
using CalriNia.ARES.Systems.ObjectInteraction;
using UnityEngine;
using Task = System.Threading.Tasks.Task;

namespace CalriNia.Assembly.Attachments
{
    public class RigidCounterPart : AttachableCounterPartBase
    {
    }
}
