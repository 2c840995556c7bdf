/*
 * Tests the UtilityBox helpers (file, preference and JSON utilities, texture saving and loading,
 * tweens, the coroutine handler, invoking a method by name in the scene, and three scene
 * components) by driving the engine's frame loop. Each test instance gets its own temporary folder
 * and points the engine's paths at it, and Dispose resets the engine before deleting that folder.
 * Async helpers are completed through Run, which ticks the engine until the task ends. Private
 * component fields are set by reflection while their object is inactive, and the object is
 * activated only afterwards, so the component's start-up code already sees them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UtilityBox;
using Xunit;

namespace Tests.Utilities
{
    /// <summary>026: the UtilityBox helpers and scene components, on the engine's frame loop.</summary>
    [Collection(EngineCollection.Name)]
    public class UtilityBoxTests : EngineTest
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so every test writes into a fresh folder.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("utilitybox").FullName;

        public UtilityBoxTests()
        {
            // This runs after EngineTest's constructor has reset the engine, so no reset follows
            // it.
            Engine.SetPaths(_root);
        }

        public override void Dispose()
        {
            // The engine is reset and the log handler removed first; the recursive delete then
            // removes everything the test wrote.
            base.Dispose();
            Directory.Delete(_root, true);
        }

        [Serializable]
        public class Waypoint
        {
            public string name;
            public float height;
        }

        [Fact]
        public void FilesPreferencesAndJson_RoundTripThroughThePersistentFolder()
        {
            FileIOUtil.WriteStringFileToPersistentPath("notes.txt", "hello");
            Assert.Equal("hello", FileIOUtil.ReadStringFileFromPersistentPath("notes.txt"));
            Assert.True(FileIOUtil.IsFileExistInPersistentPath("notes.txt"));

            var runs = 0;
            PrefsUtil.InvokeOnce(() => runs++, "tutorial-shown");
            PrefsUtil.InvokeOnce(() => runs++, "tutorial-shown");
            Assert.Equal(1, runs);

            // B's height of -1 checks that a negative float survives the round trip.
            var json = JsonUtil.ArrayToJson(new[] { new Waypoint { name = "A", height = 2.5f }, new Waypoint { name = "B", height = -1 } });
            var back = JsonUtil.JsonToArray<Waypoint>(json);
            Assert.Equal(new[] { "A", "B" }, Array.ConvertAll(back, w => w.name));
            Assert.Equal(-1f, back[1].height);
            var map = JsonUtil.JsonToDictionary(JsonUtil.DictionaryToJson(new Dictionary<string, string> { ["port"] = "10090", ["host"] = "127.0.0.1" }));
            Assert.Equal("10090", map["port"]);
            Assert.Equal("127.0.0.1", map["host"]);
        }

        [Fact]
        public void AShorterTextWrittenOverAFile_LeavesNoTailOfTheOldText()
        {
            FileIOUtil.WriteStringFileToPersistentPath("settings.json", "{\"port\":10090,\"host\":\"127.0.0.1\"}");
            // The first text is 33 characters and this one is 11, so writing over the file without
            // truncating it would leave a 22-character tail after the new text.
            FileIOUtil.WriteStringFileToPersistentPath("settings.json", "{\"port\":80}");

            Assert.Equal("{\"port\":80}", FileIOUtil.ReadStringFileFromPersistentPath("settings.json"));
        }

        [Fact]
        public void TextureSavedAsPng_LoadsBackFromTheFile()
        {
            // Apply commits the red pixel at (3, 1) before the texture is encoded.
            var texture = new Texture2D(4, 2);
            texture.SetPixel(3, 1, Color.red);
            texture.Apply();
            var path = Path.Combine(Application.persistentDataPath, "red.png");

            Run(TextureUtil.SaveTextureAsPngAsync(texture, path));
            var (loaded, status) = Run(TextureUtil.LoadTextureAsyncTask(path));

            Assert.NotNull(loaded);
            Assert.StartsWith("Successfuly loaded", status);
            Assert.Equal((4, 2), (loaded.width, loaded.height));
            // The status string reports a missing file instead of throwing, and the texture comes
            // back null.
            var (missing, error) = Run(TextureUtil.LoadTextureAsyncTask(Path.Combine(_root, "none.png")));
            Assert.Null(missing);
            Assert.StartsWith("Texture loading failed", error);
        }

        [Fact]
        public void TweenRunsOverItsTime_CoroutineHandlerPausesAndStops()
        {
            var behaviour = new GameObject("Tweener").AddComponent<Host>();
            var values = new List<float>();
            var finished = false;
            // After 30 frames of 0.02 s, 0.6 s into a 1 s tween from 0 to 10, the last value must
            // lie between 5 and 6.5; after 60 frames (1.2 s) it has ended on exactly 10.
            behaviour.RunTween(values.Add, 1f, 0f, 10f, () => finished = true);
            Frames(30, 0.02f);
            Assert.False(finished);
            Assert.InRange(values[^1], 5f, 6.5f);
            Frames(30, 0.02f);
            Assert.True(finished);
            Assert.Equal(10f, values[^1]);

            var ticks = 0;
            var handler = new CoroutineHandler(behaviour);
            handler.Start(Count(() => ticks++));
            Frames(3);
            handler.SetPause(true);
            // While paused the counter must not move; after resuming it grows again, and after
            // Stop it stays fixed.
            var paused = ticks;
            Frames(5);
            Assert.Equal(paused, ticks);
            handler.SetPause(false);
            Frames(2);
            Assert.True(ticks > paused);
            handler.Stop();
            var stopped = ticks;
            Frames(5);
            Assert.Equal(stopped, ticks);
        }

        [Fact]
        public void MethodInvokedByClassAndMethodName_OnTheFlexibleLabelInTheScene()
        {
            var label = new GameObject("Label");
            label.SetActive(false);
            label.AddComponent<RectTransform>();
            var background = label.AddComponent<Image>();
            var textObject = new GameObject("Text");
            textObject.AddComponent<RectTransform>();
            var text = textObject.AddComponent<TextMeshProUGUI>();
            text.transform.SetParent(label.transform, false);
            text.text = "Spectator connected";
            // The label stays inactive until _labelText is set below, so the component never
            // starts without its text.
            var flexible = label.AddComponent<UIFlexibleLabel>();
            SetField(flexible, "_labelText", text);
            label.SetActive(true);
            Frames(1);

            // The background follows the text bounds plus the padding; the label is clamped to its maximum width.
            Assert.Equal(new Vector2(text.bounds.size.x + 25, text.bounds.size.y + 25), background.rectTransform.sizeDelta);
            // 450 is the maximum width the label is clamped to.
            Assert.Equal(450f, text.rectTransform.sizeDelta.x);

            // Looked up by class name, SetColorAlpha sets the alpha of both the text and the
            // background.
            MiscUtil.InvokeMethodInScene(nameof(UIFlexibleLabel), nameof(UIFlexibleLabel.SetColorAlpha), new object[] { 0.25f });
            Assert.Equal(0.25f, text.color.a);
            Assert.Equal(0.25f, background.color.a);

            // A class named with its namespace, from a library whose assembly is not named after that namespace.
            var input = new GameObject("Input").AddComponent<TMP_InputField>();
            MiscUtil.InvokeMethodInScene(typeof(TMP_InputField).FullName, nameof(TMP_InputField.SetTextWithoutNotify), new object[] { "42" });
            Assert.Equal("42", input.text);
        }

        [Fact]
        public void SceneComponents_Billboard_ScaleParentButNotChild_DelayedDeactivation()
        {
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            // The sign stays at the origin. With the camera on +x it faces the camera at a yaw of
            // 90°, and the pitch stays 0 although the camera is 3 m higher, because the sign turns
            // about y only.
            camera.transform.position = new Vector3(10, 3, 0);
            var sign = new GameObject("Sign");
            sign.AddComponent<LookAtCameraYAxis>();

            var parent = new GameObject("Parent");
            parent.SetActive(false);
            var child = new GameObject("Child");
            child.transform.SetParent(parent.transform, false);
            child.transform.localScale = new Vector3(2, 2, 2);
            var keepScale = parent.AddComponent<ScaleParentButNotChild>();
            SetField(keepScale, "_parentObject", parent);
            SetField(keepScale, "_childObject", child);
            parent.SetActive(true);

            var target = new GameObject("Target");
            var switcher = new GameObject("Switcher");
            switcher.SetActive(false);
            var stateChange = switcher.AddComponent<ObjectStateChange>();
            SetField(stateChange, "_targetObjects", new[] { target });
            // With a 0.5 s delay the target is still active after the first two frames (about
            // 0.033 s), and inactive once 30 more frames of 0.02 s have passed (about 0.63 s in
            // all).
            SetField(stateChange, "_initialDelay", 0.5f);
            switcher.SetActive(true);

            Frames(1);
            // The parent grows from 1 to 4 after the first frame. The child's local scale drops
            // from 2 to 0.5, so its world scale stays 4 × 0.5 = 2.
            parent.transform.localScale = new Vector3(4, 4, 4);
            Frames(1);

            // The sign turns about y only, to face the camera on +x.
            Assert.Equal(90f, sign.transform.eulerAngles.y, 2);
            Assert.Equal(0f, sign.transform.eulerAngles.x, 2);
            Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), child.transform.localScale);
            Assert.Equal(new Vector3(2, 2, 2), child.transform.lossyScale);
            Assert.True(target.activeSelf);
            Frames(30, 0.02f);
            Assert.False(target.activeSelf);
        }

        /// <summary>
        /// The loop never ends by itself: it ticks once each time it is resumed, once per frame,
        /// until the handler stops it.
        /// </summary>
        private static IEnumerator Count(Action tick)
        {
            while (true)
            {
                tick();
                yield return null;
            }
        }

        /// <summary>
        /// Each round ticks the engine by 0.01 s so frame-loop work can go on, and sleeps 2 ms so
        /// background work has time to finish. After 500 rounds, task.Result blocks on the task
        /// directly and rethrows any failure wrapped in an AggregateException.
        /// </summary>
        private T Run<T>(Task<T> task)
        {
            for (var i = 0; i < 500 && !task.IsCompleted; i++)
            {
                Engine.Tick(0.01f);
                Task.Delay(2).Wait();
            }
            return task.Result;
        }

        /// <summary>
        /// GetResult rethrows the plain task's own exception, so a failed save surfaces through the
        /// generic Run.
        /// </summary>
        private void Run(Task task) => Run(task.ContinueWith(t => { t.GetAwaiter().GetResult(); return true; }));

        /// <summary>
        /// GetField returns null for an unknown name, so a misspelt field ends in a
        /// NullReferenceException.
        /// </summary>
        private static void SetField(object target, string name, object value) =>
            target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>
        /// A bare MonoBehaviour that hosts the tweens and coroutines; Receive stores the last
        /// message it is given in Received.
        /// </summary>
        public class Host : MonoBehaviour
        {
            public string Received;

            public void Receive(string message) => Received = message;
        }
    }
}
