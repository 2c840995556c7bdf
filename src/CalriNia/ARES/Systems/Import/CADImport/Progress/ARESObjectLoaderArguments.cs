/*
 * Bundles what ARESObjectLoader.Initialize needs: an id, a uniform scale, a spawn distance from
 * the camera, the toolbar setup, and a callback that receives the id on destruction.
 */
using System;

namespace CalriNia.ARES.Systems.Import.CADImport.Progress
{
    public class ARESObjectLoaderArguments
    {
        public int ID;
        public float Scale;
        public float Distance;
        /// <summary>
        /// Added to the loader's private destroy event rather than invoked directly.
        /// </summary>
        public Action<int> OnCubeDestroyed;
        public BoundingBoxLoadingCubeToolbarArguments ToolbarArguments;

        public ARESObjectLoaderArguments(
            int id, 
            float scale, 
            float distance, 
            Action<int> onCubeDestroyed,
            BoundingBoxLoadingCubeToolbarArguments toolbarArguments)
        {
            ID = id;
            Scale = scale;
            Distance = distance;
            OnCubeDestroyed = onCubeDestroyed;
            ToolbarArguments = toolbarArguments;
        }
    }
}
