/*
 * Writes a slider's new value, rounded to two decimals (0.456 shows "0.46"), into a TextMeshPro
 * label, falling back to the one on this GameObject when none is assigned.
 */
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Settings_Menu
{
    public class ShowSliderValue : MonoBehaviour
    {
        [SerializeField] private TextMeshPro textMesh;

        public void OnSliderUpdated(SliderEventData eventData)
        {
            if (textMesh == null) textMesh = GetComponent<TextMeshPro>();
            if (textMesh != null)
                textMesh.text = $"{eventData.NewValue:F2}";
        }
    }
}
