/*
 * Runs T2Operate's password changes against a live data server through the shared UcfContext.T2
 * handler, which the constructor configures and connects before each test. Results are checked
 * with a function-70 query that counts the rows matching the user and a stored password. Each
 * successful change is undone in a finally block, so the account starts every test with its
 * original passwords.
 */
using System;
using System.IO;
using System.Text;
using COM.T2;
using HSUCF.Communication;
using HSUCF.WPF.Core;
using Xunit;

namespace EIRT.Tests
{
    /// <summary>
    /// Password changes through UcfContext.T2, joined as App.ConnectT2 joins it, against the
    /// data server that stubs/usersvr.sh starts (user tester, abc123 / trade123).
    /// </summary>
    public class T2OperateTests
    {
        private const string User = "tester";

        public T2OperateTests()
        {
            IT2DataHandler t2 = UcfContext.T2;
            t2.Configuration = new T2Configuration();
            t2.Configuration.Servers = "127.0.0.1:3306";
            // The order matters here: Connect reads the server address from the saved
            // configuration, so SaveConfiguration must come first.
            t2.SaveConfiguration(false);
            // Init reads the data server account from t2sdk.ini, and Connect needs it.
            t2.Init(Path.Combine(AppContext.BaseDirectory, "Config", "sys", "Communication", "t2sdk.ini"), true);
            t2.Connect(10000);
        }

        private static string Stored(string text)
        {
            return T2Operate.GetSM4Password(T2Operate.Base64Encode(Encoding.UTF8, text));
        }

        /// <summary>
        /// The rows that a function-70 query like App.ValidUser's finds.
        /// </summary>
        private static int CountUsers(string column, string storedPwd)
        {
            IT2DataHandler t2 = UcfContext.T2;
            T2Packer packer = t2.GetT2Packer();
            packer.BeginPack();
            packer.AddField("action", T2PackerFieldType.T2_VT_STRING, 16000000, 4);
            packer.AddField("sDSName", T2PackerFieldType.T2_VT_STRING, 16000000, 4);
            packer.AddField("selectText", T2PackerFieldType.T2_VT_STRING, 16000000, 4);
            // The fields after selectText become the @name and @password parameters of the query
            // text.
            packer.AddField("name", T2PackerFieldType.T2_VT_STRING, 16000000, 4);
            packer.AddField("password", T2PackerFieldType.T2_VT_STRING, 16000000, 4);
            packer.AddValue("1");
            packer.AddValue("usersvr");
            // column chooses which stored password is compared, either password or trade_password.
            packer.AddValue(string.Format("select * from UcfUserInfo where name=@name && {0}=@password", column));
            packer.AddValue(User);
            packer.AddValue(storedPwd);
            packer.EndPack();
            IT2ESBMessage msg = t2.SyncSend(70, packer);
            Assert.Equal(0, msg.ErrorNo);
            int rows = 0;
            // Each pass of the loop reads one answer row. IsEOF becomes true once the row number
            // times the field count reaches the number of values.
            for (IT2UnPacker unpack = t2.GetT2UnPacker(msg.MsgBody); !unpack.IsEOF; unpack.Next())
            {
                Assert.Equal(User, unpack.GetStr("name"));
                rows++;
            }
            return rows;
        }

        [Fact]
        public void LoginPasswordChangeIsFoundUnderTheNewPassword()
        {
            string error = string.Empty;
            // The old password is given in stored form and the new one as plain text, as
            // ChangeLoginPwd expects.
            Assert.True(T2Operate.ChangeLoginPwd(User, Stored("abc123"), "abc456", "", ref error), error);
            try
            {
                Assert.Equal(1, CountUsers("password", Stored("abc456")));
                Assert.Equal(0, CountUsers("password", Stored("abc123")));
            }
            finally
            {
                // Sets the password back to abc123 even when an assertion failed.
                T2Operate.ChangeLoginPwd(User, Stored("abc456"), "abc123", "", ref error);
            }
        }

        [Fact]
        public void WrongOldPasswordIsRefusedWithTheServersError()
        {
            string error = string.Empty;
            Assert.False(T2Operate.ChangeLoginPwd(User, Stored("wrong1"), "abc456", "", ref error));
            Assert.Equal("原密码错误", error);
            // The refused change must leave the original password in place.
            Assert.Equal(1, CountUsers("password", Stored("abc123")));
        }

        [Fact]
        public void TradePasswordChangeIsMadeForTheUserLoggedIn()
        {
            string error = string.Empty;
            // ChangePayPwd takes its user from UcfContext, so the user must be set before it is
            // called.
            UcfContext.SetUser(User);
            Assert.True(T2Operate.ChangePayPwd("trade123", "trade456", "", ref error), error);
            try
            {
                Assert.Equal(1, CountUsers("trade_password", Stored("trade456")));
            }
            finally
            {
                T2Operate.ChangePayPwd("trade456", "trade123", "", ref error);
            }
        }
    }
}
