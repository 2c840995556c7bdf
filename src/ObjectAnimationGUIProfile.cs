/*
 * Asset profile holding the animation panel prefab that the animation GUI controller instantiates.
 */
using UnityEngine;
using CalriNia.VeldeLin.Core.GUI;
[CreateAssetMenu(fileName = "ObjectAnimationGUIProfile", menuName = "CalriNia/ARES/Content Creator/ObjectAnimation")]

public class ObjectAnimationGUIProfile : BaseCalnoDexGUIProfile
{
    public ObjectAnimationPanel AnimatinWindowGuiPrefab;
}
