/*
 * Provides the shared controller behind the feature-creation menus. OnSerialize must run before
 * Bind, since it finds the typed menu element in the visual tree and Bind dereferences it
 * unchecked. Bind fills the layer name, layer dropdown and description from the edit tool, wires
 * the UI callbacks and the tool's geometry event, then runs the subclass hooks; Unbind removes
 * them again. Edits flow one way into the tool's properties, each followed by
 * UpdateFeatureProperties. OK raises CreateFeature with the chosen layer; Cancel or close resets a
 * FeatureObjectEditTool and raises CancelFeature.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.AppUI.Builder.Elements.Geojson;
using _Absorber.AppUI.Utility;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Infrastructure.Maps.GeoJson.Utilities.Tools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UIElements;
using Ulink.Runtime;

namespace _Absorber.AppUI.Controllers.Geojson { 
    public abstract class FeatureCreationMenuBaseController<T> : IFeatureCreationMenuController, IUlinkController where T : FeatureCreationMenuBaseElement {
        /// <summary>
        /// Stays null until OnSerialize assigns it, which is why handlers and subclass hooks check
        /// it first.
        /// </summary>
        protected T MenuElement { get; private set; }
        /// <summary>
        /// Passed as the scale of every name property built in OnNamePropertyUpdated; subclasses
        /// may change it, otherwise it stays 1.
        /// </summary>
        protected float Scale { get; set; } = 1.0f;
        protected readonly BaseFeatureObjectEditTool EditTool;
        
        public bool RuntimeOnly { get; }

        /// <summary>
        /// Kept by reference and handed directly to the dropdown as its choices.
        /// </summary>
        private readonly List<string> _layerNames;
        /// <summary>
        /// Unbind sets all three events to null, so subscribers must attach again after a rebind.
        /// </summary>
        public event Action<LayerName> CreateFeature;
        public event Action CancelFeature;
        public event Action GeometryUpdated;

        protected FeatureCreationMenuBaseController(
            BaseFeatureObjectEditTool editTool, 
            List<string> layerChoices
        )
        {
            EditTool = editTool;
            _layerNames = layerChoices;
        }
        
        public void OnSerialize(VisualElement element) {
            MenuElement = element.Q<T>();
            if (MenuElement == null) {
                // Throws if the tree holds no element of type T, so Bind never runs against a
                // missing menu.
                throw new MissingVisualElement(typeof(T));
            }
        }

        public void Bind() {
            // With no name property on the tool the field is set to null.
            MenuElement.LayerName.value = EditTool.NameProperty?.Name.ToString();
            
            // Load layer options
            MenuElement.LayerDropdown.choices = _layerNames;
            // An empty list leaves the dropdown selection untouched, and OK then wraps whatever
            // value it holds.
            if (_layerNames.Count > 0) {
                MenuElement.LayerDropdown.value = _layerNames[0];  // Set default selection
            }

            // Falls back to an empty string when the tool has no description property.
            MenuElement.DescriptionField.value = EditTool.DescriptionProperty?.Description.ToString() ?? "";
            
            MenuElement.LayerName.RegisterValueChangedCallback(OnTextChangedCallback);
            MenuElement.DescriptionField.RegisterValueChangedCallback(OnDescriptionChangedCallback);
            MenuElement.Footer.OkButton.clicked += OnOkButtonClicked;
            MenuElement.Footer.CancelButton.clicked += OnCancelButtonClicked;
            MenuElement.Header.OnCloseButtonClicked += OnCancelButtonClicked;
            
            // Subclass setup such as slider ranges runs before the first LoadFeatureProperties, so
            // values are loaded into already-configured controls.
            InitializeInternal();
            LoadFeatureProperties();
            // Subscribed after the first load, so LoadFeatureProperties runs again on every
            // geometry update from the tool.
            EditTool.OnGeometryUpdated += LoadFeatureProperties;

            // Clears the EventSystem selection so no previously selected GameObject keeps input
            // focus while the menu is open.
            EventSystem.current.SetSelectedGameObject(null);
        }
        
        public void Unbind() {
            // Returns early when OnSerialize never found a menu element.
            if (MenuElement == null) return;
            
            MenuElement.LayerName.UnregisterValueChangedCallback(OnTextChangedCallback);
            MenuElement.DescriptionField.UnregisterValueChangedCallback(OnDescriptionChangedCallback);
            MenuElement.Footer.OkButton.clicked -= OnOkButtonClicked;
            MenuElement.Footer.CancelButton.clicked -= OnCancelButtonClicked;
            MenuElement.Header.OnCloseButtonClicked -= OnCancelButtonClicked;
            // Setting the events to null drops every outside subscriber at once.
            CreateFeature = null;
            CancelFeature = null;
            GeometryUpdated = null;
            
            UnbindInternal();
            EditTool.OnGeometryUpdated -= LoadFeatureProperties;
        }

        /// <summary>
        /// Only the dropdown value becomes the LayerName; the LayerName text field feeds the
        /// feature's name property instead.
        /// </summary>
        protected virtual void OnOkButtonClicked() {
            if (MenuElement == null) return;
            
            // Trigger the "Create" action
            CreateFeature?.Invoke(new LayerName(MenuElement.LayerDropdown.value));
        }

        protected virtual void OnCancelButtonClicked() {
            // If Tool is a FeatureObjectEditTool, reset the changes
            if (EditTool is FeatureObjectEditTool editTool) {
                editTool.ResetChangesToFeature();
            }
            CancelFeature?.Invoke();
        }

        /// <summary>
        /// Replaces the tool's whole color property, then pushes it to the feature.
        /// </summary>
        protected void OnColorPropertyUpdated(DynamicFeatureColorProperty prop) {
            EditTool.ColorProperty = prop;
            EditTool.UpdateFeatureProperties();
        }

        protected virtual void OnNamePropertyUpdated() {
            if (MenuElement == null) return;
            // The name property is rebuilt from the text and Scale, so any scale stored on the
            // tool before is replaced by Scale.
            DynamicFeatureNameProperty nameProp = new DynamicFeatureNameProperty(MenuElement.LayerName.value, Scale);
            EditTool.NameProperty = nameProp;
            EditTool.UpdateFeatureProperties();
        }

        private void OnTextChangedCallback(ChangeEvent<string> changeEvent) {
            OnNamePropertyUpdated();
            // Stops the change event from bubbling to ancestor elements.
            changeEvent.StopPropagation();
        }
        
        private void OnDescriptionChangedCallback(ChangeEvent<string> changeEvent) {
            if (MenuElement == null) return;
            
            // Built from the event's new value rather than from the field.
            DynamicFeatureDescriptionProperty descProp = new DynamicFeatureDescriptionProperty(changeEvent.newValue);
            EditTool.DescriptionProperty = descProp;
            EditTool.UpdateFeatureProperties();
        }

        /// <summary>
        /// Subclasses call this after editing geometry to notify GeometryUpdated subscribers.
        /// </summary>
        protected void OnGeometryUpdate() {
            GeometryUpdated?.Invoke();
        }
        
        protected abstract void InitializeInternal();
        
        /// <summary>
        /// DynamicFeatureProperties should be synced one-way, with the Tool mostly as the source of truth.
        /// </summary>
        protected abstract void LoadFeatureProperties();
        
        protected abstract void UnbindInternal();
    }
    
    /// <summary>
    /// Wraps a layer string with value equality: two instances are equal when their strings compare
    /// equal under the default string comparer, and a null string hashes without throwing. ToString
    /// gives, for example, LayerName { layerName = Roads }.
    /// </summary>
    public readonly struct LayerName : IEquatable<LayerName>
    {
        public string layerName { get; init; }
        public LayerName(string layerName)
        {
            this.layerName = layerName;
        }

        public override string ToString()
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append("LayerName");
            stringBuilder.Append(" { ");
            // PrintMembers returns true, so a space always precedes the closing brace.
            if (PrintMembers(stringBuilder))
            {
                stringBuilder.Append(' ');
            }
            stringBuilder.Append('}');
            return stringBuilder.ToString();
        }
        
        private bool PrintMembers(System.Text.StringBuilder builder)
        {
            builder.Append("layerName = ");
            // Appended as an object, so a null name adds nothing.
            builder.Append((object)layerName);
            return true;
        }
        public static bool operator !=(LayerName left, LayerName right)
        {
            return !(left == right);
        }
        public static bool operator ==(LayerName left, LayerName right)
        {
            return left.Equals(right);
        }
        public override int GetHashCode()
        {
            return System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(layerName);
        }
        public override bool Equals(object obj)
        {
            return obj is LayerName other && Equals(other);
        }
        public bool Equals(LayerName other)
        {
            return System.Collections.Generic.EqualityComparer<string>.Default.Equals(layerName, other.layerName);
        }
        public void Deconstruct(out string layerName)
        {
            layerName = this.layerName;
        }
    }
}
