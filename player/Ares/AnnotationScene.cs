using System;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using Shapes;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The annotation mediator's objects container as its asset holds it: the drawing prefabs' shapes on their draw objects (a
    /// polyline for free draw, line and arrow, the arrow's head, a disc, a rectangle, the free 3D draw's pipe), the notation
    /// prefabs its fields name only by their base class: the text box (its input field a UI rect, a mesh on its size dummy, its delete
    /// button) and the stamp (its picture's mesh and material); each with the bounds control and the draw object's visual shown while
    /// it is selected.
    /// The app's own stamps ship with the player (Ares/Data/StreamingAssets/Annotations, copied at start).
    /// </summary>
    public static class AnnotationScene
    {
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var objects = ((AnnotationMediator)sceneComponent(typeof(AnnotationMediator))).AnnotationObjectsContainer;
            Selectable(objects.FreeDraw2DObject).AddComponent<Polyline>();
            Selectable(objects.LineDrawObject).AddComponent<Polyline>();
            Selectable(objects.ArrowDrawObject).AddComponent<Polyline>();
            ((GameObject)SerializedData.Get(objects.ArrowDrawObject, "_arrowObject")).AddComponent<MeshRenderer>().sharedMaterial = Material();
            Selectable(objects.CircleDrawObject).AddComponent<Disc>();
            Selectable(objects.SquareDrawObject).AddComponent<Rectangle>();
            Selectable(objects.FreeDraw3DObject).AddComponent<PipeGenerator>().pipeMaterial = Material();
            var textbar = Prefab<TextbarNotationObject>("Textbar Notation Object");
            // The text box's input field is a UI rect, and the dummy object that stands for its size has a mesh.
            textbar.transform.Find("_inputField").gameObject.AddComponent<RectTransform>();
            textbar.transform.Find("_dummyRendererObject").gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            // Its buttons' delete button deletes the text box.
            UnityEditor.Events.UnityEventTools.AddVoidPersistentListener(textbar.transform.Find("_textboxButtons").gameObject
                .AddComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>().OnClick, textbar.DeleteButtonClicked);
            Selectable(textbar);
            objects.TextbarNotationObject = textbar;
            var stamp = Prefab<StampsNotationObject>("Stamps Notation Object");
            var picture = Selectable(stamp);
            picture.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            picture.AddComponent<MeshRenderer>().sharedMaterial = Material();
            objects.ConfirmNotationObject = stamp;
        }

        static T Prefab<T>(string name) where T : Component
        {
            var prefab = Engine.CreatePrefab(name);
            var notation = prefab.AddComponent<T>();
            GuiScene.Fill(notation, prefab, 1);
            return notation;
        }

        /// <summary>What a selected annotation shows: the prefab's bounds control and its draw object's visual (a blank child); returns
        /// the draw object.</summary>
        static GameObject Selectable(BaseDrawObject prefab)
        {
            prefab.gameObject.AddComponent<BoundsControl>();
            var drawObject = (GameObject)SerializedData.Get(prefab, "_drawObject");
            new GameObject("Visual").transform.SetParent(drawObject.transform, false);
            return drawObject;
        }

        static Material Material() => new Material(Shader.Find("Universal Render Pipeline/Unlit")) { name = "Annotation" };
    }
}
