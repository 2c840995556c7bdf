using System;

// The program's start for the Unity apps. One argument picks the app: absorber, ares or space-launcher.
// The host joins each app as its start-up classes come into the build.
public static class Program
{
    public static int Main(string[] args)
    {
        var app = args.Length > 0 ? args[0] : "";
        switch (app)
        {
            case "ares":
                // 004's PDF training report: PDFsharp finds no platform fonts off Windows; the player gives it PDFsharp's fail-safe resolver.
                if (!OperatingSystem.IsWindows()) PdfSharp.Fonts.GlobalFontSettings.FontResolver ??= new PdfSharp.Snippets.Font.FailsafeFontResolver();
                return CalriNia.Player.Ares.AresStart.Run(args);
            case "space-launcher":
                return SpaceLauncherScene.Run();
            case "absorber":
                return Absorber.Player.AbsorberStart.Run(args);
            default:
                Console.Error.WriteLine("usage: player absorber|ares|space-launcher");
                return 2;
        }
    }
}
