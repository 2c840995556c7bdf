using System;

namespace _Absorber.Settings.Templates
{
    [Serializable]
    public class MapSettings
    {
        /// <summary>
        /// Largest and smallest size of the table-top map, in metres.
        /// </summary>
        public float MapMaxDim;
        public float MapMinDim;

        /// <summary>
        /// Resolution of the tileset preview camera, in megapixels.
        /// </summary>
        public float TilesetCameraMegaPixels;
    }
}
