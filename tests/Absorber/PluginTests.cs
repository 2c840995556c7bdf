using System.Reflection;
using Plugins;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Tests.Absorber
{
    // 008's plug-in glue as a scene holds it.
    [Collection(AbsorberEngineCollection.Name)]
    public class PluginTests : AbsorberEngineTest
    {
        private static void Inspector(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(target, value);

        [Fact]
        public void ZedReadyCheckWithoutTheZedPluginDisablesTheCameraAndCompletesAtOnce()
        {
            var camera = new GameObject("ZED_Rig");
            var manager = camera.AddComponent<ZEDManager>();
            var alignment = new GameObject("Alignment");
            var error = new GameObject("ZedError");

            var checkObject = new GameObject("ZedReadyCheck");
            checkObject.SetActive(false);
            var check = checkObject.AddComponent<ZedReadyCheck>();
            int begun = 0, completed = 0;
            var onBegin = new UnityEvent();
            onBegin.AddListener(() => begun++);
            var onCompleted = new UnityEvent();
            onCompleted.AddListener(() => completed++);
            Inspector(check, "manager", manager);
            Inspector(check, "alignmentComponents", new[] { alignment });
            Inspector(check, "errorObject", error);
            Inspector(check, "OnReadyCheckBegin", onBegin);
            Inspector(check, "OnReadyCheckCompleted", onCompleted);
            checkObject.SetActive(true);
            for (int i = 0; i < 3; i++) Engine.Tick(0.02f);

            // No native ZED SDK: the rig is switched off and nobody is left waiting.
            Assert.False(camera.activeSelf);
            Assert.Equal(1, completed);
            Assert.Equal(0, begun);
            Assert.True(alignment.activeSelf);
        }
    }
}
