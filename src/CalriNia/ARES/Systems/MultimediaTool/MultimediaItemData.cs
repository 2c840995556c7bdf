/*
 * Describes one media file for the multimedia tool: the file, the player object spawned for it,
 * where it was placed and the list button that stands for it. The media kind is chosen by matching
 * the path's lower-cased extension against three static extension lists.
 */
using CalriNia.VeldeLin.Definitions.FileIOService;
using System;
using System.Collections.Generic;
using System.IO;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultimediaTool
{
    /// <summary>
    /// Type, Name and URL are read from CurrentCalriNiaFile on every access, so they require it to
    /// be set.
    /// </summary>
    [Serializable]
    public class MultimediaItemData
    {
        public static readonly List<string> VideoFileExtensions = new List<string>()
            { ".mp4", ".asf", ".avi", ".dv", ".m4v",  ".mov", ".mpg", ".mpeg", ".ogv",  ".vp8", ".webm", ".wmv"};

        public static readonly List<string> PdfFileExtensions = new List<string>() { ".pdf" };

        public static readonly List<string> ImageFileExtensions = new List<string>()
            { ".bmp", ".jpg", ".jpeg", ".png" };

        public enum MediaType
        {
            Video,
            Pdf,
            Image,
            NotFound,
        }

        public MediaType Type => SetTypeFromExtension(URL);

        public string Name => Path.GetFileName(URL);
        public string URL => CurrentCalriNiaFile.FullSystemPath;
        public string OriginalUrl { get; set; }
        public ICalriNiaFile CurrentCalriNiaFile { get; set; }
        
        public GameObject CurrentMediaPlayer { get; set; }

        public Vector3 SpawnPosition { get; set; }

        public Vector3 CurrentPosition { get; set; }
        public Vector3 DefaultSpawnPosition { get; set; }
        /// <summary>
        /// True once the item sits anywhere other than its default spawn point. Unity's Vector3
        /// inequality compares approximately, so tiny float drift does not count as moved.
        /// </summary>
        public bool IsMoved => CurrentPosition != DefaultSpawnPosition;

        public Quaternion SpawnRotation { get; set; }
        public Transform ParentSpawnTransform { get; set; }
        
        public MultimediaScrollableListItem ButtonReference { get; set; }

        public MultimediaItemData()
        { }

        /// <summary>
        /// Copies only the file and the player reference. OriginalUrl, the positions, the rotation,
        /// the parent and the button stay at their defaults.
        /// </summary>
        public MultimediaItemData(MultimediaItemData sentItem)
        {
            CurrentCalriNiaFile = sentItem.CurrentCalriNiaFile;
            CurrentMediaPlayer = sentItem.CurrentMediaPlayer;
        }

        private MediaType SetTypeFromExtension(string extension)
        {
            MediaType typeFinall = MediaType.Video;
            // Case is folded, so ".MP4" matches ".mp4". A path without an extension gives an empty
            // string. Any extension that matches none of the lists keeps the Video default from
            // the line above, so "notes.txt" yields Video.
            string lowerExtension = Path.GetExtension(URL)?.ToLowerInvariant();
            if (VideoFileExtensions.Contains(lowerExtension))
                return MediaType.Video;
            if (PdfFileExtensions.Contains(lowerExtension))
                return MediaType.Pdf;
            if (ImageFileExtensions.Contains(lowerExtension))
                return MediaType.Image;
            
            return typeFinall;
        }
    }
}
