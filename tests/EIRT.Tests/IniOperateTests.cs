/*
 * Checks GetDisplaySetting against the DisplaySetting.ini deployed with the tests: one text found
 * in its section, and one lookup that falls back to the key.
 */
using COM.XmlOperate;
using Xunit;

namespace EIRT.Tests
{
    public class IniOperateTests
    {
        [Fact]
        public void KeyIsReadFromItsSectionOfDisplaySetting()
        {
            Assert.Equal("操作失败！", IniOperate.GetDisplaySetting("Login_Error", "Login_Fail", enumBizType.HINT));
        }

        [Fact]
        public void MissingKeyGivesTheKeyItself()
        {
            Assert.Equal("Login_Fail", IniOperate.GetDisplaySetting("HotKey", "Login_Fail", enumBizType.ERROR));
        }
    }
}
