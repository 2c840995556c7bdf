using System;
using System.IO;
using CalriNia.Player.Ares;
using CalriNia.VeldeLin.Core.Application;
using Xunit;

namespace Tests.CalriNiaServices
{
    /// <summary>Starts the ARES app once through the player's start (AresStart) in a temp folder; CalnoDex is a process-wide singleton.</summary>
    public sealed class AresAppFixture : IDisposable
    {
        public AresSession Session { get; }
        public string Root { get; }
        public bool AllServicesInitialized { get; }
        private readonly string _previousDirectory;

        public AresAppFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "ares-tests-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            // As a player runs in its own folder: 024 maps known folders to Windows-style paths, which are relative names here.
            Directory.CreateDirectory(Root);
            _previousDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Root;
            Session = AresStart.Start(new AresStartOptions { RootFolder = Root });
            AllServicesInitialized = Session.WaitForAllServicesInitialized(60);
        }

        public void Dispose()
        {
            Session.Quit();
            Environment.CurrentDirectory = _previousDirectory;
            try { Directory.Delete(Root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }

    [CollectionDefinition(Name)]
    public class AresAppCollection : ICollectionFixture<AresAppFixture>
    {
        public const string Name = "ARES app (CalnoDex)";
    }
}
