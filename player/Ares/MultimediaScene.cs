using System;
using CalriNia.ARES.Systems.MultimediaTool;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The multimedia tool's spawner as the scene holds it: the object that places a media player for each file the multimedia
    /// panel opens (the image, PDF and video players' prefabs, their art blank), named by the panel's mediator; the panel's parts
    /// (a few levels down) and list rows.
    /// </summary>
    public static class MultimediaScene
    {
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var mediator = sceneComponent(typeof(MultimediaToolGUIMediator));
            var spawner = sceneComponent(typeof(MultimediaToolGUISpawner));
            SerializedData.Set(spawner, "_multimediaToolGUIMediator", mediator);
            var imageReader = GuiPrefabs.Prefab("ImageReader", typeof(CalriNia.ARES.Systems.MultimediaTool.ImagePlayer.ImageReaderUI));
            // The image's panel keeps the image's aspect ratio.
            imageReader.transform.Find("_viewerPanelObject").gameObject.AddComponent<UnityEngine.UI.AspectRatioFitter>();
            SerializedData.Set(spawner, "_ImageReaderPrefab", imageReader);
            SerializedData.Set(spawner, "_pdfReaderPrefab", GuiPrefabs.Prefab("PdfReader", typeof(CalriNia.ARES.Systems.MultimediaTool.PDFPlayer.PdfReaderUI)));
            SerializedData.Set(spawner, "_videoPlayerPrefab", GuiPrefabs.Prefab("VideoPlayer", typeof(CalriNia.ARES.Systems.MultimediaTool.VidePlayer.VideoPlayerUI)));
            SerializedData.Set(mediator, "_multimediaToolGUISpawner", spawner);
            var panel = GuiScene.Profile<MultimediaToolGUIProfile>(mediator).prefab.gameObject;
            GuiPrefabs.FillAll(panel);
            GuiPrefabs.ListRows(panel, typeof(CalriNia.ARES.GlobalGUI.ScrollableLists.AresScrollableList), typeof(MultimediaScrollableListItem));
        }
    }
}
