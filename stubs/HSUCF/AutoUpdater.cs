// Stand-in for the maker's auto-updater: it looks for the update files that T2 saved (or the
// download folder given), asks through OnUpdate and starts the updater program on an answer of 1.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using HSUCF.WPF.Core;

namespace HSUCF.Tools
{
    public enum UpdateMode
    {
        Force
    }

    public class UpdaterStartInfo
    {
        public string ConfigFile { get; set; }
        public string MainAppName { get; set; }
        public string UpdaterAppName { get; set; }
        public string LogDir { get; set; }
        public string HttpServer { get; set; }
        public UpdateMode UpdateMode { get; set; }
        public string WorkingPath { get; set; }
        public string DownLoadPath { get; set; }
    }

    public class UpdateExceptionEventArgs : EventArgs
    {
    }

    public static class AutoUpdater
    {
        /// <summary>
        /// 发现更新文件时询问：参数为总大小和最新日期，返回 1 时启动更新程序
        /// </summary>
        public static event Func<string, string, int> OnUpdate;

        public static void Start(UpdaterStartInfo info)
        {
            string dir = string.IsNullOrEmpty(info.DownLoadPath) ? UcfContext.T2.Configuration.UpdateSaveDir : info.DownLoadPath;
            FileInfo[] files = Directory.Exists(dir) ? new DirectoryInfo(dir).GetFiles("*", SearchOption.AllDirectories) : new FileInfo[0];
            if (files.Length == 0 || OnUpdate == null)
            {
                return;
            }
            string size = string.Format("{0:0.0}KB", files.Sum(f => f.Length) / 1024.0);
            string date = files.Max(f => f.LastWriteTime).ToString("yyyy-MM-dd HH:mm");
            if (OnUpdate(size, date) != 1)
            {
                return;
            }
            if (File.Exists(info.UpdaterAppName))
            {
                Process.Start(info.UpdaterAppName);
            }
            else
            {
                Directory.CreateDirectory(info.LogDir);
                File.AppendAllText(Path.Combine(info.LogDir, "update.log"),
                    string.Format("{0:yyyy-MM-dd HH:mm:ss} 未找到更新程序：{1}{2}", DateTime.Now, info.UpdaterAppName, Environment.NewLine));
            }
        }
    }
}
