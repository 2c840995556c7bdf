/*
 * Unity component holding scene references for a merge-root node's UI: selected and inactive
 * background and foreground objects, a TextMeshPro label, and an MRTK Interactable toggle. It has
 * no behavior of its own.
 */
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.HierarchyService;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.HierarchyService
{
	public class MergeRootNodeBehavior : MonoBehaviour 
	{
		public GameObject SelectedBackground;
		public GameObject Selectedforeground;
		public GameObject InActiveBackground;
		public GameObject InActiveforeground;
		public TMP_Text MergeRootNodeLabel;
		public Interactable MergeRootActiveToggle;
	}
}
