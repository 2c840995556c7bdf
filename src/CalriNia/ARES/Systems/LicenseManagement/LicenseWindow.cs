/*
 * Holds the serialized references of the license window: four text fields, three button objects
 * and the localized strings for status, user, refresh time and expiry. LicenseMenuController
 * instantiates this component's prefab under its UI transform and keeps reusing that instance
 * until DestroyGui clears it.
 */
using CalriNia.VeldeLin.Core.GUI;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using CalriNia.ARES.GlobalGUI;

namespace CalriNia.ARES.Systems.LicenseManagement
{
    /// <summary>
    /// Declares only serialized references assigned in the prefab. Nothing in this class fills the
    /// text fields or handles the buttons.
    /// </summary>
    public class LicenseWindow : CalriNiaGUIElement
    {
        /// <summary>
        /// Private fields marked SerializeField are set in the Unity inspector and stay null unless
        /// the prefab assigns them.
        /// </summary>
        [Tooltip("The TMP Text Field that displays the license seat status")]
        [SerializeField] private TMP_Text _licenseStatusTextField;
        [SerializeField]
        [Tooltip("The TMP Text Field that displays the license seat status")]
        private TMP_Text _licenseExpirationDateTimeTextField;
        [SerializeField]
        [Tooltip("The TMP Text Field that displays the license seat status")]
        private TMP_Text _displayededTokenRefreshDateTimeTextField;
        [SerializeField]
        [Tooltip("The TMP Text Field that displays the license seat status")]
        private TMP_Text _licenseUserTextField;

        /// <summary>
        /// Typed as GameObject, so getting a Button component from these needs a GetComponent
        /// lookup.
        /// </summary>
        [Tooltip("The Button to request QR Code Scanning.")]
        [SerializeField] private GameObject _qrCodeButton;
        [Tooltip("The Button to request QR Code Scanning.")]
        [SerializeField] private GameObject _readAccessTokenButton;
        [Tooltip("The Button to request QR Code Scanning.")]
        [SerializeField] private GameObject _releaseButton;

        /// <summary>
        /// Header only groups fields in the inspector and has no effect at runtime.
        /// </summary>
        [Header("Localization IDs License Status")]
        [SerializeField] private LocalizedString _licenseStatusDemoString;
        [SerializeField] private LocalizedString _licenseStatusFullString;
        [SerializeField] private LocalizedString _licenseStatusFullCloudString;

        /// <summary>
        /// Demo mode and ISAR Cloud each have their own user, refresh time and expiry strings.
        /// </summary>
        [Header("Localization IDs Demo Mode")]
        [SerializeField] private LocalizedString _displayedUserDemoString;
        [SerializeField] private LocalizedString _refreshTimeDemoString;
        [SerializeField] private LocalizedString _expirationDateDemoString;

        [Header("Localization IDs ISAR Cloud")]
        [SerializeField] private LocalizedString _displayedUserIsarCloudString;
        [SerializeField] private LocalizedString _refreshTimeIsarCloudString;
        [SerializeField] private LocalizedString _expirationDateIsarCloudString;

        /// <summary>
        /// A LocalizedString resolves its text for the currently selected locale, which
        /// LocalizationToolMediator sets.
        /// </summary>
        [Header("Localization IDs User")]
        [SerializeField] private LocalizedString _guestUserString;
    }
}
