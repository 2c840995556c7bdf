using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using CalriNia.ARES.Systems.Import.CADImport.Progress;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The loading cube of CAD imports (035 CADImportProgressHandler's GUI profile) as its art holds it: a localized caption for
    /// each creation state the cube shows, the tool bar toggles' caption and step buttons, the cube's body (a sub-cube with its
    /// renderer) and the localized-string component on the loader's texts (the toggles read it).
    /// </summary>
    public static class ImportProgressScene
    {
        public const string Table = "Import";

        public static void Build(Func<Type, Component> sceneComponent)
        {
            var profile = GuiScene.Profile<ImportProgressGUIProfile>(sceneComponent(typeof(CADImportProgressHandler)));
            var stateType = typeof(ImportProgressGUIProfile).GetNestedType("LocalizedStates", BindingFlags.NonPublic);
            var states = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(stateType));
            foreach (CreationStates state in Enum.GetValues(typeof(CreationStates)))
            {
                var entry = Activator.CreateInstance(stateType);
                stateType.GetField("State").SetValue(entry, state);
                stateType.GetField("LocalizedString").SetValue(entry, new LocalizedString(Table, state.ToString()));
                states.Add(entry);
            }
            SerializedData.Set(profile, "_localizedStates", states);
            // The tool bar's circular toggles (scale, up vector, import unit, pivot): plain-text choices (the tool bar hands them
            // texts), a caption and the two step buttons each.
            foreach (var toggle in profile.Loader.GetComponentsInChildren<CalriNia.ARES.GlobalGUI.Toggles.CircularToggle>(true))
            {
                SerializedData.Set(toggle, "_localize", false);
                foreach (var (field, type) in new[] { ("_text", typeof(TMPro.TextMeshProUGUI)), ("_previousButton", typeof(Interactable)), ("_nextButton", typeof(Interactable)) })
                {
                    var child = new GameObject(field.TrimStart('_'));
                    child.transform.SetParent(toggle.transform, false);
                    SerializedData.Set(toggle, field, child.AddComponent(type));
                }
                // The step buttons call the toggle's steps (the art's persistent calls).
                UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(toggle.transform.Find("previousButton").GetComponent<Interactable>().OnClick, toggle.PreviousButtonClicked);
                UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(toggle.transform.Find("nextButton").GetComponent<Interactable>().OnClick, toggle.NextButtonClicked);
            }
            // The cube's body: a sub-cube that grows with the progress, whose renderer the handler measures to fit the model into it.
            var cube = profile.Loader.GetComponentInChildren<LoadingCube>(true);
            var subCube = SceneTools.Child("SubCube", cube.Scaler.gameObject).AddComponent<LoadingSubCube>();
            var primitive = GameObject.CreatePrimitive(PrimitiveType.Cube);
            subCube.gameObject.AddComponent<MeshFilter>().sharedMesh = primitive.GetComponent<MeshFilter>().sharedMesh;
            UnityEngine.Object.DestroyImmediate(primitive);
            subCube.AttachedRenderer.Add(subCube.gameObject.AddComponent<MeshRenderer>());
            cube.LoadingSubCubes.Add(subCube);
            foreach (var text in profile.Loader.GetComponentsInChildren<TMPro.TMP_Text>(true))
                if (text.GetComponent<LocalizeStringEvent>() == null) text.gameObject.AddComponent<LocalizeStringEvent>();
        }
    }
}
