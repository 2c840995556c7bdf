/*
 * Serializable pair of a StyleSheet asset and a Selected string.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Utility
{
    [Serializable]
    public class StyleClassEntry
    {
        public StyleSheet Sheet;
        public string Selected;
    }
}
