using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace _Absorber.App.BasePlate
{
    /// <summary>
    /// The tool box on one side of the base plate: a map-detail slider and a tools button.
    /// </summary>
    public class BasePlateMenu : MonoBehaviour
    {
        [SerializeField] private PinchSlider detailSlider;
        [SerializeField] private Microsoft.MixedReality.Toolkit.UI.Interactable toolsButton;

        public PinchSlider DetailSlider => detailSlider;
        public Microsoft.MixedReality.Toolkit.UI.Interactable ToolsButton => toolsButton;
    }
}
