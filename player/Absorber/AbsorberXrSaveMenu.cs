/*
 * Builds the XR save and load menu in code and returns it still inactive. A ContentPopulator with
 * no static items fills the Files child, using the toggle-linked SaveCard prefab for each card.
 * The NewSave form holds a Full-layout virtual input field for the save name. SaveAndLoadMenu
 * receives the card prefab, the populator, the four buttons, the name field and both containers.
 */
using _Absorber.App.Components.UI.Menu.Populator;
using _Absorber.App.Components.UI.Menu.SaveAndLoad;
using _Absorber.App.Components.Virtual.Keyboard;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Infrastructure.Visual.Abstractions;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// AbsorberMain's XR save and load menu (006): the saves as a list of cards, and the form where the user names a new
    /// save on the virtual keyboard ("Add" opens it); save, load, delete and add buttons.
    /// </summary>
    internal static class AbsorberXrSaveMenu
    {
        public static GameObject AddToMain()
        {
            var card = Engine.CreatePrefab("SaveCard");
            AbsorberXrButtons.Link(card, toggle: true);

            var menuObject = new GameObject("SaveAndLoadMenu");
            menuObject.SetActive(false);
            var list = AbsorberScenes.Child(menuObject, "Files");
            var form = AbsorberScenes.Child(menuObject, "NewSave");
            var populator = menuObject.AddComponent<ContentPopulator>();
            // An empty array instead of null: the populator starts with no fixed entries, only the
            // save cards.
            populator._staticItems = new StaticContentItem[0];
            AbsorberScenes.Set(populator, "container", list.transform);
            AbsorberScenes.Set(populator, "gridViewSize", 5);
            var name = AbsorberScenes.Child(form, "SaveName").AddComponent<VirtualInputField>();
            name.layout = KeyboardLayouts.Full;
            AbsorberScenes.Set(name, "_openKeyboardEvent", true);
            var menu = menuObject.AddComponent<SaveAndLoadMenu>();
            AbsorberScenes.Set(menu, "saveCardPrefab", card);
            AbsorberScenes.Set(menu, "contentPopulator", AbsorberXrButtons.Ref<IContentPopulator>(populator));
            AbsorberScenes.Set(menu, "saveFile", AbsorberXrButtons.Ref<IGenericButton>(AbsorberXrButtons.Child(form, "Save")));
            AbsorberScenes.Set(menu, "loadFile", AbsorberXrButtons.Ref<IGenericButton>(AbsorberXrButtons.Child(menuObject, "Load")));
            AbsorberScenes.Set(menu, "deleteFile", AbsorberXrButtons.Ref<IGenericButton>(AbsorberXrButtons.Child(menuObject, "Delete")));
            // "Add" turns the menu to the new-save form.
            var add = AbsorberXrButtons.Child(menuObject, "Add");
            // The listener only swaps which container is visible, hiding the list and showing the
            // form; nothing here switches back.
            add.GetComponent<Interactable>().OnClick.AddListener(() =>
            {
                list.SetActive(false);
                form.SetActive(true);
            });
            AbsorberScenes.Set(menu, "addFile", AbsorberXrButtons.Ref<IGenericButton>(add));
            AbsorberScenes.Set(menu, "saveName", name);
            AbsorberScenes.Set(menu, "saveFileContainer", form);
            AbsorberScenes.Set(menu, "filesContainer", list);
            // The object is returned inactive, so its components wake only when the caller
            // activates it.
            return menuObject;
        }
    }
}
