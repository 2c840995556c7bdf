/*
 * Builds one material per palette color from a shared template and hands them out through typed
 * getters. RebuildCache copies the five serialized colors into a dictionary, then clones the
 * template once per color, names each clone after the template with a suffix, and tints it. Both
 * Awake and OnValidate rebuild the caches only when either dictionary is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace _Absorber.App.Utility
{
    /// <summary>
    /// Pre-Process Materail color and attributes. Avoid run time setting. Reset at runtime.
    /// </summary>
    [CreateAssetMenu(fileName = "ColorPalette", menuName = "ScriptableObjects/UI/ColorPalette", order = 0)]
    [Serializable]
    public class ColorPalette : ScriptableObject
    {
        [Serializable]
        enum Colors{
        WHITE,
        ACCENT_1,
        GREY,
        PRIMARY,
        ACCENT_2
        }

        [SerializeField]
        Color WHITE = new Color(1, 1, 1); //1 1 1
        [SerializeField]
        Color ACCENT_1 = new Color(.5254902f, .7254902f, .9058824f); //134, 185, 231
        [SerializeField]
        Color GREY = new Color(.4f, .4f, .4f); // 102, 102, 102
        [SerializeField]
        Color PRIMARY = new Color(.03529412f, .1019608f, .3607843f); //9 26 92
        [SerializeField]
        Color ACCENT_2 = new Color(.3333333f, .4823529f, .8313726f); //85, 123, 212

        [SerializeField]
        private Material materialTemplate;
        /// <summary>
        /// Unity does not serialize Dictionary fields, so both caches start null after loading and
        /// are rebuilt rather than restored.
        /// </summary>
        [SerializeField]
        private Dictionary<Colors, Material> _matCache;
        [SerializeField]
        private Dictionary<Colors, Color> _colorDict;

        void Awake()
        {
            if(_matCache == null || _colorDict == null)
            {
                RebuildCache();
            }
        }

        /// <summary>
        /// Editing colors in the inspector does not retint materials that are already cached,
        /// because a rebuild happens only when a dictionary is null.
        /// </summary>
        void OnValidate()
        {
            if (_matCache == null || _colorDict == null)
            {
                RebuildCache();
            }
        }

        /// <summary>
        /// Needs materialTemplate assigned, because its name is read for every material. Fresh
        /// dictionaries are made so the Add calls in InitMaterial never meet an existing key.
        /// </summary>
        void RebuildCache()
        {
            _matCache = new Dictionary<Colors, Material>();
            _colorDict = new Dictionary<Colors, Color>();

            // Colors must be filled first, because InitMaterial reads each tint from _colorDict.
            SetColorDict();
            InitMaterial(Colors.WHITE, materialTemplate.name+"_White");
            InitMaterial(Colors.ACCENT_1, materialTemplate.name+"_Accent1");
            InitMaterial(Colors.GREY, materialTemplate.name+"_Grey");
            InitMaterial(Colors.PRIMARY, materialTemplate.name+"_Primary");
            InitMaterial(Colors.ACCENT_2, materialTemplate.name+"_Accent2");
        }

        void SetColorDict()
        {
            _colorDict[Colors.WHITE] = WHITE;
            _colorDict[Colors.ACCENT_1] = ACCENT_1;
            _colorDict[Colors.GREY] = GREY;
            _colorDict[Colors.PRIMARY] = PRIMARY;
            _colorDict[Colors.ACCENT_2] = ACCENT_2;
        }

        void InitMaterial(Colors c, string name)
        {
            Material m = new Material(materialTemplate);
            m.name = name;
            m.color = _colorDict[c];
            _matCache.Add(c, m);
        }

        /// <summary>
        /// The getters read the cache directly and need RebuildCache to have run.
        /// </summary>
        public Material GetWhite() {
            return _matCache[Colors.WHITE];
        }

        public Material GetAccent1() {
            return _matCache[Colors.ACCENT_1];
        }

        public Material GetGrey() {
            return _matCache[Colors.GREY];
        }

        public Material GetPrimary() {
            return _matCache[Colors.PRIMARY];
        }

        public Material GetAccent2() {
            return _matCache[Colors.ACCENT_2];
        }
    }
}
