using System;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// Blank GUI prefabs as the art holds them: the components a controller looks up on the prefab's root (in the order the
    /// controller takes them), each with the children its inspector names (<see cref="GuiScene.Fill"/>), every button an MRTK
    /// interactable, and the scrollable lists' row prefab.
    /// </summary>
    public static class GuiPrefabs
    {
        public static GameObject Prefab(string name, params Type[] components)
        {
            var prefab = Engine.CreatePrefab(name);
            foreach (var type in components) prefab.AddComponent(type);
            FillAll(prefab);
            return prefab;
        }

        /// <summary>Fills every component of the prefab and those the filling adds (up to a bound), as <see cref="Prefab"/> does.</summary>
        public static void FillAll(GameObject prefab)
        {
            var filled = new System.Collections.Generic.HashSet<Component>();
            for (bool more = true; more && filled.Count < 2000;)
            {
                more = false;
                foreach (var component in prefab.GetComponentsInChildren<MonoBehaviour>(true))
                    if (filled.Add(component))
                    {
                        Texts(component);
                        GuiScene.Fill(component, prefab, 1);
                        more = true;
                    }
            }
            Interactables(prefab);
        }

        /// <summary>A part's text fields of TextMeshPro's abstract text type: a UI text on a child named after the field.</summary>
        static void Texts(Component component)
        {
            for (var type = component.GetType(); type != typeof(MonoBehaviour) && type != null; type = type.BaseType)
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if (field.FieldType == typeof(TMPro.TMP_Text) && field.GetValue(component) as Component == null)
                        field.SetValue(component, SceneTools.Child(field.Name, component.gameObject).AddComponent<TMPro.TextMeshProUGUI>());
        }

        /// <summary>The prefab's buttons: each CalriNia action on its MRTK interactable.</summary>
        public static void Interactables(GameObject prefab)
        {
            foreach (var action in prefab.GetComponentsInChildren<CalriNiaAction>(true))
                if (action.GetComponent<Interactable>() == null) action.gameObject.AddComponent<Interactable>();
        }

        /// <summary>Gives the prefab's scrollable lists of the list class their row prefab (a blank one of the row class) and lays
        /// their rows' field into the content list.</summary>
        public static void ListRows(GameObject prefab, Type list, Type row)
        {
            foreach (var scrollableList in prefab.GetComponentsInChildren(list, true))
            {
                // A row's rectangle (the list lays its rows out by their size).
                var rowPrefab = Prefab(row.Name, typeof(RectTransform), row);
                rowPrefab.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 10);
                SerializedData.Set(scrollableList, "_listItemPrefab", rowPrefab.GetComponent(row));
                // The rows' field fills the content list (the list's rectangle, less its padding, holds as many rows as fit).
                if (scrollableList is CalriNia.ARES.GlobalGUI.ScrollableLists.AresScrollableList { ContentField: var field } aresList)
                {
                    field.SetParent(aresList.ContentList, false);
                    field.anchorMin = Vector2.zero;
                    field.anchorMax = Vector2.one;
                }
            }
        }
    }
}
