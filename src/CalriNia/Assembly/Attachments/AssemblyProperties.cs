/*
 * A serializable settings holder for an assembly part: a weight, default 0, and which hands may
 * manipulate it, default one-handed.
 */
using System;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core.Definitions;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Assembly.Attachments
{
    [Serializable]
    public class AssemblyProperties
    {
        public float Weight = 0.0f;
        public ManipulationHandFlags ManipulationType = ManipulationHandFlags.OneHanded;
    }
}
