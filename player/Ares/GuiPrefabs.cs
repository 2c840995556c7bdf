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
                        GuiScene.Fill(component, GuiScene.PartsHolder(component, prefab), 1);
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

        /// <summary>Fills the prefab down to its leaves; each of its drop-downs holds its parts (title button, header, indicator) and its
        /// list of choices (hidden while closed, room for five rows, a row each).</summary>
        public static void DropDowns(GameObject prefab)
        {
            FillAll(prefab);
            foreach (var dropDown in prefab.GetComponentsInChildren<CalriNia.ARES.GlobalGUI.DropDowns.CanvasRegularDropDown>(true))
            {
                var list = (GameObject)SerializedData.Get(dropDown, "_itemList");
                if (dropDown.GetComponent<CalriNia.ARES.GlobalGUI.DropDowns.UpdateDropDownList>() != null) continue;
                list.SetActive(false);
                var scrollable = list.AddComponent<CalriNia.ARES.GlobalGUI.ScrollableLists.ScrollableList>();
                // The list's updater stays awake on the drop-down (it hands the list its rows' selection action).
                dropDown.gameObject.AddComponent<CalriNia.ARES.GlobalGUI.DropDowns.UpdateDropDownList>().ScrollableList = scrollable;
                var content = SceneTools.Child("Content", list).AddComponent<RectTransform>();
                content.sizeDelta = new Vector2(100, 50);
                SerializedData.Set(scrollable, "_contentField", content);
                SerializedData.Set(scrollable, "_contentList", content);
            }
            FillAll(prefab);
            ListRows(prefab, typeof(CalriNia.ARES.GlobalGUI.ScrollableLists.ScrollableList), typeof(CalriNia.ARES.GlobalGUI.DropDowns.CanvasDropdownListItem));
        }

        /// <summary>A data-bound panel's part for a view model: a data context linked to the view model the scripts register under its
        /// class name, holding a button per command (its interactable runs the command while the command can run).</summary>
        public static GameObject CommandButtons(GameObject panel, Type viewModel, params string[] commands)
        {
            var holder = SceneTools.Child(viewModel.Name, panel);
            holder.AddComponent<Peppermint.DataBinding.DataContext>();
            holder.AddComponent<Peppermint.DataBinding.DataContextRegister>().sourceName = viewModel.Name;
            foreach (var command in commands)
            {
                var button = SceneTools.Child(command, holder);
                button.AddComponent<Interactable>();
                button.AddComponent<PressableButton>();
                SerializedData.Set(button.AddComponent<CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders.PressableButtonBinder>(), "BindingPath", Path(viewModel, command));
            }
            return holder;
        }

        /// <summary>A header tab's prefab (a tab handler's tab): its label, its icon and a toggle whose toggle receiver tells the handler, the
        /// collider fitted to it while it is enabled.</summary>
        public static CalriNia.ARES.Systems.Hierarchy.CanvasHeaderTab HeaderTab(string name)
        {
            var tab = Engine.CreatePrefab(name).AddComponent<CalriNia.ARES.Systems.Hierarchy.CanvasHeaderTab>();
            tab.gameObject.AddComponent<Microsoft.MixedReality.Toolkit.UX.RectTransformColliderFitter>();
            SerializedData.Set(tab, "_label", SceneTools.Child("Label", tab.gameObject));
            SerializedData.Set(tab, "_icon", SceneTools.Child("Icon", tab.gameObject).AddComponent<UnityEngine.UI.Image>());
            SerializedData.Set(tab, "_calriNiaAction", SceneTools.Button("Toggle", tab.gameObject));
            Toggle(tab.CalriNiaAction.InteractableComponent);
            return tab;
        }

        /// <summary>Makes the button a toggle (two dimensions) whose toggle receiver tells its listeners when it is switched on and off.</summary>
        public static void Toggle(Interactable toggle)
        {
            toggle.NumOfDimensions = 2;
            toggle.InteractableEvents.Add(new InteractableEvent
                { Name = "OnToggle", ClassName = nameof(InteractableOnToggleReceiver), AssemblyQualifiedName = typeof(InteractableOnToggleReceiver).AssemblyQualifiedName });
        }

        /// <summary>A binder's path: the property of the view model.</summary>
        public static BindingPath Path(Type viewModel, string property)
        {
            var path = new BindingPath();
            SerializedData.Set(path, "ViewModel", new Microsoft.MixedReality.Toolkit.Utilities.SystemType(viewModel));
            return SerializedData.Set(path, "Path", property);
        }

        /// <summary>A circular toggle under the panel, named and bound to the view model's index command, with a choice per id and its
        /// step buttons calling its steps (the art's persistent calls).</summary>
        public static void CircularToggle(GameObject panel, Type viewModel, string command, params int[] ids)
        {
            var choice = SceneTools.Child(command, panel);
            var toggle = choice.AddComponent<CalriNia.ARES.GlobalGUI.Toggles.ARESCircularToggle>();
            SerializedData.Set(toggle, "_toggleDataList", System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(ids, id =>
                new CalriNia.ARES.GlobalGUI.Toggles.ToggleBinderData { UniqueID = id, LocalIds = new UnityEngine.Localization.LocalizedString() })));
            SerializedData.Set(toggle, "_toggleText", choice.AddComponent<UnityEngine.Localization.Components.LocalizeStringEvent>());
            SerializedData.Set(choice.AddComponent<CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders.CircularToggleBinder>(), "BindingPath", Path(viewModel, command));
            foreach (var (button, step) in new[] { ("_previousButton", (UnityEngine.Events.UnityAction)toggle.PreviousButtonClicked), ("_nextButton", toggle.NextButtonClicked) })
                UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(SceneTools.Child(button, choice).AddComponent<Interactable>().OnClick, step);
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
