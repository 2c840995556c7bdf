/*
 * Finds the client application's executable. It takes the folder holding the running assembly,
 * moves up one level, and returns the first .exe in that folder whose file name starts with
 * ClientAppName, ignoring case. Only that single parent folder is searched, not its subfolders.
 */
using CalriNia.VeldeLin.Utilities.AppLauncherUtils.Debug;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace StandaloneRuntimeBroker.Utils
{
    class ClientSearch
    {
        public string ClientAppName;
        /// <summary>
        /// This constructor leaves ClientAppName null. It must be set before searching, because
        /// FoundExeInDirectory calls ToLower on it.
        /// </summary>
        public ClientSearch()
        {

        }

        public ClientSearch(string clientAppName)
        {
            ClientAppName = clientAppName;
        }

        public bool FoundClientExe(out string clientPath)
        {
            // clientPath stays empty when no match is found.
            clientPath = "";
            string startPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            DebugHelper.WriteLine("Startpath for clientsearch: " + startPath);


            //try to search one folder up trough parent folders
            DirectoryInfo parentFolder = Directory.GetParent(startPath);
              
            if (FoundExeInDirectory(parentFolder.FullName, out clientPath))
            {
                DebugHelper.WriteLine("Found exe in : " + clientPath);
                return true;
            }
            else
            {
                DebugHelper.WriteLine("no client exe found in parent folder : " + parentFolder.FullName);
            }

            return false;
        }

        bool FoundExeInDirectory(string directory, out string clientPath)
        {
            clientPath = "";
            // Lists only the top level of the folder. The order comes from the file system, so
            // with several matches the one returned is not fixed.
            var paths = new List<string>(Directory.EnumerateFiles(directory, "*.exe"));

            string lowerAppName = ClientAppName.ToLower();

            foreach (string path in paths)
            {
                //just open up any .exe file which begins with the client application name
                if (Path.GetFileNameWithoutExtension(path.ToLower()).StartsWith(lowerAppName))
                {
                    clientPath = path;
                    return true;
                }

            }

            return false;
        }
    }
}
