/*
 * Axis along which a resize applies: horizontal or vertical.
 */
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Manipulators
{
    public enum ResizeDirection { Horizontal, Vertical }
}
