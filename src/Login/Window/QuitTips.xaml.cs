/*
 * Shows a quit notice that counts down once a second, then runs the ReLogin callback and closes
 * itself. The constructor starts the timer, whose ticks rewrite the message with the seconds left.
 * BtnClose can be reached by the timer or by the button.
 */
using COM.T2;
using COM.XmlOperate;
using HSUCF.WPF;
using HSUCF.WPF.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace EIRT.Login.Window
{
    /// <summary>
    /// Interaction logic for QuitTips.xaml
    /// </summary>
    /// 
    public delegate void ReLoginDelegate();

    public partial class QuitTips : HsWindow
    {
        private DispatcherTimer timer;
        private string strMsg;
        public ReLoginDelegate ReLogin;
        /// <summary>
        /// 自动退出时间默认为10秒
        /// </summary>
        private int time = 10;
        public QuitTips(string msg)
        {
            InitializeComponent();
            strMsg = msg;
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(timer_Tick);
            timer.Interval = new TimeSpan(0, 0, 0, 1, 0);
            timer.Start();
        }
        /// <summary>
        /// 倒计时 自动退出
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            // With time starting at 10, ticks show 10 down to 1, and the eleventh tick, about
            // eleven seconds in, calls BtnClose.
            if (time > 0)
            {
                tipMsg.Text = strMsg + "\n再点击“取消”按钮可以取消退出\n退出倒计时：" + time + "秒";
                time--;
            }
            else
            {
                BtnClose(null, null);
            }
        }
        /// <summary>
        /// 退出平台
        /// </summary>
        private void BtnClose(object sender, RoutedEventArgs e)
        {
            // While ReLogin is unassigned this does nothing, so the timer keeps running and calls
            // it again each second.
            if (ReLogin != null)
            {
                ReLogin();
                // Clearing ReLogin makes the callback run at most once, even if both the button
                // and the timer reach this method.
                ReLogin = null;
                timer.Stop();
                base.Close();
            }
        }
    }
}
