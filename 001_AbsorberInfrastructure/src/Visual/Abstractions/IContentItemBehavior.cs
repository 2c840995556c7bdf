using System;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using UnityEngine;

namespace _Absorber.Infrastructure.Visual.Abstractions
{
    /// <summary>
    /// The component behind one entry of a content list (a button, a toggle, a pooled menu): the
    /// populator sets it up from its creation arguments, shows its text and image, toggles and
    /// enables it, and hands it the callbacks for a press and a right click.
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
