// Stand-in for the maker's embedded browser engine, which is not rebuilt: it keeps the settings
// the program makes and creates the cache folder; Start loads no engine.
using System.IO;

namespace HSUCF.WPF.WebBrowser
{
    public static class WebBrowserManager
    {
        private static string cachePath;

        public static bool EnableFlash { get; set; }

        public static bool BackspaceNavigation { get; set; }

        public static bool IgnoreCertificateErrors { get; set; }

        public static bool Debugging { get; set; }

        public static void SetCachePath(string path)
        {
            cachePath = Directory.CreateDirectory(path).FullName;
        }

        public static void Start()
        {
        }
    }
}
