/*
 * Plain data for one animation list row: the clip and whether it is highlighted.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.Tools.ObjectAnimation
{
    public class AnimationListItemDataContainer
    {
        public AnimationClip AnimationClip;
        public bool IsHighlighted;
    }
}
