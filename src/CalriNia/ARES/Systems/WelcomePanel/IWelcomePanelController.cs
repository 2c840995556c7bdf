using System;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Localization.Components;
using CalriNia.VeldeLin.Core.Application;
using Zenject;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.GlobalGUI.Toggles;
using TMPro;

namespace CalriNia.ARES.Systems.WelcomePanel
{
    /// <summary>
    /// GUI controller of the welcome panel.
    /// </summary>
    public interface IWelcomePanelController : IGuiController
    {

    }
}
