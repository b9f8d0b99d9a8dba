/*
 * Reads key=value pairs from one named section of an INI file in the program's Config folder.
 * GetDisplaySetting uses this to look up texts in DisplaySetting.ini and falls back to the key
 * itself when the text is not there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace COM.XmlOperate
{
    public enum enumBizType
    {
        ERROR,
        HINT
    }

    /// <summary>
    /// 读取程序目录下 Config 中的 ini 配置
    /// </summary>
    public static class IniOperate
    {
        /// <summary>
        /// DisplaySetting.ini 中 [section] 的 key 的显示文字；没有时返回 key
        /// </summary>
        public static string GetDisplaySetting(string section, string key, enumBizType type)
        {
            string value;
            // The file is read again from disk on every call.
            return ReadSection("DisplaySetting.ini", section).TryGetValue(key, out value) ? value : key;
        }

        internal static Dictionary<string, string> ReadSection(string fileName, string section)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", fileName);
            string current = null;
            // When the file is missing, the loop runs over no lines and an empty map is returned.
            foreach (string raw in File.Exists(path) ? File.ReadAllLines(path, Encoding.UTF8) : new string[0])
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // For example, "[HotKey]" makes current "HotKey". Section names are compared
                    // case-sensitively, and a section that appears twice is merged.
                    current = line.Substring(1, line.Length - 2);
                }
                else if (current == section && eq > 0)
                {
                    // Key and value are split at the first '=' and trimmed, so "Save = Control+S"
                    // maps "Save" to "Control+S". A line starting with '=' is skipped, and a later
                    // duplicate key overwrites the earlier one.
                    values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            return values;
        }
    }
}
