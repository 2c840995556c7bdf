/*
 * Implements the controller contract with empty members, so binding it to an element adds no
 * behaviour.
 */
using JetBrains.Annotations;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.Topbar;

[UsedImplicitly]
public class SlideshowController : IUlinkController
{
    public bool RuntimeOnly { get; }

    public void OnSerialize(VisualElement element)
    {
    }

    public void Bind() { }

    public void Unbind() { }
}
