using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// GUI controller of the Isar overlay window: its tabs, language drop-down and stream status.
    /// </summary>
    public interface IIsarOverLayGUIController : IGuiController
    {
        IsarOverlayWindow IsarOverlayWindow { get; }

        void InitializeLanguages(List<IsarOverlayLanguageDeterminationContainer> languageContainers);

        void AddTabForInstantiating(IsarOverlayTabDefinitionContainer tabDefinition);

        void PassOverlayParentTransform(Transform parent);

        void SetLanguageDropDown(int languageIndex);

        void SetSelected(IsarOverlayTabType tabType);

        void SetStreamStatus(IsarConnectionStatus status, bool isXrViewAvailable);
    }
}
