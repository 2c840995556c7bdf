using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.FileBrowser
{
    /// <summary>
    /// A row of the file browser list: one FileBrowserListItemContainer with its name, extension, size, date and category
    /// icon. Its button picks the entry (a folder opens, a file is picked); a file's check box ticks it for opening together.
    /// Scale reads sizeDelta, so the item must sit on a RectTransform.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class FileBrowserListItem : CalriNiaGUIElement, IListItem
    {
        [SerializeField] private TMP_Text _nameLabel;
        [SerializeField] private TMP_Text _extensionLabel;
        [SerializeField] private TMP_Text _sizeLabel;
        [SerializeField] private TMP_Text _dateLabel;
        [SerializeField] private MeshRenderer _icon;
        [SerializeField] private CalriNiaAction _selectButton;
        [SerializeField] private CalriNiaAction _multipleFileToggle;

        private FileBrowserListItemContainer _container;
        private FileBrowserListItemActions _actions;
        private bool _isEnabled = true;

        public object Value { get => _container; set { _container = (FileBrowserListItemContainer)value; UpdateItem(); } }

        public CalriNiaScrollableListActionsContainer ListItemActionContainer { get => _actions; set => _actions = value as FileBrowserListItemActions; }

        public Vector2 Scale => (transform as RectTransform).sizeDelta;

        public bool IsEmpty { get; set; }

        public bool IsDestroyed { get; private set; }

        GameObject IListItem.gameObject => base.gameObject;

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                _selectButton.SetEnable(value);
                _multipleFileToggle.SetEnable(value);
            }
        }

        /// <summary>
        /// The buttons are rebound on every update so they always report the current entry. Only files can be ticked.
        /// </summary>
        public void UpdateItem()
        {
            if (_container == null) return;

            _nameLabel.text = _container.FileIOElement.DisplayName;
            _extensionLabel.text = _container.FileExtension;
            _sizeLabel.text = _container.FileSize > 0 ? $"{_container.FileSize / 1024f:0.#} KB" : "";
            _dateLabel.text = _container.FileDate == default ? "" : _container.FileDate.ToString("g");
            _icon.sharedMaterial = _container.IconMaterial;
            _selectButton.SetAction(() => _actions?.OnFileIOElementSelect?.Invoke(_container.FileIOElement));

            bool isFile = _container.FileIOElement is ICalriNiaFile;
            _multipleFileToggle.gameObject.SetActive(isFile);
            _multipleFileToggle.SetToggledState(_container.IsMultipleFileToggle);
            _multipleFileToggle.SetAction(FileChecked);
        }

        private void FileChecked()
        {
            _container.IsMultipleFileToggle = !_container.IsMultipleFileToggle;
            _multipleFileToggle.SetToggledState(_container.IsMultipleFileToggle);
            _actions?.OnFileIOElementChecked?.Invoke(_container.IsMultipleFileToggle, _container.FileIOElement);
        }

        public void ShowItem(bool value)
        {
            gameObject.SetActive(value);
            UpdateItem();
        }

        public void RefreshScale()
        {
        }

        public override void OnDestroy()
        {
            IsDestroyed = true;
            base.OnDestroy();
        }
    }
}
