using System.Collections.Generic;
using System.Linq;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.UIBuilder._Common.Utils;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Managers.Addressable;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Doozy.Runtime.Signals;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace Tests.AbsorberStart
{
    /// <summary>The asset menu (018's AssetMenuBuilder) in the UI client of a solo session: a toolbox entry chosen in the
    /// menu becomes a locatable on the host, named and placed as the menu says.</summary>
    public partial class AbsorberStartTests
    {
        [Fact]
        public void TheAssetMenuBuildsTheChosenToolboxEntryAsANamedLocatableAndItsEditorMovesIt()
        {
            using var files = ContentFiles();
            var session = StartUiSoloHost(files);
            Assert.True(session.RunUntil(() => ActiveMap.IsValidAndLoaded && ContentManager.IsInitialized && ContentManager.ToolBoxBlueprints.Count > 0),
                "the map or the toolbox did not come up");
            var added = new List<UniversalMapLocatable>();
            MapLocatableManager.Instance.MapLocatableAddedEvent += added.Add;
            var root = Object.FindObjectsOfType<UIDocument>().Select(d => d.rootVisualElement).First(r => r.childCount > 0);

            // The map's "add asset" at a point north of the centre.
            var centre = ActiveMap.Current.GetMapCenterLatLong();
            var place = new NetworkLocation { Latitude = centre.Latitude + 0.001, Longitude = centre.Longitude };
            Signal.Send(StreamId.Popup.MapLocatableSelectPopup, (NetworkLocation?)place);
            Assert.True(session.RunUntil(() => root.Q<AssetCreationMenuElement>() != null, 5), "the asset menu did not open");
            var menu = root.Q<AssetCreationMenuElement>();

            // The toolbox tree lists the catalog's groups with their entries: the marker entry is chosen.
            var tree = menu.AssetTreeView;
            Assert.True(session.RunUntil(() => tree.GetTreeCount() > 1, 5), "the toolbox tree stayed empty");
            tree.ExpandAll();
            var entry = Enumerable.Range(0, tree.GetTreeCount()).First(i => tree.GetItemDataForIndex<AssetTreeViewItem>(i).toolboxItem != null);
            tree.SetSelection(entry);
            // Its preview: the entry's model is drawn straight ahead of the orthographic preview camera, inside its view.
            Transform PreviewModel() => Object.FindObjectsOfType<LODGroup>(true).FirstOrDefault(m => m.gameObject.hideFlags == HideFlags.DontSave)?.transform;
            Assert.True(session.RunUntil(() => PreviewModel() != null && !PreviewModel().gameObject.activeSelf, 5), "no preview was drawn");
            var previewCamera = Object.FindObjectsOfType<Camera>(true).Single(c => c.name == "Preview Camera").transform;
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, 50f), PreviewModel().position - previewCamera.position) < 0.01f,
                $"the preview model is at {PreviewModel().position - previewCamera.position} from the preview camera");
            menu.NameField.value = "Observation post";

            Submit(menu.Footer.OkButton);
            Assert.True(session.RunUntil(() => added.Count == 1), "no locatable was built");
            var locatable = added.Single();
            Assert.Equal("Observation post", locatable.name);
            Assert.Equal(place.Latitude, locatable.MapCoords.Latitude, 6);
            Assert.Equal(place.Longitude, locatable.MapCoords.Longitude, 6);
            Assert.Null(menu.panel);

            // Its editor ("edit" on the locatable) opens on its values; moved there and confirmed, the locatable follows.
            Signal.Send(StreamId.Popup.MapLocatableEditor, locatable);
            Assert.True(session.RunUntil(() => root.Q<AssetCreationMenuElement>() != null, 5), "the asset editor did not open");
            var editor = root.Q<AssetCreationMenuElement>();
            Assert.Equal("Observation post", editor.NameField.value);
            var moved = new NetworkLocation { Latitude = place.Latitude + 0.002, Longitude = place.Longitude - 0.001 };
            editor.CoordinateField.value = moved;
            Submit(editor.Footer.OkButton);
            Assert.True(session.RunUntil(() => System.Math.Abs(locatable.MapCoords.Latitude - moved.Latitude) < 1e-6), "the locatable was not moved");
            Assert.Equal(moved.Longitude, locatable.MapCoords.Longitude, 6);
            Assert.Null(editor.panel);
            Assert.Single(added);
            Assert.Equal(0, session.Quit());
        }
    }
}
