/*
 * Wraps a random uint ID drawn at construction; default(ContentItemIdentifier) skips the
 * constructor and has ID 0.
 */
using System;
using UnityEngine;

namespace _Absorber.Infrastructure.Utility.ContentPopulator
{
	public readonly record struct ContentItemIdentifier
	{
		public readonly uint ID = (uint)UnityEngine.Random.Range(0f, UInt32.MaxValue);
		
		public ContentItemIdentifier()
		{
		}
	}
}
