// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.PressableButtonHoloLens2: the HoloLens 2 style pressable button.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class PressableButtonHoloLens2 : PressableButton
    {
        [SerializeField]
        private Transform movingButtonIconText = null;

        public Transform MovingButtonIconText => movingButtonIconText;
    }
}
