/*
 * Keeps saved passwords per server URL, where each server entry holds two parallel lists: user
 * names and their encrypted passwords, matched by index. Passwords are encrypted with DPAPI for
 * the current Windows user and stored as base64 text. The whole object, meaning the private
 * dictionary and the public LastUsedServerUrl, is written to and read from a JSON file with
 * Newtonsoft.Json. Changes only stay in memory until SaveToFileAsync is called, and FromFileAsync
 * returns an empty store when the file does not exist.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace CalriNia.Ares.Pro.Omniverse
{
    using Newtonsoft.Json;
    using UnityEngine;

    // This class is intended to be serialized/deserialized by Newtonsoft.JSON.
    [JsonObject]
    class OmniverseCredentialStorage
    {
        /// <summary>
        /// Used by both save and load when the caller passes a null or empty path, and set once in
        /// the static initializer from Unity's persistent data folder.
        /// </summary>
        static readonly string DefaultFilePath = Path.Combine(UnityEngine.Application.persistentDataPath, "OmniverseCredentials.json");

        /// <summary>
        /// Private, so it needs this attribute for Newtonsoft to serialize it, and its keys are
        /// server URLs compared exactly and case-sensitively.
        /// </summary>
        [JsonProperty]
        ConcurrentDictionary<string, PerServerCredentials> _perServerCredentials = new ();

        /// <summary>
        /// Serialized with the credentials because public properties of a JsonObject are included
        /// by default.
        /// </summary>
        public string LastUsedServerUrl { get; set; } = "";

        /// <summary>
        /// Each user name list is copied, so a caller changing the result does not change the
        /// stored lists, and TryGetValue skips any key that is gone by lookup time.
        /// </summary>
        public Dictionary<string, List<string>> GetAllSavedUsersPerServer()
        {
            var outList = new Dictionary<string, List<string>>();
            foreach (var serverUrl in _perServerCredentials.Keys)
            {
                if (_perServerCredentials.TryGetValue(serverUrl, out var perServer))
                {
                    var currList = new List<string>();
                    currList.AddRange(perServer.userNames);
                    outList.Add(serverUrl, currList);
                }
            }
            return outList;
        }

        /// <summary>
        /// Adds a user, or replaces the password of a user that already exists for that server.
        /// </summary>
        public async Task AddCredentialAsync(string serverUrl, string userName, string password)
        {
            await Task.Run(() =>
            {
                PerServerCredentials perServer = null;
                if (_perServerCredentials.ContainsKey(serverUrl))
                {
                    perServer = _perServerCredentials[serverUrl];
                }

                // Passed in plaintext; serialize this as an encrypted string in the corresponding PerServerCredentials.
                var passwordToEncrypt = Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(password), null, DataProtectionScope.CurrentUser));

                // First entry for some serverUrl
                if (perServer == null)
                {
                    // A new entry starts with one name at index 0 and its password at index 0.
                    perServer = new PerServerCredentials();
                    perServer.userNames.Add(userName);
                    perServer.encryptedPasswordData.Add(passwordToEncrypt);
                    _perServerCredentials.TryAdd(serverUrl, perServer);

                    return;
                }

                // index is declared outside the loop so that after the loop it equals Count when
                // no name matched; with names ["a","b"], adding "b" stops at 1 and overwrites,
                // while adding "c" ends at 2 and appends.
                int index;
                for (index = 0; index < perServer.userNames.Count; ++index)
                {
                    if (perServer.userNames[index] == userName)
                    {
                        perServer.encryptedPasswordData[index] = passwordToEncrypt;
                        break;
                    }
                }

                // the username/password combination we're trying to add didn't already exist.
                if (index == perServer.userNames.Count)
                {
                    perServer.userNames.Add(userName);
                    perServer.encryptedPasswordData.Add(passwordToEncrypt);
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Does nothing for an unknown server or user, and the server entry stays even if both
        /// lists end up empty.
        /// </summary>
        public async Task DeleteCredentialAsync(string serverUrl, string userName)
        {
            await Task.Run(() =>
            {
                if (!_perServerCredentials.ContainsKey(serverUrl))
                {
                    return;
                }

                var perServer = _perServerCredentials[serverUrl];
                var index = perServer.userNames.IndexOf(userName);
                if (index == -1)
                {
                    return;
                }

                // Removing the same index from both lists keeps names and passwords aligned.
                perServer.userNames.RemoveAt(index);
                perServer.encryptedPasswordData.RemoveAt(index);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns null for an unknown server or user, and both checks run before the work is moved
        /// to a background task.
        /// </summary>
        public async Task<string> RetrievePasswordAsync(string serverUrl, string userName)
        {
            if (!_perServerCredentials.ContainsKey(serverUrl))
            {
                return null;
            }

            var index = _perServerCredentials[serverUrl].userNames.IndexOf(userName);
            if (index == -1)
            {
                return null;
            }

            return await Task.Run(() =>
            {
                // decrypt, then copy.
                var passwordDecrypted = ProtectedData.Unprotect(Convert.FromBase64String(_perServerCredentials[serverUrl].encryptedPasswordData[index]), null, DataProtectionScope.CurrentUser);
                // Decodes as UTF-16 (Encoding.Unicode), the same encoding AddCredentialAsync used
                // before encrypting.
                return Encoding.Unicode.GetString(passwordDecrypted);
            }).ConfigureAwait(false);
        }

        public async Task SaveToFileAsync(string path)
        {
            await Task.Run(async () =>
            {
                if (string.IsNullOrEmpty(path))
                {
                    path = DefaultFilePath;
                }
                // Serializes this whole object, and WriteAllTextAsync replaces any existing file.
                var serializedData = JsonConvert.SerializeObject(this);
                await System.IO.File.WriteAllTextAsync(path, serializedData);
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Only FileNotFoundException is caught, so other read or JSON errors still reach the
        /// caller.
        /// </summary>
        public static async Task<OmniverseCredentialStorage> FromFileAsync(string path)
        {
            try
            {
                return await Task.Run(async () =>
                {
                    if (string.IsNullOrEmpty(path))
                    {
                        path = DefaultFilePath;
                    }
                    using var fs = File.OpenRead(path);
                    using var sr = new StreamReader(fs);
                    return JsonConvert.DeserializeObject<OmniverseCredentialStorage>(await sr.ReadToEndAsync());
                }).ConfigureAwait(false);
            }
            catch (FileNotFoundException)
            {
                // The lambda assigns to the captured path, so when it was defaulted this logs
                // DefaultFilePath.
                Debug.Log($"No Omniverse credentials found at {path}");
            }

            return new OmniverseCredentialStorage();
        }
    }
}
