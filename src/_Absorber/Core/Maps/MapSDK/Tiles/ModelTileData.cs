/*
 * Bins scattered (x, y, z) elevation points into a square grid laid over a real-world area and
 * flattens the grid into a row-major float map. The constructor fixes the resolution, the area
 * size and its north-west corner. SampleData adds each point to the running sum of its bucket.
 * FillEmpty replaces zero-valued buckets with the lowest sample seen. AverageVoxels then writes
 * each bucket's mean into ElevationMap, so it must run last for the map to reflect the samples.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace _Absorber.Core.Maps.MapSDK.Tiles
{
    [Serializable]
    public class ModelTileData
    {
        /// <summary>
        /// Holds the samples that land in one grid cell. Elevation is their mean, or the raw total
        /// (0 for a fresh bucket) when none have arrived.
        /// </summary>
        [Serializable]
        private struct ElevationBucket
        {
            private bool _isInterpolated;
            
            private float totalElevation;
            private int sampleCount;

            public bool HasElevation => sampleCount != 0;
            public float Elevation => HasElevation ? totalElevation / sampleCount : totalElevation;

            public bool IsInterpolated
            {
                readonly get => _isInterpolated;
                private set => _isInterpolated = value;
            }

            public void Sample(float elevation)
            {
                totalElevation += elevation;
                sampleCount++;
            }

            /// <summary>
            /// Replaces the accumulated samples with one value, so later Sample calls average
            /// against it as a single sample.
            /// </summary>
            public void SetElevation(float elevation, bool isInterpolated = false)
            {
                totalElevation = elevation;
                sampleCount = 1;
                IsInterpolated = isInterpolated;
            }
        }

        private ElevationBucket[,] elevations = null;
        [SerializeField] private float[] finalElevations = null;

        public float[] ElevationMap => finalElevations;

        /// <summary>
        /// Counts grid cells (resolution squared), not samples taken; it is 0 when the grid is
        /// null.
        /// </summary>
        public int sampleCount => elevations?.Length ?? 0;

        [SerializeField] private int _resolution = 0;

        [SerializeField] private double xBucketSize = 0.0;
        [SerializeField] private double yBucketSize = 0.0;

        private double nwx = 0.0;
        private double nwy = 0.0;

        public int Resolution => _resolution;

        /// <summary>
        /// Starts at float.MaxValue so the first in-range sample replaces it. If nothing is
        /// sampled, FillEmpty writes float.MaxValue.
        /// </summary>
        private float minElevation = float.MaxValue;
        
        public ModelTileData(int resolution, double realWorldXSize, double realWorldYSize, double northWestX, double northWestY)
        {
            _resolution = resolution;
            elevations = new ElevationBucket[_resolution, _resolution];
            finalElevations = new float[_resolution * _resolution];
            // Example: resolution 4 over a 100 by 40 area gives buckets 25 wide and 10 tall.
            xBucketSize = realWorldXSize / _resolution;
            yBucketSize = realWorldYSize / _resolution;
            nwx = northWestX;
            nwy = northWestY;
        }

        public void SampleData(double x, double y, float z)
        {
            // X grows east of the corner and Y is measured southward, so points west or north of
            // the corner come out negative and are dropped.
            double normBaseX = x - nwx;
            double normBaseY = nwy - y;

            if (normBaseX < 0 || normBaseY < 0)
            {
                return;
            }

            // Truncation picks the bucket: with 25-wide buckets, x = nwx + 60 gives buckX 2. A
            // point exactly on the east or south edge gives index resolution and is dropped below.
            int buckX = (int)(normBaseX / xBucketSize);
            int buckY = (int)(normBaseY / yBucketSize);

            if (buckY >= _resolution || buckX >= _resolution)
            {
                return;
            }

            if (z < minElevation)
                minElevation = z;

            elevations[_resolution - 1 - buckX, _resolution - 1 - buckY].Sample(z);
        }

        public int CountEmpty()
        {
            var empty = 0;
            foreach (var bucket in elevations)
            {
                if (bucket.HasElevation == false)
                    empty += 1;
            }

            return empty;
        }

        public void FillEmpty()
        {
            for (int x = 0; x < _resolution; x++)
            {
                for (int y = 0; y < _resolution; y++)
                {
                    // Tests the mean for exactly zero, so unsampled buckets and buckets whose
                    // samples average to 0 both receive the minimum.
                    if (elevations[x, y].Elevation == 0f)
                        elevations[x, y].SetElevation(minElevation);
                }
            }
        }

        private float FillEmptyRecurse(int x, int y, (int, int) direction)
        {
            if (x >= _resolution || y >= _resolution || x < 0 || y < 0)
            {
                return float.MinValue;
            }

            var curBucket = elevations[x, y];
            if (curBucket.HasElevation && curBucket.IsInterpolated == false)
            {
                return curBucket.Elevation;
            }
            else
            {
                    var indicatedFill = 0f;
                    var count = 0;
                    var chosenDirection = direction;
                    if (chosenDirection == (0, 0))
                    {
                        for (int offsetX = -1; offsetX < 1; offsetX++)
                        {
                            for (int offsetY = -1; offsetY < 1; offsetY++)
                            {
                                if (offsetX == 0 && offsetY == 0)
                                    continue;
                                var newDirection = (offsetX, offsetY);
                                var result = FillEmptyRecurse(x + offsetX, y + offsetY, newDirection);

                                if (result != float.MinValue)
                                {
                                    count += 1;
                                    indicatedFill += result;
                                }
                            }
                        }
                    }
                    else
                    {
                        return FillEmptyRecurse(x + direction.Item1, y + direction.Item2, direction);
                    }

                    if (count == 0)
                    {
                        return -1;
                    }

                    return indicatedFill / count;
            }
        }

        public void AverageVoxels()
        {
            for (int row = 0; row < _resolution; row++)
            {
                for (int col = 0; col < _resolution; col++)
                {
                    // Reversing the indices again undoes SampleData's flip. At resolution 4, the
                    // buckX 2 sample stored at elevations[1, ...] is read back here for col 2, so
                    // rows run north to south and columns west to east.
                    finalElevations[col + row * _resolution] = elevations[_resolution - 1 - col, _resolution - 1 - row].Elevation;
                }
            }
        }

        public void WriteToBinaryFile(string filePath, bool append = false)
        {
            using Stream stream = File.Open(filePath, append ? FileMode.Append : FileMode.Create);
            var bFormatter = new BinaryFormatter();
            // BinaryFormatter writes every field, the bucket grid and origin included. Append mode
            // adds the new graph after the file's existing content.
            bFormatter.Serialize(stream, this);
        }
    }
}
