using System;
using System.IO;

namespace Absorber.Player
{
    /// <summary>What the Absorber start builds that a Unity build or its scene would fix: the folder the player runs in and
    /// the build target. Everything else (role, server address, services URL) is the app's own: its command-line arguments
    /// (-AppMode, -ServerIp, -Services, ...) and the ApplicationSettings.json in the persistent data folder.</summary>
    public sealed class AbsorberStartOptions
    {
        /// <summary>Root of Application.dataPath/persistentDataPath/temporaryCachePath (created); ApplicationSettings.json,
        /// saves and CrashMarker.txt go to its Persistent folder.</summary>
        public string RootFolder = Path.Combine(Path.GetTempPath(), "absorber-player");

        /// <summary>Plays a build for Unity's dedicated-server target (Application.platform LinuxServer): the app starts as
        /// dedicated server whatever the settings say.</summary>
        public bool DedicatedServer;

        /// <summary>The scene's session password (inspector values): the one the host's connection approval asks for and the
        /// one the bootstrapper sends with its connection request.</summary>
        public string Password = "";

        /// <summary>Plays a windowed player with a graphics device (not batch mode): what needs one runs, such as 015's
        /// Holographic Remoting to the headset, though nothing is drawn.</summary>
        public bool Windowed;

        /// <summary>Reads the player's own options (the app's arguments stay in the command line for the app to read):
        /// --root DIR, --dedicated-server, --password PW, --windowed.</summary>
        public static AbsorberStartOptions FromArgs(string[] args)
        {
            var options = new AbsorberStartOptions();
            for (int i = 1; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--root" when i + 1 < args.Length:
                        options.RootFolder = args[++i];
                        break;
                    case "--dedicated-server":
                        options.DedicatedServer = true;
                        break;
                    case "--password" when i + 1 < args.Length:
                        options.Password = args[++i];
                        break;
                    case "--windowed":
                        options.Windowed = true;
                        break;
                }
            }
            return options;
        }
    }
}
