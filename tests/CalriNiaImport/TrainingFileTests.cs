/*
 * Saves a training file as XML into a fresh temporary folder and reads it into a new instance. It
 * then compares the name, the QR alignment, the root position and the one time marker. The folder
 * name carries a new GUID so runs do not share it, and the folder is deleted with its contents in
 * finally.
 */
using System;
using System.IO;
using CalriNia.Assembly.Training.Definitions;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaImport
{
    /// <summary>004: a training file (step order, time markers, root pose) saved as XML and loaded back as AttachmentManager does.</summary>
    public class TrainingFileTests
    {
        [Fact]
        public void TrainingFile_SavedAsXml_LoadsBackWithItsTimeMarkersAndRootPose()
        {
            var folder = Path.Combine(Path.GetTempPath(), "training-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var saved = new TrainingFile { IsAlignedWithQr = true, RootObjectPosition = new Vector3(1, 2, 3), RootObjectRotation = Quaternion.Euler(0, 90, 0) };
                saved.TimeMarkerData.Add(new TimeMarkerData { AttachableId = "Bracket", StepType = "SnapSpot", StepIndex = 2 });
                Assert.True(saved.Serialize(folder, "Pump"));
                // Serialize returns true and sets FullPath, the path that Deserialize then reads.
                Assert.True(File.Exists(saved.FullPath));

                var loaded = new TrainingFile();
                Assert.True(loaded.Deserialize(saved.FullPath));
                Assert.Equal(saved.Name, loaded.Name);
                Assert.True(loaded.IsAlignedWithQr);
                Assert.Equal(new Vector3(1, 2, 3), loaded.RootObjectPosition);
                var marker = Assert.Single(loaded.TimeMarkerData);
                Assert.Equal(("Bracket", "SnapSpot", 2), (marker.AttachableId, marker.StepType, marker.StepIndex));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
