using System;
using System.Collections.Generic;
using _Absorber.Infrastructure.Visual.Abstractions;
using UnityEngine;

namespace _Absorber.Infrastructure.Utility.ContentPopulator
{
    /// <summary>
    /// What a content list needs to create one entry (a single item or a group): the prefab to
    /// take from the pool, its name, text and image, its first toggle state, and whether and how
    /// it reacts to a press.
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
