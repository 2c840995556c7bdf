// Stand-in for USD.NET's Scene (managed USD scene API): wraps a stage; with no native USD library no stage exists, so Open returns null.
using System;
using pxr;

namespace USD.NET
{
    public class Scene : IDisposable
    {
        public enum InterpolationMode
        {
            None,
            Linear
        }

        private Scene(UsdStage stage, string filePath)
        {
            Stage = stage;
            FilePath = filePath;
        }

        public UsdStage Stage { get; }
        public string FilePath { get; }
        public double? Time { get; set; }
        public InterpolationMode Interpolation { get; private set; } = InterpolationMode.Linear;

        /// <summary>Opens a file; null when it cannot be opened (always here: the native USD library is missing).</summary>
        public static Scene Open(string filePath)
        {
            try
            {
                return Open(UsdStage.Open(filePath));
            }
            catch (DllNotFoundException)
            {
                return null;
            }
        }

        public static Scene Open(UsdStage stage) => stage == null ? null : new Scene(stage, null);

        public void SetInterpolation(InterpolationMode mode) => Interpolation = mode;

        public void Close() => Stage?.Dispose();

        public void Dispose() => Close();
    }
}
