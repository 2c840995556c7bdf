/*
 * Serializable data for drop-downs: a container holding an item list, and per-item settings for an
 * icon texture or sprite, localized or plain text, and device-related flags. UseIcon, UseLocaID
 * and UseText default to true, and DeviceModel defaults to Both.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.GlobalGUI.DropDowns
{
    [Serializable]
    public class DropDownContainer
    {
        public List<DropDownItemContainer> DropDownItems;
    }

    [Serializable]
    public class DropDownItemContainer
    {
        public Texture Icon;
        public LocalizedString LocalizedString;
        public string Text;
        public Sprite IconSprite;
        public bool HideOnHoloLens;
        public bool IsDeviceDependent;
        public bool UseIcon = true;
        public bool UseLocaID = true;
        public bool UseText = true;
        public DeviceModel DeviceModel = DeviceModel.Both;

        /// <summary>
        /// Builds a plain-text item: clearing UseLocaID makes the header show Text, while UseIcon
        /// stays true.
        /// </summary>
        public DropDownItemContainer(Sprite iconSprite, string text)
        {
            IconSprite = iconSprite;
            Text = text;
            UseLocaID = false;
        }

        public DropDownItemContainer()
        {
        }
    }
}
