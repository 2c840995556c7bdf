/*
 * Owns the OmniClient connection and the user's saved server credentials. When Unity enables the
 * asset, OnEnable creates the client with a log level read from the command line and forwards its
 * connection status changes through ConnectionStatusChanged. It also derives a per-user credential
 * file path and starts loading that file without awaiting it. Each public credential method first
 * waits for that load if it is still running, then works on the loaded storage. Writes to disk
 * happen at most once every five seconds, and OnDestroy disposes the client and makes one last
 * write, waiting a bounded time for it.
 */
using CalriNia.Omniverse;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Newtonsoft.Json;
using UnityEngine;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;

namespace CalriNia.Ares.Pro.Omniverse
{
    public class OmniverseConnector : ScriptableObject
    {

        public OmniClient Client { get; private set; } 
        public string ServerUrl { get; set; }

        /// <summary>
        /// Starts at the Unix epoch so that the first write always passes the five-second throttle.
        /// </summary>
        private DateTime _lastSaveTime = DateTime.UnixEpoch;
        private OmniverseCredentialStorage _savedCredentials;
        private string _credentialSavePath;
        /// <summary>
        /// Set once in OnEnable, and stays null if OnEnable threw before the load was started.
        /// </summary>
        private Task _firstLoadTask;

        public event ConnectionStatusCallback ConnectionStatusChanged;

        public async Task<Dictionary<string, List<string>>> GetAllSavedUsersPerServerAsync()
        {
            await AwaitFirstLoadAsync();

            return _savedCredentials.GetAllSavedUsersPerServer();
        }

        public async Task<string> GetLastUsedServerUrlAsync()
        {
            await AwaitFirstLoadAsync();

            return _savedCredentials.LastUsedServerUrl;
        }


        public async Task SaveCredentialsAsync(string serverUrl, string userName, string password)
        {
            await AwaitFirstLoadAsync();

            await _savedCredentials.AddCredentialAsync(serverUrl: serverUrl, userName: userName, password: password);
            // The server just saved also becomes the last used one, which
            // GetLastUsedServerUrlAsync then returns.
            _savedCredentials.LastUsedServerUrl = serverUrl;
            await WriteCredentialsToDiskAsync();
        }

        public async Task<string> RetrievePasswordAsync(string serverUrl, string userName)
        {
            await AwaitFirstLoadAsync();

            return await _savedCredentials.RetrievePasswordAsync(serverUrl: serverUrl, userName: userName);
        }

        public async Task DeleteCredentialsAsync(string serverUrl, string userName)
        {
            await AwaitFirstLoadAsync();

            // Only the in-memory storage changes here. The removal reaches the file on a later
            // call to WriteCredentialsToDiskAsync.
            await _savedCredentials.DeleteCredentialAsync(serverUrl: serverUrl, userName: userName);
        }

        /// <summary>
        /// The first load while it is still running, else a completed task: a load that has
        /// already finished, even with a fault, is not awaited, so its exception is not rethrown.
        /// If OnEnable failed before starting the load, there is no task to wait on and the
        /// storage stays null.
        /// </summary>
        private Task AwaitFirstLoadAsync()
        {
            return _firstLoadTask?.IsCompleted == false ? _firstLoadTask : Task.CompletedTask;
        }

        private async Task WriteCredentialsToDiskAsync()
        { 
            DateTime now = DateTime.Now;

            // A write less than five seconds after the last one is skipped, not deferred. For
            // example, with saves at 0 s and 3 s, only the first is written; the 3 s change waits
            // for the next write that passes this check.
            if (now - _lastSaveTime > TimeSpan.FromSeconds(5))
            {
                await _savedCredentials.SaveToFileAsync(_credentialSavePath);
                _lastSaveTime = now;
            }
        }

        private void OnEnable()
        {
            try
            {
                var logLevel = GetOmniClientLogLevel();
                // The client receives the synchronization context that is current when OnEnable
                // runs.
                Client = new OmniClient(logLevel: logLevel,
                                cb: (string serverUrl, ConnectionStatus status) =>
                                {
                                    // The lambda reads the event each time it fires, so handlers
                                    // added after OnEnable still receive status changes.
                                    ConnectionStatusChanged?.Invoke(serverUrl, status);
                                },
                                SynchronizationContext.Current);

                //Application.productName is automatically retrieved from project settings.
                //Application.version is automatically retrieved from project settings.
                //Last parameter is an extra environment string.
                Client.SetProductInfo(Application.productName, Application.version, "");
                
                var userManagementService = CalnoDex.GetService<ICalriNiaUserManagementService>();
                var currentUser = userManagementService.GetCurrentUser();
                var userName = currentUser.Credentials.UserName;

                // Credentials are stored per application user, in
                // '<UserDirectoryPath>/<userName>/OmniverseCredentials.json'.
                _credentialSavePath = System.IO.Path.Combine(userManagementService.UserDirectoryPath, userName, "OmniverseCredentials.json");
                // The load is started without awaiting so that OnEnable returns at once. The
                // public methods wait for it through AwaitFirstLoadAsync.
                _firstLoadTask = LoadCredentialsFromDiskAsync();
            }
            catch (Exception e)
            {
                //OmniClient will not have been initialized! Further interaction is not possible!
                Debug.LogException(e);
            }
        }

        private void OnDestroy()
        {
            if(Client != null)
            {
                Client.Dispose();
                // Wait blocks the destroying thread for at most 1.5 seconds, and its completion
                // flag is discarded. The write is still subject to the five-second throttle, so it
                // may be skipped.
                _ = WriteCredentialsToDiskAsync().Wait(1500);
            }
        }

        private async Task LoadCredentialsFromDiskAsync()
        {
            _savedCredentials = await OmniverseCredentialStorage.FromFileAsync(_credentialSavePath);
        }

        /// <summary>
        /// Uses the argument after the first '-omniverseLogLevel'. For example, the arguments 'app
        /// -omniverseLogLevel X' give index 1, and 'X' at index 2 is parsed. If the flag is absent
        /// or last, or its value does not parse as a LogLevel name or number, Warning is returned.
        /// </summary>
        private LogLevel GetOmniClientLogLevel()
        {
            string[] args = Environment.GetCommandLineArgs();
            int index = -1;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-omniverseLogLevel")
                {
                    index = i;
                    break;
                }
            }

            if (index > -1 && index < args.Length - 1)
            {
                int parameterIndex = index + 1;
                if (Enum.TryParse(args[parameterIndex], out LogLevel level))
                {
                    return level;
                }
            }

            return LogLevel.Warning;
        }
    }
}
