/*
 * Instantiates labelCount text labels under labelParentObj, adds an index suffix to each name and
 * gives them evenly stepped values starting at minValue.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Responsible for creating labels that are attached to the tickmark behind the slider.
/// </summary>
namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    public class CreateSliderLabels : MonoBehaviour
    {
        [SerializeField] private int labelCount = 2;

        [SerializeField] private float minValue;

        [SerializeField] private float maxValue = 1.0f;

        [SerializeField] private GameObject labelPrefab;

        [SerializeField] private Transform labelParentObj;

        private void CreateLabels()
        {
            // Spacing divides by labelCount, not labelCount minus one: min 0, max 1 and count 2
            // give a step of 0.5 and labels 0 and 0.5, so maxValue itself gets no label.
            float labelDis = ((maxValue - minValue) / labelCount);

            for (int i = 0; i < labelCount; i++)
            {
                GameObject label = Instantiate(labelPrefab, labelParentObj);
                label.name += "-" + i;
                float labelName = minValue + (labelDis * i);
                label.GetComponentInChildren<TMP_Text>().text = labelName.ToString();
            }
        }
    }
}
