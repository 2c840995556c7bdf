/*
 * Builds a tileset adjustment popup with an OK/Cancel footer. It holds a position editor formatted
 * in meters, a rotation editor formatted in degrees, a quality dropdown, and a scale field that
 * starts at 1. Both vector editors get the same direction labels, paired as south/north, west/east
 * and down/up on their top, middle and bottom rows. The inputs are public read-only fields for
 * outside code to read and set. The same lazily created, session-reset static logger is used here
 * as in the other menus.
 */
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Footer;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Header;
using _Absorber.AppUI.Builder.Elements.Fields.Abstract;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Components.Field.Control.Text.DropdownInput;
using _Absorber.AppUI.Components.Field.PresetFields;
using _Absorber.AppUI.Components.Field.Utils.Enums;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Extensions.Logging;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.PopupMenus
{
    [UxmlElement, AbsLog]
    public partial class TilesetAdjustmentMenuElement : GenericPopupMenu<GenericHeader, OkCancelButtonGroupElement>
    {
        private static ILogger Logger => _loggerLazy.Value;

        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<TilesetAdjustmentMenuElement>);

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // When domain reload is off, a logger left over from an earlier play session is
            // discarded so the next read creates a new one.
            if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<TilesetAdjustmentMenuElement>);
        }
        
        public readonly Vector3AdjustmentElement LocationAdjustmentElement;
        public readonly Vector3AdjustmentElement DegreeAdjustmentElement;
        public readonly GenericDropdown<Quality> QualityDropdown;
        public readonly LocalizedFloatField ScaleField;
        
        public TilesetAdjustmentMenuElement() : base(Locale_MenuTitles.TileAdjustment)
        {
            this.AddClass(Style_TilesetEdit.TilesetEditRoot);
            // The position editor uses the meter formatter and the rotation editor uses the degree
            // formatter. The two pass different boolean arguments.
            LocationAdjustmentElement = new Vector3AdjustmentElement(new MeterDistanceFieldFormatter(), false).AddClass(Style_Field.Column);
            DegreeAdjustmentElement = new Vector3AdjustmentElement(new DegreeFieldFormatter(), true).AddClass(Style_Field.Column);
            QualityDropdown = LocalizedDropdownPresets.QualityDropdown(Locale_Labels.Quality);
            ScaleField = new LocalizedFloatField();
            Body.AddChildren(LocationAdjustmentElement, DegreeAdjustmentElement, QualityDropdown, ScaleField);
            LocationAdjustmentElement.LocalizedText = Locale_Labels.Location;
            DegreeAdjustmentElement.LocalizedText = Locale_Labels.Rotation;
            // Each chained assignment gives both editors the same label. For example, both top
            // rows read South on the left and North on the right.
            LocationAdjustmentElement.TopFieldLeftText = DegreeAdjustmentElement.TopFieldLeftText = Locale_Labels.South;
            LocationAdjustmentElement.TopFieldRightText = DegreeAdjustmentElement.TopFieldRightText = Locale_Labels.North;
            LocationAdjustmentElement.MiddleFieldLeftText = DegreeAdjustmentElement.MiddleFieldLeftText = Locale_Labels.West;
            LocationAdjustmentElement.MiddleFieldRightText =DegreeAdjustmentElement.MiddleFieldRightText = Locale_Labels.East;
            LocationAdjustmentElement.BottomFieldLeftText = DegreeAdjustmentElement.BottomFieldLeftText = Locale_Labels.Down;
            LocationAdjustmentElement.BottomFieldRightText = DegreeAdjustmentElement.BottomFieldRightText = Locale_Labels.Up;
            ScaleField.LocalizedText = Locale_Labels.Scale;
            // Scale starts at 1, which leaves the size unchanged until the user edits it.
            ScaleField.value = 1f;
            QualityDropdown.AddClass(Style_Field.Column);
            ScaleField.AddClass(Style_Field.Column);
            // SpaceBetween pushes the footer's first and last children to opposite ends.
            Footer.JustifyContent(Justify.SpaceBetween);
        }
    }
}
