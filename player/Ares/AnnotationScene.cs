using System;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The annotation mediator's objects container as its asset holds it: besides the drawing prefabs (which name their types),
    /// the notation prefabs its fields name only by their base class: the text box (its input field a UI rect, a mesh on its size
    /// dummy) and the stamp.
    /// </summary>
    public static class AnnotationScene
    {
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var objects = ((AnnotationMediator)sceneComponent(typeof(AnnotationMediator))).AnnotationObjectsContainer;
            var textbar = Prefab<TextbarNotationObject>("Textbar Notation Object");
            // The text box's input field is a UI rect, and the dummy object that stands for its size has a mesh.
            textbar.transform.Find("_inputField").gameObject.AddComponent<RectTransform>();
            textbar.transform.Find("_dummyRendererObject").gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh();
            objects.TextbarNotationObject = textbar;
            objects.ConfirmNotationObject = Prefab<StampsNotationObject>("Stamps Notation Object");
        }

        static T Prefab<T>(string name) where T : Component
        {
            var prefab = Engine.CreatePrefab(name);
            var notation = prefab.AddComponent<T>();
            GuiScene.Fill(notation, prefab, 1);
            return notation;
        }
    }
}
