/*
 * Immutable positional arguments for creating one content item from a prefab, with an optional
 * label, image, press callback and comparer.
 */
using System;
using System.Collections.Generic;
using _Absorber.Infrastructure.Visual.Abstractions;
using UnityEngine;

namespace _Absorber.Infrastructure.Utility.ContentPopulator
{
	public readonly record struct ContentItemCreationArguments(
		IContentItemBehavior Prefab,
		string Name = null,
		Sprite Image = null,
		bool InitialState = false,
		bool Pressable = false,
		Action<bool> OnPressed = null,
		string Text = null,
		IComparer<string> Comparer = null) : IContentItemCreationArguments
	{
		/// <summary>
		/// Each new instance gets a freshly drawn random ID.
		/// </summary>
		public ContentItemIdentifier Identifier { get; init; } = new();
	}
}
