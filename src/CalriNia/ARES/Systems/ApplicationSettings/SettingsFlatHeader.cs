/*
 * Builds a row of header tabs from SettingsHeaderStruct entries and tracks which tab is
 * highlighted. Initialize instantiates one prefab per header under Content, stores each ConfigTab
 * in header order and wires its click to SetTabSelected with its index. Selecting a tab moves the
 * highlight off the previously selected tab. It then asks the shared actions to load the settings
 * for that header's name.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
    /// <summary> Template element for all headers tabs flat </summary>
    public class SettingsFlatHeader<T> : CalriNiaGUIElement where T : BaseCalriNiaGUIMediator
    {
        /// <summary> Header content, inside it instances of ConfigTabs are spawning </summary>
        public RectTransform Content;

        public List<ConfigTab> ConfigTabs = new List<ConfigTab>();

        [SerializeField]
        private List<SettingsHeaderStruct> _headers;

        private SettingsGUIActions<T> _actions;

        private int _currentSelectedTabIndex;


        /// <summary> Initialize config prefab as tab depends on `headers` count </summary>
        /// <param name="prefab">Config prefab </param>
        /// <param name="headers"> Names current headers list</param>
        /// <param name="actions"> Actions invoked on tab selection</param>
        public void Initialize(GameObject            prefab,
                               List<SettingsHeaderStruct> headers,
                               SettingsGUIActions<T> actions)
        {
            _headers = headers;
            _actions = actions;

            for (var i = 0; i < _headers.Count; i++)
            {
                var label = Instantiate(prefab, Content);
                var configTab = label.GetComponent<ConfigTab>();
                ConfigTabs.Add(configTab);
                ConfigureHeaderTab(i);
            }
        }

        protected virtual void ConfigureHeaderTab(int headerIndex)
        {
            // Each call overwrites the selected index, so after Initialize it points at the last
            // header. That last tab is the one the first SetTabSelected call un-highlights.
            _currentSelectedTabIndex = headerIndex;

            ConfigTabs[headerIndex].InitLabelText(_headers[headerIndex].LocaID, _headers[headerIndex].IconTexture);
            var interactableComponent = ConfigTabs[headerIndex].GetComponentInChildren<Microsoft.MixedReality.Toolkit.UI.Interactable>();

            // Clearing OnClick first keeps a reconfigured tab from stacking listeners. The lambda
            // captures this call's own headerIndex parameter.
            interactableComponent.OnClick.RemoveAllListeners();
            interactableComponent.OnClick.AddListener(() => SetTabSelected(headerIndex));
        }

        protected bool IsVrHeader(int headerIndex)
        {
            // Depends on header order: the VR header is last, e.g. index 4 of 5 headers.
            return headerIndex == _headers.Count - 1;
        }

        protected bool IsArHeader(int headerIndex)
        {
            // The AR header is second to last: with 5 headers, that is index 3.
            return headerIndex == _headers.Count - 2;
        }

        public void SetTabSelected(int tabIndex)
        {
            var category = _headers[tabIndex].HeaderName;

            ConfigTabs[_currentSelectedTabIndex].HighlightedBackground.SetActive(false);
            ConfigTabs[tabIndex].HighlightedBackground.SetActive(true);

            _currentSelectedTabIndex = tabIndex;

            _actions.LoadSettingsContainer.Invoke(category);
        }
    }
}
