using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Utilities
{
    /// <summary>The UnityEngine stand-in's frame loop is one per process: tests that drive it run alone, one after another.</summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class EngineCollection
    {
        public const string Name = "Utilities on the UnityEngine frame loop";
    }

    /// <summary>Resets the engine before and after a test and keeps what the scripts log.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly List<(string message, LogType type)> Log = new List<(string, LogType)>();

        protected EngineTest()
        {
            Engine.Reset();
            Engine.SimulatedRealtime = true;
            Application.logMessageReceived += OnLog;
        }

        private void OnLog(string condition, string stackTrace, LogType type) => Log.Add((condition, type));

        protected void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (var i = 0; i < count; i++)
                Engine.Tick(deltaTime);
        }

        public virtual void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            Engine.Reset();
            Engine.SimulatedRealtime = false;
        }
    }
}
