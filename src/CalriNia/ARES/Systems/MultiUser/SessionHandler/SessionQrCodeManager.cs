/*
 * Creates and consumes session invitation QR codes. Joining takes text from a camera scan or from
 * a text file that is deleted once read, then strips the shared prefix. Depending on the
 * multi-user mode, it either checks the text as a cloud session id or splits it into IP:port
 * entries for the window handler to connect to. Creating builds text from the cloud session id or,
 * for a local host, from the session id plus local addresses; it then prefixes the text, renders a
 * PNG and stores it in a cloud bucket or a local folder. The local save reports its result through
 * callbacks queued onto the main thread.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.QRCodeCreation;
using CalriNia.ARES.Systems.QRCode;
using CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading;
using CalriNia.Services.FileIOService;
using CalriNia.Services.MultiUser;
using CalriNia.Services.MultiUser.SubServices.SessionHandler;
using UnityEngine;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.Services.AWSService;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.VeldeLin.Definitions.FileIOService;
using Amazon;
using Amazon.S3;
using Amazon.S3.Transfer;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
    public class SessionQrCodeManager
    {
        private const string QRCODE_ENTRY_SEPARATOR    = "|||";
        private const string PORT_SEPARATOR            = ":";
        /// <summary>
        /// Prepended to every generated code, local or cloud, and stripped again before any join is
        /// attempted.
        /// </summary>
        private const string CLOUD_SESSION_PREFIX      = "AR3S_MULTIUSER_SESSION_LOBBY_NAME:";
        public const  string QR_CODE_TEXTFILE_NAME     = "CurrentSessionInfo.txt";
        private const string QR_CODE_IMAGEFILE_NAME    = "MeetingInvitation-QRCode.png";
        public const  string LOCAL_QRCODE_SUBFOLDER_NAME = "meeting_qrcodes";
        
        private      string                     _qrCodePath = "";
        private      SessionWindowHandler       _sessionWindowHandler;

        /// <summary>
        /// Computed once on first read and cached. It points at the text file in the base folder,
        /// not in the subfolder that generated codes are saved to.
        /// </summary>
        public string QrCodePath
        {
            get
            {
                if (string.IsNullOrEmpty(_qrCodePath))
                {
                    _qrCodePath = Path.Combine(_3dObjectsFolder, QR_CODE_TEXTFILE_NAME);
                }
                
                return _qrCodePath;
            }
        }
        
        /// <summary>
        /// Rebuilt from a new CalriNiaDirectory on every access; both the session file path and the
        /// save folder derive from it.
        /// </summary>
        private string _3dObjectsFolder => new CalriNiaDirectory(@"root\knownfolders\3d objects\Calrinia Space\", true, false).FullSystemPath;
        private string _qrCodeTargetSaveFolder => Path.Combine(_3dObjectsFolder, LOCAL_QRCODE_SUBFOLDER_NAME);
        
        public SessionQrCodeManager(SessionWindowHandler       sessionWindowHandler) 
        {
            _sessionWindowHandler = sessionWindowHandler;
        }

        /// <summary>
        /// Resolved through the window handler on each use, so they follow whatever service and
        /// handlers it currently exposes.
        /// </summary>
        private QRCodeReaderHandler _qrCodeReaderHandler => _sessionWindowHandler.QrCodeReaderHandler;
        private MultiUserService    _multiUserService    => _sessionWindowHandler.MultiUserService;
        private BaseSessionHandler  _sessionHandler      => _multiUserService.SessionHandler;

        public bool IsQrCodeFileExisting()
        {
            return File.Exists(QrCodePath);
        }
        
        public void JoinSessionByQrCodeScanner()
        {
            // Scanner results flow into the same join path as file contents.
            _qrCodeReaderHandler.StartScanning(QrCodeScanner_QrCodeFound, null);
        }
        
        private void QrCodeScanner_QrCodeFound(string qrCodeText)
        {
            JoinSessionByQrCode(qrCodeText);
        }

        public void JoinSessionByQrCodeFromFile()
        {
            if (!IsQrCodeFileExisting())
            {
                string errorMessage = "No session file found. Could not join session.";
                _multiUserService.DebugLogWarning(errorMessage);
                return;
            }

            string qrCodeTextFilePath = QrCodePath;
            string qrCodeText = File.ReadAllText(qrCodeTextFilePath);
            // The file is deleted before joining, so a session file is consumed at most once, even
            // if the join fails.
            File.Delete(qrCodeTextFilePath);
            
            JoinSessionByQrCode(qrCodeText);
        }

        private void JoinSessionByQrCode(string qrCodeText)
        {
            qrCodeText = RemovePrefix(qrCodeText);
            // Modes other than Local and Cloud fall through without any action.
            switch (_multiUserService.Mode)
            {
                case MultiUserMode.Local:
                {
                    JoinLocalSessionByQrCode(qrCodeText);
                    break;
                }
                case MultiUserMode.Cloud:
                {
                    JoinCloudSessionByQrCode(qrCodeText);
                    break;
                }
            }
        }

        private void JoinCloudSessionByQrCode(string qrCodeText)
        {
            // Maybe a local qr code was scanned. Not supported.
            if (qrCodeText.Contains(QRCODE_ENTRY_SEPARATOR))
            {
                Debug.LogWarning("The parsed qrcode is no valid cloud session code. Maybe it is a local connection code.");
                return;
            }
            
            // An id the session handler rejects is reported to the user rather than sent as a join
            // request.
            if (!_sessionHandler.IsValidSessionId(qrCodeText))
            {
                _sessionWindowHandler.NotifyInvalidCloudSessionCode();
                return;
            }
            
            var sessionInfo = new SessionInfo(qrCodeText);
            _multiUserService.RequestJoinSession(sessionInfo);
        }

        private string RemovePrefix(string qrCodeText)
        {
            string newQrCodeText = qrCodeText;
            // Text that does not start with the prefix is returned unchanged, so codes lacking it
            // are still accepted.
            if (qrCodeText.StartsWith(CLOUD_SESSION_PREFIX))
            {
                newQrCodeText = qrCodeText.Replace(CLOUD_SESSION_PREFIX, "");
            }
            return newQrCodeText;
        }

        private void JoinLocalSessionByQrCode(string qrCodeText)
        {
            _sessionWindowHandler.ClearIpList();
            try
            {
                var localSessionQrIpList = ParseLocalSessionQrCodeText(qrCodeText);
                
                localSessionQrIpList.ForEach(ip =>
                {
                    _sessionWindowHandler.AddIpAddress(ip);
                });

                // Parsing adds nothing for a code without the separator or with only malformed
                // entries; the handler is then asked whether any address is pending before
                // connecting.
                if (!_sessionWindowHandler.HasIpAddresses)
                {
                    _sessionWindowHandler.NotifyInvalidLocalSessionCode();
                    return;
                }

                _sessionWindowHandler.ConnectWithPendingIpAddresses();
            }
            catch (System.Exception e)
            {
                // Any failure while parsing or connecting is only logged, and the log call is
                // queued onto the main thread.
                CalnoDex.EnqueueActionToMainThreadQueue(() =>
                {
                    Debug.LogWarning(e);
                });
            }
        }

        private List<SerializedIpAddress> ParseLocalSessionQrCodeText(string qrCodeText)
        {
            var result   = new List<SerializedIpAddress>();
            var entries = qrCodeText.Split(new[] {QRCODE_ENTRY_SEPARATOR}, System.StringSplitOptions.None);
            if (entries.Length <= 1)
            {
                Debug.LogWarning($"QR Code has no correct session info: {qrCodeText}");
                return result;
            }
            
            for (int i = 1; i < entries.Length; i++)
            {
                try
                {
                    // A malformed entry is logged and skipped, so the remaining addresses are
                    // still used.
                    var serializedIpAddress = new SerializedIpAddress(entries[i]);
                    result.Add(serializedIpAddress);
                }
                catch (System.Exception)
                {
                    Debug.LogWarning($"Could not interpret ip address and port: {entries[i]}");
                }
            }

            return result;
        }

        public async UniTask PrepareSessionQrCode() 
        {
            string qrText = CreateQrCodeForSession();
            // Empty text, as for a local non-host or an unhandled mode, means no code is produced
            // or stored.
            if (string.IsNullOrEmpty(qrText)) 
            {
                return;
            }

            QrCodeDescription qrInfo = new()
            {
                TargetDirectoryPath = _qrCodeTargetSaveFolder,
                ImageFileName = QR_CODE_IMAGEFILE_NAME,
                TextFileName = QR_CODE_TEXTFILE_NAME,
                QrText = qrText,
                OnFileCreated = QrCodeGenerator_QrCodeGenerated,
                OnFailed = QrCodeGenerator_QrCodeGenerationFailed
            };

            CalnoDex.DebugLog("QR code creation started: " + qrInfo.QrText, this);
            // Runs before the first await, on the caller's thread. It also adds the prefix, so the
            // text logged above lacks it.
            CreateQrCode(qrInfo);
            await StoreQrCodeAsync(qrInfo);
        }

        private void CreateQrCode(QrCodeDescription qrInfo)
        {
            AppendPrefix(qrInfo);
            // The prefixed text is encoded, so both the image and the saved text file carry the
            // prefix.
            var texture = QrGenerator.EncodeString(qrInfo.QrText, qrInfo.ForegroundColor, qrInfo.BackgroundColor);
            var qrPng = texture.EncodeToPNG();
            qrInfo.QrCodeBytes = qrPng;
        }

        private void AppendPrefix(QrCodeDescription qrInfo)
        {
            string qrText = qrInfo.QrText;
            qrText = CLOUD_SESSION_PREFIX + qrText;
            qrInfo.QrText = qrText;
        }

        private async UniTask StoreQrCodeAsync(QrCodeDescription qrInfo)
        {
            byte[] qrBytes = qrInfo.QrCodeBytes;
            // Nothing is stored if encoding produced no bytes.
            if (qrBytes == null || qrBytes.Length == 0)
            {
                return;
            }

            // Cloud spectator usage uploads to a bucket; every other usage saves locally.
            if (CalnoDex.IsarUsage == CalnoDex.IsarUsageType.CloudSpectator)
            {
                await SaveQrCodeInCloudAsync(qrInfo);
            }
            else
            {
                await SaveQrCodeLocallyAsync(qrInfo);
            }
        }
        
        private async UniTask SaveQrCodeLocallyAsync(QrCodeDescription qrInfo) 
        {
            // Yielding once and then switching to the task pool moves the remaining file work off
            // the calling thread, which is why the callbacks are queued back onto the main thread.
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();
            
            var directoryPath = qrInfo.TargetDirectoryPath;
            if (Directory.Exists(directoryPath))
            {
                // The whole folder is removed first, so only the newest image and text remain in
                // it.
                Directory.Delete(directoryPath, true);
            }

            Directory.CreateDirectory(directoryPath);
            await SaveQrImageToFile(qrInfo);
            // Written after the image and outside any try, so a failure here propagates to the
            // awaiting caller instead of reaching OnFailed.
            SaveQrTextRepresentationToFile(qrInfo);
        }
        
        private async UniTask SaveQrCodeInCloudAsync(QrCodeDescription qrInfo)
        {
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();
            
            CloudHandler cloudHandler = new CloudHandler();
            // Configuration is loaded before credentials are requested. The credentials object is
            // filled in place, and only its bucket name is used below.
            await cloudHandler.LoadCloudConfigurationAsync();

            BucketCredentials bucketCredentials = new BucketCredentials();
            await cloudHandler.GetAwsBucketCredentialsAsync(bucketCredentials);

            byte[] qrBytes = qrInfo.QrCodeBytes;

            AmazonS3Client s3Client = new AmazonS3Client(Amazon.RegionEndpoint.USEast1);

            if (qrBytes == null || qrBytes.Length == 0)
            {
                return;
            }
            
            using var stream = new MemoryStream(qrBytes);

            try
            {
                Debug.Log("Uploading object to s3bucket");
                string bucketName = bucketCredentials.BucketName;
                using (var transferUtilityObj = new TransferUtility(s3Client))
                {
                    // The object key is the fixed image file name, so every upload uses the same
                    // key; the canned ACL makes the object publicly readable.
                    var transferRequest = new TransferUtilityUploadRequest()
                    {
                        BucketName = bucketName,
                        InputStream = stream,
                        StorageClass = S3StorageClass.Standard,
                        Key = qrInfo.ImageFileName,
                        CannedACL = S3CannedACL.PublicRead //To give public URL
                    };
                    await transferUtilityObj.UploadAsync(transferRequest);
                }
                
                Debug.Log("Uploading of object bucket done");
            }
            catch (System.Exception e)
            {
                // Upload failures are only logged; neither OnFileCreated nor OnFailed is invoked
                // on the cloud path.
                Debug.Log("S3 bucket creation failed" + e.Message);
            }
            finally 
            {
                stream?.DisposeAsync();
            }
        }
        
        private async System.Threading.Tasks.Task SaveQrImageToFile(QrCodeDescription qrInfo) 
        {
            string targetDirectoryPath = qrInfo.TargetDirectoryPath;
            var onFailed = qrInfo.OnFailed;
            
            // A missing folder is reported to OnFailed, queued onto the main thread, rather than
            // thrown.
            if (!Directory.Exists(targetDirectoryPath))
            {
                var exception = new DirectoryNotFoundException(targetDirectoryPath);
                CalnoDex.EnqueueActionToMainThreadQueue(() =>
                {
                    onFailed?.Invoke(exception);
                });
                
                return;
            }

            try
            {
                string filePath = Path.Combine(targetDirectoryPath, qrInfo.ImageFileName);

                byte[] qrBytes = qrInfo.QrCodeBytes;
                // The callbacks are read into locals before being queued, and the write itself
                // runs on a pool task.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    File.WriteAllBytes(filePath, qrBytes);
                });
                
                var qrFile = new CalriNiaFile(filePath, false);
                
                var onFileCreated = qrInfo.OnFileCreated;
                // Success is delivered on the main thread with a file wrapper for the written
                // path.
                CalnoDex.EnqueueActionToMainThreadQueue(() =>
                {
                    onFileCreated?.Invoke(qrFile);
                });
                
            }
            catch (System.Exception exception)
            {
                CalnoDex.EnqueueActionToMainThreadQueue(() =>
                {
                    onFailed?.Invoke(exception);
                });
            }
        }
        
        
        private void SaveQrTextRepresentationToFile(QrCodeDescription qrInfo)
        {
            // Writes the prefixed QR text next to the image in the save folder.
            File.WriteAllText(Path.Combine(qrInfo.TargetDirectoryPath, qrInfo.TextFileName), qrInfo.QrText);
        }



        private void QrCodeGenerator_QrCodeGenerated(ICalriNiaFile file) 
        {
            CalnoDex.DebugLog("QR File created: " + file.FullSystemPath, this);
            _sessionWindowHandler.LastQrCodePath = file.FullDisplayPath;

            // The path display is shown unless this instance is a client in a local session.
            if ((!_multiUserService.IsLocalSession) || (!_multiUserService.IsClient))
            {
                _sessionWindowHandler.ActivateQrPathDisplay(true);
                _sessionWindowHandler.UpdateQrCodeFilePathInUi(file.FullSystemPath);
            }
        }

        private void QrCodeGenerator_QrCodeGenerationFailed(System.Exception ex) 
        {
            // Clears and hides the path display so no stale path stays visible.
            _sessionWindowHandler.UpdateQrCodeFilePathInUi("");
            _sessionWindowHandler.ActivateQrPathDisplay(false);
            CalnoDex.DebugLogError(ex.Message);
        }

        private string CreateQrCodeForSession()
        {
            string result = "";
            
            switch (_multiUserService.Mode)
            {
                case MultiUserMode.Local:
                {
                    // Only a local host produces a code; clients get empty text and nothing is
                    // created.
                    if (!_multiUserService.IsHost)
                    {
                        return "";
                    }

                    result = GetQrTextFromLocalSessionInfo();
                    break;
                }
                case MultiUserMode.Cloud:
                {
                    // Cloud codes carry just the session's unique id, without any addresses.
                    result = _sessionWindowHandler.SessionInfo.UniqueId;
                    break;
                }
            }
            return result;
        }

        private string GetQrTextFromLocalSessionInfo()
        {
            // Requires a LocalSessionHandler; the cast throws InvalidCastException otherwise.
            var sessionHandler  = (LocalSessionHandler) _multiUserService.SessionHandler;
            var ipList          = _multiUserService.MultiUserModel.LocalIpAddresses;
            int port            = _multiUserService.LocalServerPort;

            return CreateLocalSessionQrCodeFromIpList(ipList, port);
        }

        private string CreateLocalSessionQrCodeFromIpList(List<SerializedIpAddress> ipList, int port)
        {
            StringBuilder stringBuilder = new StringBuilder();
            
            var sessionInfo = _sessionWindowHandler.SessionInfo;
            stringBuilder.Append(sessionInfo.UniqueId);
            stringBuilder.Append(QRCODE_ENTRY_SEPARATOR);
            // Every address gets the same server port, and no separator follows the last entry.
            for (var i = 0; i < ipList.Count; i++)
            {
                var serializedIpAddress = ipList[i];
                stringBuilder.Append(serializedIpAddress.IP).Append(PORT_SEPARATOR).Append(port);
                if (i != ipList.Count - 1)
                {
                    stringBuilder.Append(QRCODE_ENTRY_SEPARATOR);
                }
            }

            return stringBuilder.ToString();
        }

        public async UniTask CleanUpFilesAsync()
        {
            await UniTask.Yield();
            // Moves to the task pool like the save methods. Only the generated-code subfolder is
            // deleted, not the session text file in its parent folder.
            await UniTask.SwitchToTaskPool();

            if (!Directory.Exists(_qrCodeTargetSaveFolder))
            {
                return;
            }

            try
            {
                Directory.Delete(_qrCodeTargetSaveFolder, true);
            }
            catch (System.Exception e)
            {
                // Deletion failures are logged as warnings and not rethrown.
                _multiUserService.DebugLogWarning($"Failed to delete all QR code folders: {e}");
            }
        }
    }
}
