/*
 * Login window: converts the typed password into its stored form and asks the App to validate the
 * user with it. On failure it shows the Login_Fail display text. On success it opens MainWnd with
 * the stored form and the user name, makes that the main window, and closes itself.
 */
using System.Text;
using System.Windows;
using COM.T2;
using COM.XmlOperate;
using HSUCF.WPF.Controls;

namespace EIRT
{
    /// <summary>
    /// 登录窗口
    /// </summary>
    public partial class LoginWnd : HsWindow
    {
        public LoginWnd()
        {
            InitializeComponent();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            string pwd = T2Operate.GetSM4Password(T2Operate.Base64Encode(Encoding.UTF8, stPassword.Value));
            if (!((App)Application.Current).ValidUser(txtUser.Text, pwd))
            {
                HsMessageBox.Show(IniOperate.GetDisplaySetting("Login_Error", "Login_Fail", enumBizType.ERROR));
                return;
            }
            MainWnd main = new MainWnd(pwd, txtUser.Text);
            Application.Current.MainWindow = main;
            main.Show();
            Close();
        }
    }
}
