/*
 * Builds the popup form for creating an asset: name, description and location fields, a divider, a
 * filter field, a block holding a type label, a preview texture and a tree view, then a symbol
 * composite, a spacer, a URL field and a yes/no dropdown. The title goes to the base constructor,
 * and the OK/Cancel footer comes from GenericOkCancelPopupMenu. Every control is a public readonly
 * field, so other code fills the tree, drives the preview and reads values, while this constructor
 * only builds, styles and labels the layout.
 */
using System;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Header;
using _Absorber.AppUI.Builder.Elements.Fields;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Components.Field.CompositeFields.SymbolComposite;
using _Absorber.AppUI.Components.Field.Control.Text.DropdownInput;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Components.Feedbacks.TextureElement;
using _Absorber.AppUI.Components.Field.PresetFields;
using _Absorber.AppUI.Utility.Element;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.PopupMenus
{
    [UxmlElement]
    public partial class AssetCreationMenuElement : GenericOkCancelPopupMenu<GenericHeader>
    {
        /// <summary>
        /// Labeled with the call-sign string below, not the generic name label.
        /// </summary>
        public readonly LocalizedTextField NameField;
        public readonly MediumTextField DescriptionField;
        public readonly CoordinateElement CoordinateField;
        public readonly LocalizedTextField FilterField;
        public readonly TreeView AssetTreeView;
        public readonly SymbolComposite SymbolComposite;
        /// <summary>
        /// Created from the yes/no preset with its label passed in, which is why it gets no
        /// LocalizedText assignment below.
        /// </summary>
        public readonly GenericDropdown<bool> ShowAffinityDropdown;
        public readonly LocalizedTextField UrlInputField;
        public readonly TextureElement PreviewRenderer;

        public AssetCreationMenuElement() : base(Locale_Titles.Assets)
        {
            this.AddClass(Style_AssetEdit.AssetEditRoot);

            NameField = new LocalizedTextField()
                        .AddClass(Style_Field.Row)
                        .IsDefaultFocus();

            DescriptionField = new MediumTextField().AddClass(Style_Field.Row);

            CoordinateField = new CoordinateElement().AddClass(Style_Field.Row);
            
            FilterField = new LocalizedTextField().AddClass(Style_Field.Row);

            CoordinateField = new CoordinateElement().AddClass(Style_Field.Row);

            var divider = new DividerElement();

            // The name lets USS or queries find this block, and the field-root and row classes
            // make it line up with the other field rows.
            var treeViewContainer = new VisualElement().SetName("asset-tree-container")
             .AddClass(Style_AssetEdit.TreeField, Style_Field.FieldRoot, Style_Field.Row);

            var treeLabel = new StyledLabelH4()
             .AddClass(Style_Field.Label);

            PreviewRenderer = new TextureElement()
                .AddClass(Style_AssetEdit.Preview);

            // With FixedHeight virtualization every row counts as 20 tall, so the scroll extent is
            // a product (100 items give 2000) and only rows in view are built; item content has to
            // fit that height.
            AssetTreeView = new TreeView()
                            {
                                fixedItemHeight = 20,
                                virtualizationMethod = CollectionVirtualizationMethod.FixedHeight
                            }
                            .AddClass(Style_Field.Control, Style_Control.ControlRoot, Style_Text.TextControlRoot);

            SymbolComposite = new SymbolComposite();
            // A second divider, used here as spacing before the URL field.
            var urlPadding = new DividerElement();
            ShowAffinityDropdown = LocalizedDropdownPresets
                .YesNoDropdown(Locale_Labels.ShowAffiliation)
             .AddClass(Style_Field.Row);
            UrlInputField = new LocalizedTextField().AddClass(Style_Field.Row);

            // Visual order inside the block: label, then preview, then tree.
            treeViewContainer.AddChildren(treeLabel,PreviewRenderer, AssetTreeView);

            // Body order is the top-to-bottom layout; the dropdown comes after the URL field.
            Body.AddChildren(NameField, DescriptionField, CoordinateField, divider, FilterField, treeViewContainer, SymbolComposite, urlPadding, UrlInputField, ShowAffinityDropdown);

            // Labels are set once all elements exist; the tree block's heading shows the type
            // label.
            treeLabel.LocalizedText = Locale_Labels.Type;
            NameField.LocalizedText = Locale_Labels.CallSign;
            DescriptionField.LocalizedText = Locale_Labels.Description;
            CoordinateField.LocalizedText = Locale_Labels.Location;
            FilterField.LocalizedText = Locale_Labels.Filter;
            UrlInputField.LocalizedText = Locale_Labels.VideoURI;
        }
    }
}
