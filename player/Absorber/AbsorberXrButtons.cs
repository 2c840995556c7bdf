using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.MRTK2App.Utility.AbstractionLinks;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Absorber.Player
{
    /// <summary>
    /// The XR app's buttons as its prefabs hold them (the prefabs are not in the repo): a pressable MRTK button whose
    /// Interactable is linked to the app's button abstraction (IGenericButton), a two-dimension Interactable toggling.
    /// </summary>
    internal static class AbsorberXrButtons
    {
        /// <summary>Makes the object (inactive, or a prefab) such a button, labelled with its name.</summary>
        public static MrtkCheckboxButtonLink Link(GameObject go, bool toggle = false)
        {
            go.AddComponent<PressableButton>();
            var interactable = go.AddComponent<Interactable>();
            interactable.NumOfDimensions = toggle ? 2 : 1;
            var link = go.AddComponent<MrtkCheckboxButtonLink>();
            AbsorberScenes.Set(link, "button", go.GetComponent<PressableButton>());
            AbsorberScenes.Set(link, "interactable", interactable);
            var label = go.AddComponent<TextMeshPro>();
            label.text = go.name;
            AbsorberScenes.Set(link, "buttonText", label);
            return link;
        }

        /// <summary>A linked button placed under the parent.</summary>
        public static MrtkCheckboxButtonLink Child(GameObject parent, string name, bool toggle = false)
        {
            var go = AbsorberScenes.Child(parent, name);
            go.SetActive(false);
            var link = Link(go, toggle);
            go.SetActive(true);
            return link;
        }

        /// <summary>A plain MRTK button under the parent whose press runs the scene's OnClick call.</summary>
        public static Interactable Plain(GameObject parent, string name, UnityAction onClick, bool toggle = false)
        {
            var go = AbsorberScenes.Child(parent, name);
            var button = go.AddComponent<Interactable>();
            button.NumOfDimensions = toggle ? 2 : 1;
            if (onClick != null) button.OnClick.AddListener(onClick);
            return button;
        }

        public static InterfaceReference<T> Ref<T>(Object value) where T : class => new() { UnderlyingValue = value };
    }
}
