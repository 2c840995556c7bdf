/*
 * Builds a tabbed settings panel where each tab button shows its own panel and hides the others.
 * Awake first drops the tabs whose module flags do not match the application's enabled flags, then
 * attaches click listeners only to the tabs that remain. Start selects the first remaining tab.
 * Dropped tabs are either destroyed or left disabled and hidden, depending on
 * deleteUnflaggedItems.
 */
using _Absorber.Core.Submodules.Primitives;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Settings_Menu
{

    public class TabPanelController : MonoBehaviour
    {
        [Serializable]
        public struct TabPanelModel
        {
            public Microsoft.MixedReality.Toolkit.UI.Interactable tabButton;
            public ModuleFlags showFlags;
            public GameObject tabPanel;
        }

        /// <summary>
        /// Entries removed by FilterByFlag are gone from this list, so an index refers to a
        /// position among the tabs that remain.
        /// </summary>
        public List<TabPanelModel> TabsAndPanels = new();

        public GridObjectCollection buttonCollection;
        public bool deleteUnflaggedItems;

        public void Awake()
        {
            FilterByFlag();
            SetupListener();
        }

        public void Start()
        {
            // Select the first panel
            if (TabsAndPanels.Count > 0)
            {
                OnTabSelect(TabsAndPanels[0]);
            }
        }

        private void SetupListener()
        {
            foreach (var panel in TabsAndPanels)
            {
                // Each iteration has its own foreach variable, so every listener selects its own
                // tab rather than the last one.
                panel.tabButton.OnClick.AddListener(() => OnTabSelect(panel));
            }
        }

        private void FilterByFlag()
        {
            HideAllPanels();

            var flags = ApplicationSettingsManager.Instance.GetModuleFlags();
            // The loop walks a copy because entries are removed from the list during iteration. A
            // tab stays if its flags are None or share at least one bit with the enabled flags,
            // for example showFlags A|B with enabled B.
            foreach (var panel in TabsAndPanels.ToArray())
            {
                // If it ISN'T supposed to be shown...
                if (panel.showFlags != ModuleFlags.None && (panel.showFlags & flags) == 0)
                {
                    TabsAndPanels.Remove(panel);

                    if (deleteUnflaggedItems)
                    {
                        // Unity delays Destroy until the end of the frame, so the objects are
                        // detached first and the grid rebuild below no longer lays them out.
                        panel.tabPanel.transform.parent = null;
                        panel.tabButton.gameObject.transform.parent = null;
                        UnityEngine.Object.Destroy(panel.tabPanel);
                        UnityEngine.Object.Destroy(panel.tabButton.gameObject);
                    }
                    else
                    {
                        panel.tabButton.IsEnabled = false;
                        panel.tabPanel.SetActive(false);
                    }
                }
            }

            // All remaining panels stay active until Start, when OnTabSelect hides every panel but
            // the first.
            ShowAllPanels();
            if (buttonCollection != null)
                buttonCollection.UpdateCollection();
        }

        public void OnTabSelect(int index)
        {
            OnTabSelect(TabsAndPanels[index]);
        }

        public void OnTabSelect(TabPanelModel tabPanel)
        {
            // Hiding everything first leaves exactly one panel visible and one button toggled.
            HideAllPanels();

            // Show and Set Highlight
            tabPanel.tabPanel.SetActive(true);
            tabPanel.tabButton.IsToggled = true;
        }

        private void HideAllPanels()
        {
            foreach (var panel in TabsAndPanels)
            {
                panel.tabPanel.SetActive(false);
                panel.tabButton.IsToggled = false;
            }
        }

        private void ShowAllPanels()
        {
            foreach (var panel in TabsAndPanels)
            {
                panel.tabPanel.SetActive(true);
            }
        }
    }
}
