// Stand-in for Ulink's Ulink.Runtime.IUlinkController (UI Toolkit controller binding library): the logic object bound to a visual element.
using UnityEngine.UIElements;

namespace Ulink.Runtime
{
    public interface IUlinkController
    {
        /// <summary>True for controllers that only run in play mode, not in the UI editor.</summary>
        bool RuntimeOnly { get; }

        /// <summary>Receives the element the controller is attached to, before any Bind.</summary>
        void OnSerialize(VisualElement element);

        /// <summary>Called while the element is attached to a panel.</summary>
        void Bind();

        /// <summary>Called when the element leaves its panel.</summary>
        void Unbind();
    }
}
