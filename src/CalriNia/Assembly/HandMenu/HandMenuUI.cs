/*
 * Exposes the button and solver handler of a hand menu so HandMenuManager can wire and position
 * it.
 */
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;

namespace CalriNia.Assembly.HandMenu
{
    public class HandMenuUI : MonoBehaviour
    {
        [field: SerializeField]
        public Interactable OpenGuiButton { get; set; }

        [field: SerializeField]
        public SolverHandler SolverHandler { get; set; }
    }
}
