/*
 * Main window: keeps the stored password and user name from login and counts idle seconds with a
 * one-second DispatcherTimer. When the count reaches the IdleSeconds app setting, it stops the
 * timer and shows QuitTips, whose ReLogin callback opens a fresh LoginWnd and closes this window.
 * The password buttons open changePasswordWindow modally: with no arguments for the trade
 * password, and with the stored password and user name for the login password.
 */
using System;
using System.Configuration;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using EIRT.Login.Window;
using HSUCF.WPF.Controls;

namespace EIRT
{
    /// <summary>
    /// 主窗口
    /// </summary>
    public partial class MainWnd : HsWindow
    {
        private readonly DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// int.Parse throws when IdleSeconds is missing or not a number, and then the window cannot
        /// be constructed.
        /// </summary>
        private readonly int idleSeconds = int.Parse(ConfigurationManager.AppSettings["IdleSeconds"]);
        private readonly string storedPwd;
        private readonly string userName;

        /// <summary>
        /// 无操作的秒数
        /// </summary>
        public int TimeCount { get; set; }

        public MainWnd(string storedPwd, string userName)
        {
            InitializeComponent();
            this.storedPwd = storedPwd;
            this.userName = userName;
            Title = ConfigurationManager.AppSettings["ClientName"];
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += timer_Tick;
            timer.Start();
        }

        private void HsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            DataCommands.intHotKey(true);
        }

        private void ResetTimeCount(object sender, InputEventArgs e)
        {
            // Setting the count back to zero starts the idle period over.
            TimeCount = 0;
        }

        /// <summary>
        /// 无操作达到 IdleSeconds 时提示退出并重新登录
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            TimeCount++;
            // With IdleSeconds at 300, the tips appear on the 300th tick, about five minutes after
            // the last reset.
            if (TimeCount < idleSeconds)
            {
                return;
            }
            // The timer is stopped first, so no more ticks can open further tips while one is
            // showing.
            timer.Stop();
            QuitTips tips = new QuitTips(string.Format("您已{0}秒未操作，即将退出。", idleSeconds));
            tips.ReLogin = () =>
            {
                LoginWnd login = new LoginWnd();
                Application.Current.MainWindow = login;
                login.Show();
                Close();
            };
            tips.Show();
        }

        private void btnTradePwd_Click(object sender, RoutedEventArgs e)
        {
            ShowOwned(new changePasswordWindow());
        }

        private void btnLoginPwd_Click(object sender, RoutedEventArgs e)
        {
            ShowOwned(new changePasswordWindow(storedPwd, userName));
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            ShowOwned(new About());
        }

        private void ShowOwned(Window window)
        {
            window.Owner = this;
            // The Owner keeps the dialog tied to this window, and ShowDialog blocks until the
            // dialog closes.
            window.ShowDialog();
        }
    }
}
