// Stand-in for VisionLib's licence file reference (model tracking SDK): where the licence text comes from; no licence text is ever accepted here.
using System;

namespace Visometry.VisionLib.SDK.Core
{
    [Serializable]
    public class LicenseFile
    {
        public string path = "";
        public string content = "";
    }
}
