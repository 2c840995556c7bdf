/*
 * Drives the popup used to create a new locatable from a toolbox entry. After OnSerialize finds
 * the menu element, Bind builds a tree controller over the asset tree and hooks the symbol, name,
 * coordinate and button events. Unbind undoes this, drops every external subscriber to this
 * controller's events and releases the menu, so OnSerialize must run again before the next Bind.
 * Choosing a tree entry records the selection and starts an async preview render. Unless the user
 * has typed a name, it also fills the name from the entry's blueprint. The properties read and
 * write the form fields directly and fall back to defaults when no menu is held.
 */
using System;
using System.Threading;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Components.Field.CompositeFields.SymbolComposite;
using _Absorber.AppUI.Components.Field.Utils;
using _Absorber.AppUI.Components.Property.UserPreference;
using _Absorber.AppUI.Controllers.Popup.MenuPopup.SubControllers;
using _Absorber.AppUI.Utility;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.AbsorberApp.Previews;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxEntry;
using Cysharp.Threading.Tasks;
using Ulink.Runtime;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.Popup.MenuPopup
{
    public class AssetCreationMenuController : IUlinkController
    {
        public bool RuntimeOnly { get; }

        public event Action CancelLocatable;
        public event Action CreateLocatable;

        public event Action<NetworkLocation> LocationUpdated;

        private AssetCreationMenuElement _menu; // In UXML
        private AssetCreationTreeViewController _treeController; // Tree
        private ToolboxPreviewRenderer _currentPreview; // Preview

        /// <summary>
        /// Replaced on every tree selection. Cancelling the old source tells a preview render that
        /// is still running that its result is stale.
        /// </summary>
        private CancellationTokenSource _cts = new();
        public ToolBoxEntrySO CurrentSelection { get; private set; }
        public bool IsTreeLoaded => _treeController?.IsLoaded ?? false;
        public string LocatableName
        {
            get => _menu?.NameField.value ?? string.Empty;
            // Writes without notify, so filling in a blueprint name does not pass through
            // NameChangedEvent and set HasCustomName.
            set => _menu?.NameField.SetValueWithoutNotify(value);
        }

        public SymbolCompositeData Symbol
        {
            get => _menu?.SymbolComposite.value ?? default;
            set => _menu?.SymbolComposite.SetValueWithoutNotify(value);
        }

        public string Description
        {
            get => _menu?.DescriptionField.value ?? string.Empty;
            set => _menu?.DescriptionField.SetValueWithoutNotify(value);
        }

        public NetworkLocation Location
        {
            get => _menu?.CoordinateField.value ?? default;
            set => _menu?.CoordinateField.SetValueWithoutNotify(value);
        }

        public string VideoUrl
        {
            // Unlike the other text properties, this yields null rather than an empty string when
            // no menu is held.
            get => _menu?.UrlInputField.value ?? null;
            set => _menu?.UrlInputField.SetValueWithoutNotify(value);
        }
        public int SelectionId
        {
            get => _menu?.AssetTreeView.selectedIndex ?? -1;
            // Selects a single index without raising the tree view's selection events. Reads give
            // -1 when no menu is held.
            set => _menu?.AssetTreeView.SetSelectionWithoutNotify(new[] { value });
        }

        /// <summary>
        /// Locatable names, if otherwise provided, will not default to the blueprint name when changed.
        /// </summary>
        public bool HasCustomName { get; set; }
        public const int DefaultAffiliation = 3; // Default affiliation for new locatables.

        public void OnSerialize(VisualElement element)
        {
            _menu = element.Q<AssetCreationMenuElement>();
            if (_menu is null) throw new MissingVisualElement(typeof(AssetCreationMenuElement));
        }

        public void Bind()
        {
            _treeController = new AssetCreationTreeViewController();
            // There is no null check here: Bind relies on OnSerialize having found the menu, since
            // OnSerialize throws otherwise.
            _treeController.Initialize(_menu.AssetTreeView);
            _menu.AssetTreeView.userData = _treeController;
            _treeController.SelectionChanged += OnTreeSelectionChanged;

            _menu.SymbolComposite.OnValueChanged += OnSymbolChanged;
            _menu.Header.OnCloseButtonClicked += CancelLocatableAction;
            _menu.Footer.CancelButton.clicked += CancelLocatableAction;
            _menu.Footer.OkButton.clicked += CreateLocatableAction;
            _menu.NameField.RegisterValueChangedCallback(NameChangedEvent);
            _menu.CoordinateField.RegisterValueChangedCallback(LocationChangedEvent);
        }

        public void Unbind()
        {
            if (_treeController is not null)
            {
                _treeController.SelectionChanged -= OnTreeSelectionChanged;
                _treeController.Unbind();
            }
            _treeController = null;
            CreateLocatable = null;
            CancelLocatable = null;
            LocationUpdated = null;

            ClearPreview();
            _currentPreview = null;

            if (_menu is null) return;
            _menu.SymbolComposite.OnValueChanged -= OnSymbolChanged;
            _menu.Header.OnCloseButtonClicked -= CancelLocatableAction;
            _menu.Footer.CancelButton.clicked -= CancelLocatableAction;
            _menu.Footer.OkButton.clicked -= CreateLocatableAction;
            _menu.NameField.UnregisterValueChangedCallback(NameChangedEvent);
            _menu.CoordinateField.UnregisterValueChangedCallback(LocationChangedEvent);
            _menu = null;
        }

        private void NameChangedEvent(ChangeEvent<string> evt)
        {
            // Only user edits reach here. Clearing the name, or leaving only whitespace, turns
            // auto naming back on, so the next tree selection fills in the blueprint name again.
            HasCustomName = !string.IsNullOrWhiteSpace(evt.newValue); // A non-empty name stops auto naming.
        }
        private void CancelLocatableAction() => CancelLocatable?.Invoke();
        private void CreateLocatableAction() => CreateLocatable?.Invoke();

        private void OnSymbolChanged(AbsValueFieldChange<SymbolCompositeData> evt)
        {
            // Stores the last chosen affiliation as a user preference, as its integer value.
            UserPreferenceInts.Instance.SetPreference(UserPreferenceIntKey.AssetAffiliation, (int)evt.NewValue.Affiliation);
        }

        private void OnTreeSelectionChanged(ToolBoxEntrySO entry)
        {
            CurrentSelection = entry;

            // Cancels before replacing, so an earlier preview that finishes later fails its token
            // check and is discarded instead of overwriting the newer one.
            _cts.Cancel();
            _cts.Dispose();
            _cts = new CancellationTokenSource();
            if (entry != null)
                CreatePreview(entry, _cts.Token).Forget();

            // A null entry still sets CurrentSelection to null and cancels any pending preview,
            // but it leaves the name untouched.
            if (entry == null || HasCustomName) return;

            var blueprint = entry.GetBlueprint();
            if (blueprint == null) return;

            LocatableName = blueprint.BlueprintName;
        }

        private async UniTaskVoid CreatePreview(ToolBoxEntrySO entry, CancellationToken token)
        {
            // Disposes the previous renderer and clears the shown texture before the new render
            // starts.
            ClearPreview();
            _currentPreview = new ToolboxPreviewRenderer(entry);
            var renderTexture = await _currentPreview.GetPreviewRenderAsync(token);

            // During the await, the selection may have changed or Unbind may have released the
            // menu. The texture is applied only if neither happened.
            if (token.IsCancellationRequested || _menu is null)
                return;

            _menu.PreviewRenderer.SetTexture(renderTexture);
        }

        private void ClearPreview()
        {
            _menu?.PreviewRenderer.ClearTexture();
            _currentPreview?.Dispose();
        }

        private void LocationChangedEvent(ChangeEvent<NetworkLocation> evt)
        {
            // Ignores change events where the value did not actually differ, so listeners hear
            // only about real moves.
            if (evt.previousValue == evt.newValue) return;
            LocationUpdated?.Invoke(evt.newValue);
        }
    }
}
