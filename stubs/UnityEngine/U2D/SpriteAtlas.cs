// Stand-in for Unity's UnityEngine.U2D.SpriteAtlas (core module): sprites looked up by name.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly List<Sprite> m_Sprites = new List<Sprite>();

        public bool isVariant => false;
        public string tag => name;
        public int spriteCount => m_Sprites.Count;

        /// <summary>Host side: adds sprites to the atlas.</summary>
        public void Add(params Sprite[] sprites) => m_Sprites.AddRange(sprites.Where(s => s != null));

        public bool CanBindTo(Sprite sprite) => m_Sprites.Contains(sprite);

        public Sprite GetSprite(string name)
        {
            var s = m_Sprites.FirstOrDefault(x => x.name == name);
            return s == null ? null : Instantiate(s);
        }

        public int GetSprites(Sprite[] sprites)
        {
            int n = System.Math.Min(sprites.Length, m_Sprites.Count);
            // Both GetSprites overloads fill in the atlas's own sprites, not clones, unlike Unity,
            // which fills clones; only GetSprite clones here.
            for (int i = 0; i < n; i++) sprites[i] = m_Sprites[i];
            return n;
        }

        public int GetSprites(Sprite[] sprites, string name)
        {
            var matching = m_Sprites.Where(s => s.name == name).ToArray();
            int n = System.Math.Min(sprites.Length, matching.Length);
            for (int i = 0; i < n; i++) sprites[i] = matching[i];
            return n;
        }
    }
}
