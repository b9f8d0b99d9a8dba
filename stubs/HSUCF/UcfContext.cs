// Stand-in for the maker's framework context: the program's log under log/, its one T2 handler
// and the name of the user logged in.
using System;
using System.IO;
using HSUCF.Communication;

namespace HSUCF.WPF.Core
{
    public static class UcfContext
    {
        private static readonly object logLock = new object();
        private static readonly IT2DataHandler t2 = new T2DataHandler();
        private static string userName;

        public static IT2DataHandler T2
        {
            get { return t2; }
        }

        public static string UserName
        {
            get { return userName; }
        }

        public static void SetUser(string name)
        {
            userName = name;
        }

        public static void LogInfo(string msg)
        {
            Log("INFO", msg);
        }

        public static void LogError(string msg)
        {
            Log("ERROR", msg);
        }

        private static void Log(string level, string msg)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log");
            lock (logLock)
            {
                Directory.CreateDirectory(dir);
                File.AppendAllText(Path.Combine(dir, DateTime.Now.ToString("yyyyMMdd") + ".log"),
                    string.Format("{0:yyyy-MM-dd HH:mm:ss} [{1}] {2}{3}", DateTime.Now, level, msg, Environment.NewLine));
            }
        }
    }
}
