/*
 * The non-generic base exposes only a Type; the generic version adds Setup taking a T, with
 * checkUpdate true by default.
 */
using System;

namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    public interface INoModeSpecificVisualizer
    {
        Type Type { get; }
    }

    public interface INoModeSpecificVisualizer<T> : INoModeSpecificVisualizer
    {
        void Setup(T setupValue, bool checkUpdate = true);
    }
}
