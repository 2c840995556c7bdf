/*
 * Shows RSS feed entries in a virtualized ListView of 20-pixel rows, with an add-feed button
 * underneath. Rows are created by MakeRssEntry and filled by BindRssEntry from RssFeedList, and
 * every row's status change is re-raised as this menu's OnEntryStatusChanged. The button click is
 * re-raised as OnAddUri.
 */
using System;
using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Buttons;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Utility;
using _Absorber.AppUI.Utility.Element;
using Doozy.Runtime.UIElements.Extensions;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Popup.RssMenu {
    public class RssMenu : VisualElement {
        #region Fields
        private ListView _listView;
        private LocalizedButton _addUri;
        #endregion

        #region API
        public event Action<RssMenuEntryData> OnEntryStatusChanged;
        public event Action OnAddUri;
        #endregion

        #region Public 
        public List<RssMenuEntryData> RssFeedList {
            // If the items source is not a List<RssMenuEntryData>, this returns a new empty list
            // each time, so adding to the result would not reach the view.
            get => _listView.itemsSource as List<RssMenuEntryData> ?? new List<RssMenuEntryData>();
            set {
                // Rebuild makes the ListView recreate its rows for the new source; assigning
                // itemsSource alone would not redraw them.
                _listView.itemsSource = value;
                _listView.Rebuild();
            }
        }
        #endregion

        #region Constructors
        public RssMenu() {
            this.AddClass(Style_RssMenu.RssMenuRoot).AddChildren(

                _listView = new ListView {
                    virtualizationMethod = CollectionVirtualizationMethod.FixedHeight,
                    fixedItemHeight = 20,
                }.AddClass(Style_ItemList.ItemListRoot),

                _addUri = new LocalizedButton { LocalizedText = Locale_Labels.AddUriFeed }
                    .DisableElement()
                    .SetButtonType(LocalizedButtonType.Confirm)
                    .AddClass(Style_Label.H4, Style_PopupHandle.NoGap)
            );

            _listView.makeItem = MakeRssEntry;
            _listView.bindItem = BindRssEntry;

            _addUri.clicked += OnAddUriInvoked;
        }
        #endregion

        #region IList Logic
        private void OnAddUriInvoked() {
            OnAddUri?.Invoke();
        }

        private VisualElement MakeRssEntry() {
            var rssEntry = new RssMenuEntry().AddClass(Style_ItemList.Item);

            // The ListView reuses rows while scrolling, so this subscription is made once per
            // created row. Only the bound EntryData changes afterwards.
            rssEntry.OnEntryStatusChanged += OnEntryStatusChangedInvoked;

            return rssEntry;
        }

        private void OnEntryStatusChangedInvoked(RssMenuEntryData entry) {
            OnEntryStatusChanged?.Invoke(entry);
        }

        private void BindRssEntry(VisualElement visualElement, int i) {
            if (visualElement is RssMenuEntry rssEntry) {
                // Each bind reads RssFeedList through its getter, which casts the items source
                // again.
                rssEntry.EntryData = RssFeedList[i];
            }
        }
        #endregion
    }
}
