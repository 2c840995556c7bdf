// Stand-in for the Win32 drag-and-drop hook plug-in's UnityDragAndDropHook (Win32 window hook): there is no Win32 window here, so files are dropped only when the host or a test calls Drop.
using System.Collections.Generic;

namespace CalriNia.ARES.Systems.MixedReality.MixedRealityToolkit.DragAndDrop.Services
{
    public static class UnityDragAndDropHook
    {
        public delegate void DroppedFilesEvent(List<string> aPathNames, POINT aDropPoint);

        public static event DroppedFilesEvent DroppedFiles;

        public static bool IsInstalled { get; private set; }

        public static void InstallHook() => IsInstalled = true;

        public static void UninstallHook() => IsInstalled = false;

        /// <summary>Delivers a drop of <paramref name="paths"/> at <paramref name="point"/> while the hook is installed (the host's or a test's part).</summary>
        public static void Drop(List<string> paths, POINT point)
        {
            if (IsInstalled) DroppedFiles?.Invoke(paths, point);
        }
    }
}
