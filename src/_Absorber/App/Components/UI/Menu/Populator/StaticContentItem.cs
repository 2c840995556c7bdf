/*
 * Holds one menu entry configured in the inspector: a serialized name and a Behaviour cast on
 * every read to IContentItemBehavior, which throws if the Behaviour does not implement it.
 */
using System;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.Infrastructure.Visual.Abstractions;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Populator
{
    [Serializable]
    public class StaticContentItem
    {
        [SerializeField]
        private string _name;

        public ContentItemIdentifier Identifier { get; init; }

        public string Name => _name;

        [SerializeField]
        private Behaviour _itemButton;

        public IContentItemBehavior ItemBehavior => (IContentItemBehavior)_itemButton;
    }
}
