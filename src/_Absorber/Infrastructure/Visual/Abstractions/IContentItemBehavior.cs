using System;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using UnityEngine;

namespace _Absorber.Infrastructure.Visual.Abstractions
{
    /// <summary>
    /// The behaviour of one entry of a content menu (a button, toggle or group header): it is set up
    /// from its creation arguments, shows a text and images, can be toggled, enabled or disabled,
    /// and reports presses and right clicks.
    /// </summary>
    public interface IContentItemBehavior
    {
        bool IsToggled { get; set; }
        string Text { get; }
        GameObject GameObject { get; }
        Behaviour Behaviour { get; }

        void SetText(string text);
        void SetImage(Sprite texture);
        void SetImage(int imageId, Sprite texture);
        void Enable();
        void Disable();
        void RegisterInteraction(Action<bool> callback);
        void RegisterRightClickInteraction(Action callback);
        void InitializeBehavior(IContentItemCreationArguments creationArguments);
    }
}
