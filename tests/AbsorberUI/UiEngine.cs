using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberUI
{
    // The engine stand-in, its panels and the Doozy streams are process-wide: these tests run one at a time.
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class UiEngineCollection
    {
        public const string Name = "Absorber UI on the engine";
    }

    public abstract class UiEngineTest : IDisposable
    {
        private readonly string _root;
        protected UiEngineTest()
        {
            Engine.Reset();
            _root = Path.Combine(Path.GetTempPath(), "absorber-ui-" + Guid.NewGuid().ToString("N"));
            Engine.SetPaths(_root);
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(_root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
