/*
 * Looks up a sprite in an atlas by a case-insensitive substring of its name. It returns the first
 * match in the order GetSprites fills the array. A null atlas or a blank name gives null.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.U2D;

namespace _Absorber.Core.Utility.Extensions.SpriteAtlas
{
    public static class AtlasExtensions
    {
        public static Sprite FindSprite(this UnityEngine.U2D.SpriteAtlas atlas, string name)
        {
            if (atlas == null || string.IsNullOrWhiteSpace(name))
            {
                return null;
            }

            var sprites = new Sprite[atlas.spriteCount];

            atlas.GetSprites(sprites);

            var searchTerm = name.ToLower();

            foreach (var x in sprites)
            {
                if (x == null)
                {
                    continue;
                }

                // This is a substring test, so "tree" matches "Tree_01" as well as "BigTree". When
                // several sprites match, the first one wins.
                if (x.name.ToLower().Contains(searchTerm))
                {
                    return x;
                }
            }

            return null;
        }
    }
}
