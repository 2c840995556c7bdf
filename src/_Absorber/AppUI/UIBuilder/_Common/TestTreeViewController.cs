/*
 * Supplies the row visuals for an asset tree view. Each row is a Label, and binding writes a
 * display name taken from the item's toolbox entry when it has one, otherwise from its group id.
 */
using System;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.UIBuilder._Common.Utils;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Infrastructure.AbsorberApp.ToolBox;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxEntry;
using _Absorber.Infrastructure.Groups;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder._Common
{
    public class TestTreeViewController : AssetTreeViewControllerBase
    {
        protected override void BindItem(VisualElement visualElement, AssetTreeViewItem item)
        {
            // A non-Label element fails on the cast itself, so only a null element reaches the
            // check below.
            var label = (Label)visualElement;

            if (label == null)
            {
                throw new ArgumentNullException();
            }

            // Precedence: the blueprint name first, then the entry's own name when GetBlueprint
            // returns null or its BlueprintName is null, then groupId.name when there is no
            // toolbox entry at all.
            var displayText =
                item.toolboxItem != null
                    ? item.toolboxItem.GetBlueprint()?.BlueprintName ?? item.toolboxItem.name
                    : item.groupId.name;

            label.text = displayText;
        }

        protected override VisualElement MakeItem()
        {
            return new Label();
        }
    }
}
