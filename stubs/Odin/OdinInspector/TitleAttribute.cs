// Stand-in for Odin Inspector's Sirenix.OdinInspector.TitleAttribute: inspector heading; no behaviour at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class TitleAttribute : Attribute
    {
        /// <summary>
        /// The alignment, horizontal line and bold arguments are ignored here; Odin keeps them.
        /// </summary>
        public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left, bool horizontalLine = true, bool bold = true)
        {
            Title = title;
            Subtitle = subtitle;
        }

        public string Title { get; }
        public string Subtitle { get; }
    }

    public enum TitleAlignments
    {
        Left,
        Centered,
        Right,
        Split,
    }
}
