// Stand-in for the maker's WPF controls: plain WPF windows, buttons, a password field and
// message boxes with only the members the project calls.
using System.Windows;
using System.Windows.Controls;

namespace HSUCF.WPF.Controls
{
    public class HsWindow : Window
    {
    }

    public class HsButton : Button
    {
    }

    /// <summary>
    /// 密码框：Value 为输入的原文（替身不保存其他形式），按键事件来自内部的 PasswordBox
    /// </summary>
    public class HsSecureTextBox : UserControl
    {
        private readonly PasswordBox box = new PasswordBox();

        public HsSecureTextBox()
        {
            Content = box;
        }

        public string Value
        {
            get { return box.Password; }
        }

        public void Clear()
        {
            box.Clear();
        }

        public new bool Focus()
        {
            return box.Focus();
        }

        public static string Decode(string value)
        {
            return value;
        }
    }

    public static class HsMessageBox
    {
        public static MessageBoxResult Show(string text)
        {
            return MessageBox.Show(text);
        }

        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button)
        {
            return MessageBox.Show(text, caption, button);
        }
    }
}
