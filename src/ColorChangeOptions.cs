/*
 * Asset type holding a hex color string and a condition flag.
 */
using UnityEngine;

[System.Serializable]
public class ColorChangeOptions : ScriptableObject
{
    public string hex;
    public bool condition;
}
