/*
 * Immutable argument bundle for a content group: its prefab, label, image, press behaviour and the
 * child items it holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Infrastructure.Visual.Abstractions;
using UnityEngine;

namespace _Absorber.Infrastructure.Utility.ContentPopulator
{
	public readonly record struct ContentGroupCreationArguments : IContentItemCreationArguments
	{
		public ContentGroupCreationArguments(IContentItemBehavior prefab,
			string text = "",
			Sprite image = null,
			bool initialState = false,
			bool pressable = false,
			Action<bool> onPressed = null,
			IEnumerable<ContentItemCreationArguments> items = null,
			IComparer<string> comparer = null)
		{
			// A null items argument becomes an empty sequence, so this constructor never leaves
			// Items null.
			Items = items ?? Enumerable.Empty<ContentItemCreationArguments>();
			Prefab = prefab;
			// The text parameter goes into Name; Text keeps its null initializer.
			Name = text;
			Image = image;
			// Passing a callback makes the group pressable even when pressable is false.
			Pressable = pressable || onPressed is not null;
			InitialState = initialState;
			OnPressed = onPressed;
			Comparer = comparer;
		}
		
		public IContentItemBehavior Prefab { get; init; }
		/// <summary>
		/// Each construction draws a new random identifier.
		/// </summary>
		public ContentItemIdentifier Identifier { get; init; } = new();
		public bool Pressable { get; init; }
		
		public string Name { get; init; }
		public string Text { get; init; } = null;
		public Sprite Image { get; init; }
		public bool InitialState { get; init; }
		public Action<bool> OnPressed { get; init; }
		public IComparer<string> Comparer { get; init; }
		
		public IEnumerable<ContentItemCreationArguments> Items { get; init; }
	}

}
