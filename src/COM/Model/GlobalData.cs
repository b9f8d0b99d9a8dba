/*
 * Builds, when GlobalData is first used, a map from button names to hotkeys, taken from the
 * [HotKey] section of Config/HotKey.ini through IniOperate.ReadSection. Each value is split at its
 * last plus sign: the part after it is the Key and the part before it is the set of ModifierKeys.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using COM.XmlOperate;

namespace COM.Model
{
    /// <summary>
    /// 快捷键：HotKey.ini 中 Name=Modifiers+Key
    /// </summary>
    public class HotKeySetting
    {
        public Key HotKey { get; set; }
        public ModifierKeys ModiKeys { get; set; }
        public string DisplayName { get; set; }
    }

    public static class GlobalData
    {
        /// <summary>
        /// 按钮名称到快捷键，读自 Config/HotKey.ini 的 [HotKey] 节
        /// </summary>
        public static Dictionary<string, HotKeySetting> BtnHotKey = LoadHotKeys();

        private static Dictionary<string, HotKeySetting> LoadHotKeys()
        {
            Dictionary<string, HotKeySetting> hotKeys = new Dictionary<string, HotKeySetting>();
            foreach (KeyValuePair<string, string> item in IniOperate.ReadSection("HotKey.ini", "HotKey"))
            {
                // For example, "Control+Shift+F5" gives plus 13, so the Key is F5 and
                // "Control,Shift" is parsed as the combined flags Control|Shift. A value with no
                // plus, such as "F2", gives plus -1, so the whole value is the Key and the
                // modifiers are None.
                int plus = item.Value.LastIndexOf('+');
                HotKeySetting setting = new HotKeySetting();
                // A name that is not in the Key enum makes Enum.Parse throw, and the exception
                // leaves the static initializer, so GlobalData cannot be used.
                setting.HotKey = (Key)Enum.Parse(typeof(Key), item.Value.Substring(plus + 1));
                setting.ModiKeys = plus < 0 ? ModifierKeys.None : (ModifierKeys)Enum.Parse(typeof(ModifierKeys), item.Value.Substring(0, plus).Replace('+', ','));
                setting.DisplayName = item.Value;
                hotKeys[item.Key] = setting;
            }
            return hotKeys;
        }
    }
}
