/*
 * A serializable inspector entry for an About panel button. It pairs the URL to open with the
 * localized string used as the button's label.
 */
using CalriNia.ARES.Systems.QRCode;
using System;
using UnityEngine;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    [Serializable]
    public class IsarOverlayURLButtonContainer
    {
        [SerializeField]
        private string _url;
        public LocalizedString LocaID => _locaID;
        public string URL => _url;

        [SerializeField]
        private LocalizedString _locaID;
    }
}
