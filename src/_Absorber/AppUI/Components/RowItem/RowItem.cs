/*
 * Base class for a row element holding an optional prefix, a description and a main content
 * element, which subclasses supply through the three abstract properties. The constructor builds
 * nothing. A subclass calls Initialize once its properties return their elements, and Initialize
 * names each part, adds its style class and attaches the parts to the row in prefix, description,
 * content order.
 */
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.RowItem
{
    public abstract class RowItem<TPrefix, TDescription, TMainContent> : VisualElement
        where TPrefix : VisualElement where TDescription : VisualElement where TMainContent : VisualElement
    {
        public abstract TPrefix Prefix { get; }
        public abstract TDescription Description { get; }
        public abstract TMainContent MainContent { get; }

        [UxmlAttribute]
        public bool IgnoreLocalization
        {
            // The attribute is stored only as the presence of a style class on the row, so its
            // getter and setter simply check, add or remove that class.
            get => this.HasClass(Style_RowItem.IgnoreLocalization);
            set
            {
                if (!value)
                {
                    this.RemoveClass(Style_RowItem.IgnoreLocalization);
                    return;
                }

                this.AddClass(Style_RowItem.IgnoreLocalization);
            }
        }

        protected RowItem()
        { }

        protected virtual void Initialize()
        {
            var root = this.AddClass(Style_RowItem.RowItemRoot);

            // Prefix may be null, as in RowLabelItem, and naming and styling are then skipped.
            var prefix = Prefix?.SetName("Pre")
                .AddClass(Style_RowItem.Prefix);

            var description = Description.SetName("Descriptor").AddClass(Style_RowItem.Description);

            var content = MainContent.SetName("Main")
                .AddClass(Style_RowItem.Content); 
            root.AddChildren(prefix!, description, content);
        }
    }
}
