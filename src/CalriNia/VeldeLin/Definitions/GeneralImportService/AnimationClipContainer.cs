/*
 * Unity component holding an ordered array of animation clips.
 */
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.GeneralImportService
{
    public class AnimationClipContainer : MonoBehaviour
    {
        public AnimationClip[] AnimationClipsInRightOrder { get; set; }
    }
}
