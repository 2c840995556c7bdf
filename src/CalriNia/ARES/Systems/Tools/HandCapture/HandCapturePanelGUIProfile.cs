/*
 * Unity asset that holds the prefab for the hand capture panel GUI element.
 */
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Content Creator/Hand Capture Panel GUI Profile",
        fileName = "HandCapturePanelGUIProfile")]
    public class HandCapturePanelGUIProfile : BaseCalnoDexGUIProfile
    {
        public HandCapturePanelGUIElement prefab;
    }
}
