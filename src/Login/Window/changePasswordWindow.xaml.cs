/*
 * Lets the user change a password in one of two modes chosen by the constructor. With the
 * parameterless one, the old-password row is shown and the pay password is changed through
 * T2Operate.ChangePayPwd. With the two-argument one, the row is hidden and the login password for
 * the given user is changed through ChangeLoginPwd, using the stored old value. btnConfirm_Click
 * runs the checks in order and asks for confirmation before calling the service. Enter moves
 * through the fields and finally confirms, and isChangeSuc is set to true only when the change
 * succeeds.
 */
using COM.T2;
using COM.XmlOperate;
using HSUCF.WPF.Controls;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace EIRT.Login.Window
{
    /// <summary>
    /// Interaction logic for ChangePasswordWindow.xaml
    /// </summary>
    public partial class changePasswordWindow : System.Windows.Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Stays false unless the service call in btnConfirm_Click succeeds; Escape and Cancel set
        /// it back to false before closing.
        /// </summary>
        public bool isChangeSuc = false;

        #region IPropertyNotify实现
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnNotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        /// <summary>
        /// Old password as passed to the second constructor; it is compared with the GetSM4Password
        /// result for the new password and handed to ChangeLoginPwd unchanged.
        /// </summary>
        private string m_oldPwd = string.Empty;
        private string m_userID = string.Empty;
        public changePasswordWindow()
        {
            InitializeComponent();
            stOldPassword.Focus();
            spOldPassword.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Login-password mode: collapsing the old-password row and setting the height to 160
        /// leaves only the new and confirm fields, because the old value comes from the caller.
        /// </summary>
        public changePasswordWindow(string oldPwd,string userId)
        {
            InitializeComponent();
            spOldPassword.Visibility = Visibility.Collapsed;
            this.Height = 160;
            m_oldPwd = oldPwd;
            m_userID = userId;
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            string strErrorInfo = string.Empty;
            // Checks run in a fixed order and each failure shows a message text from IniOperate
            // and returns, so only the first problem is reported.
            if (spOldPassword.Visibility == Visibility.Visible
                && stOldPassword.Value == "")
            {
                HsMessageBox.Show(IniOperate.GetDisplaySetting("Login_Error"
                                ,"Login_TradeLogin_OldPwd_Empty"
                                ,enumBizType.ERROR));
                return;
            }

            if (stNewPassword.Value == "")
            {
                HsMessageBox.Show(IniOperate.GetDisplaySetting("Login_Error"
                                ,"Login_TradeLogin_NewPwd_Empty"
                                ,enumBizType.ERROR));
                return;
            }

            // The new password must differ from the old one. In pay mode the two box values are
            // compared directly. In login mode the new value is Base64-encoded as UTF-8, passed
            // through GetSM4Password and compared with m_oldPwd.
            if (spOldPassword.Visibility == Visibility.Visible)
            {
                if (stNewPassword.Value == stOldPassword.Value)
                {
                    HsMessageBox.Show(IniOperate.GetDisplaySetting("Login_Error"
                                ,"Login_ChangePwd_NewPwd_Old"
                                ,enumBizType.ERROR));
                    stNewPassword.Clear();
                    stSurePassword.Clear();
                    stNewPassword.Focus();
                    return;
                }
            }
            else
            {
                if (T2Operate.GetSM4Password(T2Operate.Base64Encode(System.Text.Encoding.UTF8, stNewPassword.Value))
                    == m_oldPwd)
                {
                    HsMessageBox.Show(IniOperate.GetDisplaySetting("Login_Error"
                                ,"Login_ChangePwd_NewPwd_Old"
                                ,enumBizType.ERROR));
                    stNewPassword.Clear();
                    stSurePassword.Clear();
                    stNewPassword.Focus();
                    return;
                }
            }

            // Length is counted on the decoded text and must be 6 to 20 characters inclusive, so
            // "abc12" (5) fails and "abc123" (6) passes.
            if ((HsSecureTextBox.Decode(stNewPassword.Value).Length < 6) || (HsSecureTextBox.Decode(stNewPassword.Value).Length > 20))
            {
                HsMessageBox.Show(IniOperate.GetDisplaySetting("Login_Error"
                                ,"Login_ChangePwd_NewPwd_Long"
                                ,enumBizType.ERROR));
                stNewPassword.Clear();
                stSurePassword.Clear();
                stNewPassword.Focus();
                return;
            }

            if (!NewPwdRegularJudge(HsSecureTextBox.Decode(stNewPassword.Value)))
            {
                HsMessageBox.Show(IniOperate.GetDisplaySetting("Login_Error"
                                ,"Login_ChangePwd_NewPwd_ruleBreak"
                                ,enumBizType.ERROR));
                stNewPassword.Clear();
                stSurePassword.Clear();
                stNewPassword.Focus();
                return;
            }

            if (stSurePassword.Value == "")
            {
                HsMessageBox.Show(IniOperate.GetDisplaySetting("Login_Error"
                                ,"Login_TradeLogin_SurePwd_Empty"
                                ,enumBizType.ERROR));
                stSurePassword.Focus();
                return;
            }

            // The raw box values are compared; on a mismatch both fields are cleared and focus
            // goes to the confirm box.
            if (stNewPassword.Value != stSurePassword.Value)
            {
                HsMessageBox.Show(IniOperate.GetDisplaySetting("Login_Error"
                                ,"Login_NewPwd_SurePwd_Not_Same"
                                ,enumBizType.ERROR));
                stNewPassword.Clear();
                stSurePassword.Clear();
                stSurePassword.Focus();
                return;
            }

            MessageBoxResult result = HsMessageBox.Show(IniOperate.GetDisplaySetting("Login_Error"
                                                    ,"Login_ChangePwdConfirm"
                                                    ,enumBizType.ERROR)
                                                    ,string.Empty
                                                    ,MessageBoxButton.OKCancel);
            // Closing the confirmation without a choice (None) is treated like Cancel, and nothing
            // is sent.
            if (result == MessageBoxResult.None || result == MessageBoxResult.Cancel)
            {
                return;
            }

            // Pay mode decodes both passwords for ChangePayPwd, while login mode passes m_oldPwd
            // as stored with the decoded new password. strErrorInfo is passed by ref and is
            // appended to the failure message.
            bool bResult = false;
            if (spOldPassword.Visibility == Visibility.Visible)
            {
                bResult = T2Operate.ChangePayPwd(HsSecureTextBox.Decode(stOldPassword.Value)
                                                ,HsSecureTextBox.Decode(stNewPassword.Value)
                                                ,""
                                                ,ref strErrorInfo);
            }
            else
            {
                bResult = T2Operate.ChangeLoginPwd(m_userID, m_oldPwd, HsSecureTextBox.Decode(stNewPassword.Value), "", ref strErrorInfo);
            }
            // All three boxes are cleared whether or not the call succeeded.
            stOldPassword.Clear();
            stNewPassword.Clear();
            stSurePassword.Clear();
            if (bResult)
            {
                isChangeSuc = true;
                this.Close();
            }
            else
            {
                // Reached only when bResult is false, so the message is the Login_Fail and
                // Login_Sure texts on separate lines, followed by strErrorInfo.
                HsMessageBox.Show((bResult ? IniOperate.GetDisplaySetting("Login_Error"
                                                ,"Login_Success"
                                                ,enumBizType.ERROR) + "\n"
                                            : IniOperate.GetDisplaySetting("Login_Error"
                                                ,"Login_Fail"
                                                ,enumBizType.HINT) + "\n"
                                              + IniOperate.GetDisplaySetting("Login_Error"
                                                ,"Login_Sure"
                                                ,enumBizType.ERROR)) + strErrorInfo);
            }
        }
        /// <summary>
        /// Counts how many of three character classes appear anywhere in the password: ASCII
        /// letters, digits and the listed symbols. At least two are needed. For example, "abc123"
        /// scores 2 and passes, "abcdef" scores 1 and fails, and "abc!!!" scores 2 and passes.
        /// </summary>
        private bool NewPwdRegularJudge(string newPwd)
        {
            int intNum = 0;
            if (System.Text.RegularExpressions.Regex.IsMatch(newPwd, "^(.)*[a-zA-Z]"))
            {
                intNum += 1;
            }
            if (System.Text.RegularExpressions.Regex.IsMatch(newPwd, "^(.)*[0-9]")) 
            {
                intNum += 1;
            }
            // Unanchored, so a single listed symbol anywhere counts; the trailing hyphen in the
            // class is a literal character.
            if (System.Text.RegularExpressions.Regex.IsMatch(newPwd, "[~!#%$^&*()_+={}|:\"<>?`-]")) 
            {
                intNum += 1;
            }
            if (intNum >= 2)
            {
                return true;
            }
            return false;
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Enter goes on to base handling only when the event came from a UIElement. Escape
            // marks the change as not done and closes.
            if (e.Key == Key.Return)
            {
                if (!(e.OriginalSource is UIElement))
                    return;
            }
            else if (e.Key == Key.Escape)
            {
                e.Handled = true;
                isChangeSuc = false;
                this.Close();
            }
            base.OnKeyDown(e);
        }

        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Cancel wipes all three boxes before closing and leaves isChangeSuc false.
            this.stOldPassword.Clear();
            this.stNewPassword.Clear();
            this.stSurePassword.Clear();
            this.isChangeSuc = false;
            this.Close();
        }

        #region KeyDown
        private void stOldPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.stNewPassword.Focus();
            }
        }

        private void stNewPassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.stSurePassword.Focus();
            }
        }


        /// <summary>
        /// Enter here submits, so pressing Enter moves from old to new to confirm and then runs
        /// btnConfirm_Click with null arguments, which it does not use.
        /// </summary>
        private void stSurePassword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.btnConfirm_Click(null, null);
            }
        }
        #endregion
    }
}
