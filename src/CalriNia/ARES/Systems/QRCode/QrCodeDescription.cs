/*
 * Groups the inputs for producing a QR code file: the target directory, file names, text, optional
 * ready-made image bytes, colours, and success and failure callbacks.
 */
using System;
using CalriNia.VeldeLin.Definitions.FileIOService;
using UnityEngine;

namespace CalriNia.ARES.Systems.QRCode
{
    public class QrCodeDescription
    {
        public string      TargetDirectoryPath;
        public string      ImageFileName;
        public string      TextFileName;
        public string      QrText;
        public byte[]      QrCodeBytes;
        /// <summary>
        /// True only when bytes exist and are non-empty. A zero-length array counts as having no
        /// data.
        /// </summary>
        public bool        HasQrData => QrCodeBytes != null && QrCodeBytes.Length > 0;
        public Color       ForegroundColor = Color.black;
        public Color       BackgroundColor = Color.white;
        /// <summary>
        /// Receives the created file on success. OnFailed receives the exception instead.
        /// </summary>
        public Action<ICalriNiaFile> OnFileCreated = null;
        public Action<Exception> OnFailed = null;
    }
}
