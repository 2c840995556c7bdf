/*
 * Tests the killable component pool, the audio clip lookup, the pinger and the HTTP client factory
 * indirection. Private fields are filled through reflection, and assets are registered with
 * Resources.Register under their type name so the code under test finds them as it would at run
 * time. Small fakes (an IKillable owner, a fixed-result HTTP client and a counting factory) let
 * each test observe the calls it cares about. The error-log listener is always unhooked again in a
 * finally block.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using _Absorber.Core.HttpClient;
using _Absorber.Core.Managers.HttpClient;
using _Absorber.Core.ObjectPool;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.ObjectPool.BasicComponents;
using _Absorber.Core.Utility.Audio;
using _Absorber.Core.Utility.Ping;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Tests.Absorber
{
    // Pools, the sound lookup, the reachability check and the HTTP client indirection of 030,
    // reached the way the app's callers reach them (Resources assets, scene objects).
    [Collection(AbsorberEngineCollection.Name)]
    public class CoreServicesTests : AbsorberEngineTest
    {
        /// <summary>
        /// Starts from the runtime type and walks up through its base types, so private fields
        /// declared on a base class are found as well. On each level a field is tried before a
        /// property, the first match is set, and a name found nowhere throws MissingFieldException.
        /// </summary>
        private static void SetField(object target, string name, object value)
        {
            // What the inspector (or Odin) would have serialized into the asset or prefab.
            var type = target.GetType();
            while (type != null)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null) { field.SetValue(target, value); return; }
                var prop = type.GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (prop != null) { prop.SetValue(target, value); return; }
                type = type.BaseType;
            }
            throw new MissingFieldException(name);
        }

        private sealed class MissingFieldException : System.Exception
        {
            public MissingFieldException(string name) : base(name) { }
        }

        /// <summary>
        /// Kill raises OnKill with the owner itself, and that event is what releases any object the
        /// pool handed out through GetWithReleaseOnKill for this owner. OwnerObject is null because
        /// the test has no owning GameObject.
        /// </summary>
        private sealed class Owner : IKillable
        {
            public event IKillable.KillHandler OnKill;
            public GameObject OwnerObject => null;
            public void Kill() => OnKill?.Invoke(this);
        }

        [Fact]
        public void PooledComponentsAreResetAndReusedWhenTheirOwnerIsKilled()
        {
            // The prefab carries a sprite renderer, the killable wrapper (pointed at that renderer
            // through its private spriteRenderer field) and a KillableComponentController.
            var prefab = Engine.CreatePrefab("Marker");
            var sprite = prefab.AddComponent<SpriteRenderer>();
            var killable = prefab.AddComponent<KillableSpriteRenderer>();
            SetField(killable, "spriteRenderer", sprite);
            prefab.AddComponent<KillableComponentController>();

            // A pool size of 1 means the same instance has to come back after release. A size of 0
            // is rejected with an ArgumentException, which the last line of the test checks.
            var pool = new KillableComponentPool<KillableSpriteRenderer>(1, prefab);
            var owner = new Owner();
            var first = pool.GetWithReleaseOnKill(owner);
            Assert.True(first.gameObject.activeSelf);
            // Changes sortingOrder and position here so the assertions after the kill can show
            // that both were reset.
            first.SpriteRenderer.sortingOrder = 5;
            first.transform.localPosition = new Vector3(1, 2, 3);
            Engine.Tick(0.02f);

            // Releasing happens immediately on kill: the object is deactivated, its sortingOrder
            // returns to 0, and it is parked at (1000, 1000, 1000).
            owner.Kill();
            Assert.False(first.gameObject.activeSelf);
            Assert.Equal(0, first.SpriteRenderer.sortingOrder);
            Assert.Equal(Vector3.one * 1000, first.transform.position);

            // A frame later the released object is back in the pool and handed out again;
            // killing the owner twice releases nothing.
            for (int i = 0; i < 10; i++) { Engine.Tick(0.02f); System.Threading.Thread.Sleep(2); }
            Assert.Same(first, pool.GetByType());
            // When handed out again, the object sits at the origin rather than at the parking
            // position.
            Assert.Equal(Vector3.zero, first.transform.position);
            owner.Kill();
            Assert.True(first.gameObject.activeSelf);

            Assert.Throws<System.ArgumentException>(() => new KillableComponentPool<KillableSpriteRenderer>(0, Engine.CreatePrefab("Empty")));
        }

        [Fact]
        public void SoundLookupPlaysTheMappedClipAtThePosition()
        {
            // The lookup maps only DragStart, to a generated mono clip of 4410 samples, which is a
            // tenth of a second at 44100 Hz. The lookup is registered under its type name, and
            // StaticAudioClipLookup.Instance finds it there.
            var lookup = ScriptableObject.CreateInstance<StaticAudioClipLookup>();
            var click = AudioClip.Create("click", 4410, 1, 44100, false);
            SetField(lookup, "AudioClipLookup", new Dictionary<AudioClipType, AudioClip> { [AudioClipType.DragStart] = click });
            Resources.Register(nameof(StaticAudioClipLookup), lookup);

            var go = new GameObject("Audio");
            // Uses the same inactive-then-active order as the UI test, so that audioSource is set
            // before the player's activation code runs.
            go.SetActive(false);
            var source = go.AddComponent<AudioSource>();
            var player = go.AddComponent<StaticAudioPlayer>();
            SetField(player, "audioSource", source);
            go.SetActive(true);

            var errors = new List<string>();
            Application.LogCallback onLog = (condition, _, type) => { if (type == LogType.Error) errors.Add(condition); };
            Application.logMessageReceived += onLog;
            try
            {
                // Playing a mapped clip moves the player's GameObject to the requested position
                // and logs no error.
                StaticAudioClipLookup.Instance.PlayClip(AudioClipType.DragStart, new Vector3(4, 5, 6));
                Assert.Equal(new Vector3(4, 5, 6), go.transform.position);
                Assert.Empty(errors);

                // DragEnd has no mapping, so the position stays at (4, 5, 6) and exactly one error
                // is logged.
                StaticAudioClipLookup.Instance.PlayClip(AudioClipType.DragEnd, Vector3.zero);
                Assert.Equal(new Vector3(4, 5, 6), go.transform.position);
                Assert.Single(errors);
            }
            finally
            {
                // Unhooked in finally so that a failing assertion does not leave the listener
                // attached for later tests in the shared collection.
                Application.logMessageReceived -= onLog;
            }
        }

        [Fact]
        public void ReachabilityCheckNeedsAHostAndAnUndisposedPinger()
        {
            // A host that is only whitespace gives false. A disposed pinger gives false both for
            // its own host and for a host passed in explicitly.
            var unset = new Pinger("  ");
            Assert.False(unset.CheckConnection());
            var pinger = new Pinger("127.0.0.1");
            pinger.Dispose();
            Assert.False(pinger.CheckConnection());
            Assert.False(pinger.CheckConnectionTo("127.0.0.1"));
        }

        private sealed class Client : IAbsHttpClient
        {
            public UniTask<string> GetAsString(string url, CancellationToken token = default) => UniTask.FromResult(url);
            public UniTask<byte[]> GetAsBytes(string url, CancellationToken token = default) => UniTask.FromResult(new byte[0]);
            public UniTask<Texture2D> GetAsTexture(string url, CancellationToken token = default) => UniTask.FromResult<Texture2D>(null);
        }

        private sealed class Factory : IAbsHttpClientFactory
        {
            /// <summary>
            /// Counts the calls to CreateClient, so the test can see how many clients were actually
            /// built.
            /// </summary>
            public int Created;
            public IAbsHttpClient CreateClient() { Created++; return new Client(); }
        }

        [Fact]
        public void HttpClientsComeFromTheFactoryOfTheInjectorAsset()
        {
            var injector = ScriptableObject.CreateInstance<AbsHttpClientInjector>();
            var factory = new Factory();
            SetField(injector, "_defaultFactory", factory);
            Resources.Register(nameof(AbsHttpClientInjector), injector);

            // Every GetClient call goes to the factory set on the injector asset: two calls leave
            // Created at 2, so clients are never reused between calls.
            var client = AbsHttpClient.GetClient();
            Assert.IsType<Client>(client);
            AbsHttpClient.GetClient();
            Assert.Equal(2, factory.Created);
        }
    }
}
