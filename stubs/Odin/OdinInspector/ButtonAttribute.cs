// Stand-in for Odin Inspector's Sirenix.OdinInspector.ButtonAttribute: inspector button for a method; no behaviour at run time.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string name = null, int order = 0)
        {
            Name = name;
            Order = order;
        }

        public ButtonAttribute(ButtonSizes size)
        {
            ButtonHeight = (int)size;
        }

        public string Name { get; set; }
        public int Order { get; set; }
        public int ButtonHeight { get; set; }
        public bool Expanded { get; set; }
        public ButtonStyle Style { get; set; }
    }
}
