/*
 * Holds a training sequence and reads and writes it as XML through XmlSerializer. The sequence is
 * part and step data, time markers, initial kinematic states and the root pose. Serialize picks a
 * free file name, stamps path, name, creation time and app version onto the object, then writes
 * it. Deserialize reads a file into a fresh instance and copies every field onto this one. Both
 * methods log any exception and return false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using Extensions = CalriNia.Assembly.Utilities.Extensions;
using System.Xml.Serialization;
using CalriNia.Assembly.ModularSystem.KinematicObjects;
using CalriNia.Assembly.Core;

namespace CalriNia.Assembly.Training.Definitions
{
    [XmlRoot(Namespace = "AR3S Assembly")]
    [Serializable]
    public class TrainingFile
    {
        /// <summary>
        /// These are public instance fields, so XmlSerializer writes and reads them like data.
        /// VERSION holds "UNDETECTABLE" until Serialize or Deserialize sets it.
        /// </summary>
        public string FILE_EXTENSION = ".xml";
        public string VERSION = "UNDETECTABLE";

        public string Name = "";
        public string FullPath = "";
        public string CreatedDate;

        /// <summary>
        /// FormerlySerializedAs affects only Unity serialization; the XML element keeps the current
        /// field name.
        /// </summary>
        [FormerlySerializedAs("AttachmentDatas")]
        public List<AttachmentDataSerialized> AttachmentData = new List<AttachmentDataSerialized>();

        [FormerlySerializedAs("StepDatas")]
        public List<StepData> StepData = new List<StepData>();

        [XmlElement("TimeMarkerData", IsNullable = true)]
        public List<TimeMarkerData> TimeMarkerData = new List<TimeMarkerData>();

        public List<KinematicStateData> InitialKinematicStatesData = new List<KinematicStateData>();

        public MixedRealityPose RootPose;
        public bool IsAlignedWithQr;

        /// <summary>
        /// Still written, read and copied in Deserialize, so values from files that use these
        /// fields stay available.
        /// </summary>
        [Obsolete("This should no longer be used from version 2023.0.0.0 onwards - Use RootPose.Position instead!")]
        public Vector3 RootObjectPosition;
        [Obsolete("This should no longer be used from version 2023.0.0.0 onwards - Use RootPose.Rotation instead!")]
        public Quaternion RootObjectRotation;

        /// <summary>
        /// XmlIgnore keeps the flag out of the file, so only an instance that Deserialize filled
        /// has it set.
        /// </summary>
        [XmlIgnore]
        public bool IsDeserialized { get; private set; } = false;

        public bool Serialize(string path, string fileName)
        {
            try
            {
                var xs = new System.Xml.Serialization.XmlSerializer(typeof(TrainingFile));

                var fileNameWithExt = fileName + FILE_EXTENSION;
                var fullPath = Path.Combine(path, fileNameWithExt);

                var versionFlag = $"[v{VERSION}]";
                // A name that already carries a tag such as [v1234.5.6.78] gets no second tag on
                // renamed copies. The tag otherwise uses VERSION as it stands before the update
                // below.
                var match = Regex.Match(fileNameWithExt, @"\[v\d{4}\.\d{1}\.\d{1}\.\d{1,2}\]");
                if (match.Success)
                {
                    versionFlag = "";
                }

                // The first try keeps the plain name. If Setup.xml exists, the candidates are
                // Setup[vX]_1.xml, then _2, and so on until one is free.
                var appendix = 1;
                while (File.Exists(fullPath))
                {
                    var customFileNameWithExt = $"{fileName}{versionFlag}_{appendix}{FILE_EXTENSION}";
                    fullPath = Path.Combine(path, customFileNameWithExt);
                    appendix++;
                }

                // Opening the writer creates or truncates the file at once. The fields are set
                // afterwards, so the XML written already holds the new path, name, date and
                // version.
                var _ = new StreamWriter(fullPath);
                
                FullPath = fullPath;
                Name = Path.GetFileName(fullPath);
                CreatedDate = DateTime.Now.ToString("dd.MM.yyyy HH:mm");
                VERSION = CompatibilityManager.AssemblyVersion;

                xs.Serialize(_, this);
                _.Close();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError($"Serializing the TrainingFile at Path\"{FullPath}\" failed!:\n{e.AggregateMessages()}");
                return false;
            }
        }

        public bool Deserialize(string fullPath)
        {
            var validXmlContainerVersion = "";

            // The compatibility check only chooses the log message; deserialization is tried
            // whatever it returns.
            if (CompatibilityManager.CheckTrainingFileCompatibility(fullPath, out validXmlContainerVersion))
            {
                Debug.Log($"<i>Loading compatible Training File ('v{validXmlContainerVersion}')..</i>");
            }

            try
            {
                var xs = new System.Xml.Serialization.XmlSerializer(typeof(TrainingFile));

                using (var stream = new FileStream(fullPath, FileMode.Open))
                {
                    // Deserialize always returns a new object, so its fields are copied over, and
                    // the lists are taken by reference.
                    var loadedVersion = (TrainingFile)xs.Deserialize(stream);

                    // FullPath and Name come from the file's contents, not from fullPath. A moved
                    // or renamed file therefore reports the values stored in it.
                    FullPath = loadedVersion.FullPath;
                    Name = loadedVersion.Name;
                    CreatedDate = loadedVersion.CreatedDate;
                    VERSION = loadedVersion.VERSION;
                    AttachmentData = loadedVersion.AttachmentData;
                    StepData = loadedVersion.StepData;
                    RootObjectPosition = loadedVersion.RootObjectPosition;
                    RootObjectRotation = loadedVersion.RootObjectRotation;
                    RootPose = loadedVersion.RootPose;
                    IsAlignedWithQr = loadedVersion.IsAlignedWithQr;
                    TimeMarkerData = loadedVersion.TimeMarkerData;
                    InitialKinematicStatesData = loadedVersion.InitialKinematicStatesData;

                    IsDeserialized = true;
                    return true;
                }
            }
            catch (Exception e)
            {
                // The fallback to this object's VERSION only feeds the log message. FullPath there
                // still holds its value from before the call.
                if (string.IsNullOrEmpty(validXmlContainerVersion) && !string.IsNullOrEmpty(VERSION))
                {
                    validXmlContainerVersion = VERSION;
                    Debug.Log($"Could determinate the Training Files Version from XML: '{VERSION}'");
                }

                Debug.LogError($"Deserializing the TrainingFile at " +
                               $" Path\"{FullPath}\" (Version: {validXmlContainerVersion}) failed!:\n{e.AggregateMessages()}");
                return false;
            }
        }
    }
}
