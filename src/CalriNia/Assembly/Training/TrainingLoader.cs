using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalriNia.Assembly.Training.Definitions;
using CalriNia.Assembly.Utilities;
using CalriNia.Services.FileIOService;
using UnityEngine;

namespace CalriNia.Assembly.Training
{
    public class TrainingLoader
    {
        private List<TrainingFile> _trainingContainers = new List<TrainingFile>();
        private CalriNiaDirectory _directory;

        public void Init()
        {
            // Only scans the directory and records file metadata. No file content is read here.
            _directory = AssemblyFileIOUtilities.GetSequenceDirectoryPath(AssemblyFileIOUtilities.SequenceFileExtension.XML);

            _trainingContainers.Clear();

            var example = new TrainingFile();//used to get the file extension
            var directory = new DirectoryInfo(_directory.FullSystemPath);
            // Newest write first, so when several files match a name, the most recently written
            // one wins. GetFiles throws if the directory is missing.
            var files = directory.GetFiles("*" + example.FILE_EXTENSION).OrderByDescending(x => x.LastWriteTime);

            if (!files.Any())
            {
                Debug.LogWarning("No Files with Training Data found..");
            }

            foreach (var file in files)
            {
                var trainingContainer = new TrainingFile()
                {
                    Name = file.Name,
                    FullPath = file.FullName,
                    CreatedDate = file.CreationTime.ToString("dd.MM.yyyy HH:mm"),
                };

                _trainingContainers.Add(trainingContainer);
            }
        }

        public TrainingFile GetCorrectTrainingFile(string name)
        {
            // The assembly's own files (saved as "<name>_<date>.xml", or named "<name>.xml") come
            // first, so a newer file of another assembly whose name contains this one is not taken.
            foreach (var file in _trainingContainers.OrderByDescending(f => f.Name.ToLowerInvariant().StartsWith(name.ToLowerInvariant() + "_") || Path.GetFileNameWithoutExtension(f.Name.ToLowerInvariant()) == Path.GetFileNameWithoutExtension(name).ToLowerInvariant()))
            {
                var correctFileName = file.Name.ToLowerInvariant();

                // Both names are compared in lower case (024 gives them so on Windows; elsewhere
                // file names keep their case). An empty name matches the first file.
                if (correctFileName.Contains(name.ToLowerInvariant()) || Path.GetFileNameWithoutExtension(correctFileName) == Path.GetFileNameWithoutExtension(name).ToLowerInvariant())
                {
                    var result = file;
                    // Loads into the cached instance itself. A file that fails to load is still
                    // returned, with IsDeserialized false.
                    result.Deserialize(result.FullPath);

                    return result;
                }
            }

            return null;
        }

        public static bool HasTrainingFile(string name)
        {
            // Rescans the directory and fully loads the matching file on every call.
            TrainingLoader trainingLoader = new TrainingLoader();
            trainingLoader.Init();

            return trainingLoader.GetCorrectTrainingFile(name) != null;
        }
    }
}
