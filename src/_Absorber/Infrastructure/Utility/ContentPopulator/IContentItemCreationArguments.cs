using System;
using System.Collections.Generic;
using _Absorber.Infrastructure.Visual.Abstractions;
using UnityEngine;

namespace _Absorber.Infrastructure.Utility.ContentPopulator
{
    /// <summary>
    /// What a content menu needs to create one entry (an item or a group): the prefab whose
    /// behaviour is instantiated, its identity, texts, image, initial toggle state, press callback
    /// and the comparer that orders its children.
    /// </summary>
    public interface IContentItemCreationArguments
    {
        IContentItemBehavior Prefab { get; }
        ContentItemIdentifier Identifier { get; }
        string Name { get; }
        string Text { get; }
        Sprite Image { get; }
        bool InitialState { get; }
        bool Pressable { get; }
        Action<bool> OnPressed { get; }
        IComparer<string> Comparer { get; }
    }
}
