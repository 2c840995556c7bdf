/*
 * Serializable inspector entry that binds one mode to its panel mediator and header tab. The
 * window handler looks entries up by Mode and uses the first match.
 */
using System;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.MultiPanelWindow
{
    [Serializable]
    public abstract class BasePanelModeContainer<T> where T : Enum
    {
        [SerializeField]
        private T _mode;
        public T Mode => _mode;

        [SerializeField]
        private BasePanelMediator _panelMediator;
        public BasePanelMediator PanelMediator => _panelMediator;

        [SerializeField]
        private HeaderTabs.HeaderTabContent _headerTabContent;
        public HeaderTabs.HeaderTabContent HeaderTabContent => _headerTabContent;
    }
}
