/*
 * Each test runs inside OnTheTab, which opens the annotation tool, sets the right hand as the
 * drawing hand, and hands the panel, the annotation manager and a RightHand to the test body. Its
 * finally block disposes the hand, closes the tools and removes all annotations. This matters
 * because the fixture is shared across the collection, so leftovers would reach later tests. Draw
 * clicks a mode's button by its child path and then points and taps once per point. The tests
 * check three views of the same annotations: the manager's AllAnnotationObjects, the tab's
 * AnnotationListItem rows and the space's hierarchy tree.
 */
using System.IO;
using System.Linq;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.Systems.ContentCreation;
using CalriNia.ARES.GlobalGUI.HeaderTabs;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.Services.FileIOService;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Utilities.Enums;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// Annotations from the tools window's annotation tab: the user picks a mode and the drawing hand and air-taps where the shape starts
    /// and again where it ends. Each drawn annotation has its row in the tab's list and its element in the space's hierarchy tree, a row's
    /// delete button removes it, and what the annotation factory writes of them (a saved space, a joining user) rebuilds them. The stamp
    /// drop-down offers the app's own stamp and the user's PNGs; an annotation picked in the hierarchy window reaches the interaction
    /// window's manipulation panel, and a circle moved there fits its bounds to where it stands.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class AnnotationTabTests
    {
        private readonly AresAppFixture _app;
        /// <summary>
        /// The fixture is the collection's shared running app. Scene state a test leaves behind
        /// carries over to the next test, which is why every test below cleans up in a finally
        /// block.
        /// </summary>
        public AnnotationTabTests(AresAppFixture app) => _app = app;

        /// <summary>Opens the annotation tab with the right hand drawing; runs the test; closes the tab and removes the annotations.</summary>
        private void OnTheTab(System.Action<AnnotationPanel, AnnotationManager, RightHand> test)
        {
            // This fails at once if the shared app did not finish starting its services.
            Assert.True(_app.AllServicesInitialized);
            var manager = _app.Session.Container.Resolve<AnnotationManager>();
            HandMenuBar.OpenTool(_app, ContentCreationMode.Annotation);
            var hand = new RightHand(_app);
            try
            {
                var panel = Object.FindObjectOfType<AnnotationPanel>();
                // Choosing "Right" makes the RightHand created above the one whose taps draw.
                HandMenuBar.Choose(_app, panel.HandTypeDropdown, "Right");
                test(panel, manager, hand);
            }
            finally
            {
                // The cleanup order is: release the hand, close the tools, then remove the
                // annotations inside a frame. The two ticks give the asynchronous removal frames
                // to run before the next test starts.
                hand.Dispose();
                HandMenuBar.CloseTools(_app);
                _app.Session.InFrame(() => manager.RemoveAllAnnotationsAsync());
                _app.Session.Tick(2);
            }
        }

        /// <summary>Presses the mode's button and taps with the cursor (before the index tip) at each point.</summary>
        private void Draw(AnnotationPanel panel, AnnotationManager manager, RightHand hand, string mode, params Vector3[] points)
        {
            // Mode names are child object names under "AnnotationViewModel". If a child is
            // renamed, Find returns null and the click has no target.
            _app.Session.Click(panel.transform.Find("AnnotationViewModel/" + mode));
            foreach (var point in points)
            {
                // The hand keeps pointing until the cursor is within 1 mm of the point moved 0.15
                // m along +z. For (0, 1, 1) it waits for the cursor at (0, 1, 1.15).
                hand.PointAt(point, () => Vector3.Distance(manager.CursorTransform.position, point + new Vector3(0, 0, 0.15f)) < 1e-3f);
                // One tap per point: the first fixes where the shape starts, the second where it
                // ends.
                hand.Tap();
            }
        }

        /// <summary>
        /// This is read fresh from the hierarchy service on every access, so it always gives the
        /// current space tree.
        /// </summary>
        private static HierarchyTree SpaceTree => CalnoDex.GetService<IHierarchyService>().SpaceRootTree;

        [Fact]
        public void EachDrawingModeDrawsAListedAnnotationInTheTreeThatItsRowDeletesAndItsDataRebuilds() => OnTheTab((panel, manager, hand) =>
        {
            // Two lines: a finished annotation lets the next one start.
            foreach (var mode in new[] { "LineDrawMode", "LineDrawMode", "FreeDraw2DMode", "FreeDraw3DMode", "ArrowDrawMode", "CircleDrawMode", "SquareDrawMode" })
                Draw(panel, manager, hand, mode, new Vector3(0, 1, 1), new Vector3(0.1f, 1.1f, 1));
            // Names are numbered per mode. The second line gets "2", while the 2D and 3D freehand
            // modes keep separate counters, so both are "1".
            Assert.Equal(new[] { "Line Draw 1", "Line Draw 2", "Free Draw 1", "Free Draw 3D 1", "Arrow Draw 1", "Circle Draw 1", "Square Draw 1" },
                manager.AllAnnotationObjects.Select(a => a.name));
            AnnotationListItem[] Rows() => panel.GetComponentsInChildren<AnnotationListItem>();
            // The rows must list the same objects in the same order as the manager.
            Assert.Equal(manager.AllAnnotationObjects, Rows().Select(row => row.Value));
            // With ?. an annotation that has no tree node gives null, which fails the equality
            // rather than throwing.
            Assert.All(manager.AllAnnotationObjects, a => Assert.Equal(HierarchyTreeElementType.Annotation, SpaceTree.GetHierarchyNode(a.transform)?.HierarchyTreeElementType));

            // This deletes the first row, "Line Draw 1". The two ticks let the list and the tree
            // update.
            _app.Session.Click(Rows()[0].gameObject.Button("_onDeletedAction"));
            _app.Session.Tick(2);
            // After the delete the list shifts, so the second line now heads it.
            Assert.Equal("Line Draw 2", Assert.IsType<LineDrawObject>(Rows()[0].Value).name);
            Assert.Null(SpaceTree.GetHierarchyNodeByName("Line Draw 1"));

            // The data and the ids are captured before the removal, because the removal destroys
            // the objects they are read from.
            AnnotationsData data = AnnotationFactory.CreateAnnotationsData(manager.AllAnnotationObjects);
            var ids = manager.AllAnnotationObjects.Select(a => a.Id).ToList();
            _app.Session.InFrame(() => manager.RemoveAllAnnotationsAsync());
            _app.Session.Tick(2);
            Assert.Empty(Rows());
            // The annotations are rebuilt from the captured data alone.
            _app.Session.InFrame(() => manager.CreateAnnotations(data));
            // Ids are compared after sorting, so the rebuild may create the annotations in any
            // order.
            Assert.Equal(ids.OrderBy(id => id), manager.AllAnnotationObjects.Select(a => a.Id).OrderBy(id => id));
            // Six rows: seven drawn minus the one deleted.
            Assert.Equal(6, Rows().Length);
        });

        [Fact]
        public void TheStampDropDownOffersTheAppsStampAndTheUsersPngAndTheChosenOneIsPlaced()
        {
            // This is the user's stamp folder. The PNG is written here before OnTheTab opens the
            // tab, because the tab reads the stamps only as it opens.
            var folder = new CalriNiaDirectory("root\\knownfolders\\3d objects\\Calrinia Space\\", true, false).FullSystemPath + "Annotations";
            var own = Path.Combine(folder, "Logo.png");
            Directory.CreateDirectory(folder);
            // A 4×2 texture gives the user's stamp a size that can be recognised after it is
            // placed.
            File.WriteAllBytes(own, new Texture2D(4, 2).EncodeToPNG());
            try
            {
                OnTheTab((panel, manager, hand) =>
                {
                    // The tab reads the stamps as it opens.
                    var dropDown = panel.RegularDropDown;
                    // Two items: the app's own stamp and the one PNG written above.
                    Assert.True(_app.Session.TickUntil(() => dropDown.RegularDropDownContainer.DropDownItems?.Count == 2, 5));
                    _app.Session.Click(dropDown.gameObject.Button("_titleButtonAction"));
                    _app.Session.Tick(2);
                    var rows = dropDown.GetComponentsInChildren<CanvasDropdownListItem>();
                    Assert.Equal(2, rows.Length);
                    // The second row is picked. The size check further down shows it is the user's
                    // 4×2 PNG.
                    _app.Session.Click(rows[1].gameObject.Button("_buttonAction"));
                    Draw(panel, manager, hand, "StampsNotationMode", new Vector3(0, 1, 1), new Vector3(0, 1.1f, 1));

                    var stamp = Assert.IsType<StampsNotationObject>(Assert.Single(manager.AllAnnotationObjects));
                    Assert.Equal((4, 2), (stamp.NotationStampTexture.width, stamp.NotationStampTexture.height));
                    Assert.Equal(stamp, Assert.Single(panel.GetComponentsInChildren<AnnotationListItem>()).Value);
                });
            }
            finally
            {
                // Only the PNG is deleted; the folder stays.
                File.Delete(own);
            }
        }

        [Fact]
        public void ACirclePickedInTheHierarchyIsMovedOnTheManipulationPanelAndItsBoundsFollow() => OnTheTab((panel, manager, hand) =>
        {
            // The circle runs from (0, 1, 1) to (0.1, 1, 1), with taps landing 0.15 m further
            // along +z.
            Draw(panel, manager, hand, "CircleDrawMode", new Vector3(0, 1, 1), new Vector3(0.1f, 1, 1));
            var circle = Assert.IsType<CircleDrawObject>(Assert.Single(manager.AllAnnotationObjects));
            _app.Session.Click(Object.FindObjectOfType<ContentCreationPanelWindowGUIElement>().gameObject.Button("Detach"));
            HandMenuBar.Press(_app, "hierarchyMenuAction_RightHand");
            // The window stays null until the interaction window is found, so the finally block
            // only resets a selection it actually made.
            GameObject window = null;
            try
            {
                // The user scrolls the hierarchy list to its end, where the annotations stand.
                var hierarchy = Object.FindObjectOfType<SpaceManagerGuiElement>();
                var list = hierarchy.GetComponentInChildren<CalriNia.ARES.GlobalGUI.ScrollableLists.AresScrollableList>();
                _app.Session.InFrame(() => list.ScrollVerticalValueAbsolute(list.LastScrollId));
                // Single throws unless exactly one visible row carries a tree element whose model
                // node is the circle.
                _app.Session.Click(hierarchy.GetComponentsInChildren<ElementObjectBehaviour>()
                    .Single(row => (row.Value as HierarchyTreeElement)?.ModelNode == circle.transform).transform.Find("SelectButton"));
                HandMenuBar.Press(_app, "interactionMenuAction_RightHand");
                window = Object.FindObjectOfType<ObjectInteractionPanel>().gameObject;
                // The first tab of the manipulation header is clicked, picked by position.
                _app.Session.Click(window.GetComponentsInChildren<FlatHeader>(true).Single(h => h.name == "_manipulationFlatHeader").Tabs[0].Tab.gameObject.Button("Button"));
                var manipulated = Assert.Single(_app.Session.SceneComponent<ManipulationPanelMediator>().ManipulationModel.ObjectsToManipulate);
                // The manipulation panel's only object must be the circle that was picked in the
                // hierarchy.
                Assert.Equal(circle.transform, manipulated.HierarchyElementOfManipulationObject().ModelNode);

                var widget = Object.FindObjectOfType<CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService.BaseManipulationWidget>();
                // The widget's centre handle is dragged 0.2 m along +x.
                hand.Drag(widget.transform.Find("Center").gameObject, Vector3.right * 0.2f);
                // The expected (0.2, 1, 1.15) is the first tap's cursor point (0, 1, 1.15) moved
                // 0.2 m along x.
                Assert.True(Vector3.Distance(new Vector3(0.2f, 1, 1.15f), circle.transform.position) < 1e-3f, circle.transform.position.ToString());
                var bounds = circle.GetComponentInChildren<Shapes.Disc>().rnd.bounds;
                // The disc renderer's bounds must be centred on the moved transform within 1 mm.
                Assert.True(Vector3.Distance(circle.transform.position, bounds.center) < 1e-3f, bounds.ToString());
            }
            finally
            {
                // The teardown resets the selection, closes both windows, resets manipulations and
                // scene-change tracking, then undoes every recorded user action. Each undo runs in
                // its own frame, so later tests in the shared app start from an untouched scene.
                if (window != null) _app.Session.Click(window.Button("_resetSelectionButton"));
                _app.Session.InFrame(() => _app.Session.SceneComponent<ObjectInteractionMediator>().CloseGUI());
                _app.Session.InFrame(_app.Session.SceneComponent<SpaceManagerMediator>().CloseGUI);
                CalnoDex.GetService<ICalriNiaManipulationService>().ResetAllManipulations(out _, out _);
                _app.Session.Container.Resolve<CalriNia.ARES.Systems.SceneManagement.SceneChangedObjectManager>().Reset();
                var history = CalnoDex.GetService<ICalriNiaUserActionsHistoryService>();
                while (history.CanUndo) _app.Session.InFrame(history.Undo);
            }
        });
    }
}
