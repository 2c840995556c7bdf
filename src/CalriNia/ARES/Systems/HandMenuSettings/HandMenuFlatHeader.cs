/*
 * Makes the shared settings flat header available for the hand menu settings mediator, with no
 * members of its own.
 */
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.Services.ApplicationSettingsProvider;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace CalriNia.ARES.Systems.HandMenuSettings
{
    public class HandMenuFlatHeader : SettingsFlatHeader<HandMenuSettingsGUIMediator>
    {
    }
}
