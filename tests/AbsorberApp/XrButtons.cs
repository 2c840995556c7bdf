using _Absorber.MRTK2App.Utility.AbstractionLinks;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;

namespace Tests.AbsorberApp
{
    // The XR app's button as its prefabs hold it: a pressable MRTK button whose Interactable is
    // linked to the app's button abstraction (IGenericButton / content item).
    internal static class XrButtons
    {
        /// <summary>Adds the button to an inactive object or prefab; a two-dimension Interactable toggles.</summary>
        public static MrtkCheckboxButtonLink Link(GameObject go, bool toggle = false)
        {
            go.AddComponent<PressableButton>();
            var interactable = go.AddComponent<Interactable>();
            interactable.NumOfDimensions = toggle ? 2 : 1;
            var link = go.AddComponent<MrtkCheckboxButtonLink>();
            TestScene.Field(link, "button", go.GetComponent<PressableButton>());
            TestScene.Field(link, "interactable", interactable);
            TestScene.Field(link, "buttonText", go.AddComponent<TextMeshPro>());
            return link;
        }

        /// <summary>A button placed in the scene.</summary>
        public static MrtkCheckboxButtonLink InScene(string name, bool toggle = false)
        {
            var go = TestScene.Inactive(name);
            var link = Link(go, toggle);
            go.SetActive(true);
            return link;
        }
    }
}
