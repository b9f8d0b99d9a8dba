/*
 * Holds an operator's user account, trading account and name as plain settable strings, with no
 * validation or link between them.
 */
namespace EIRT
{
    /// <summary>
    /// 操作员模型类
    /// </summary>
    public class Operator
    {
        private string _userAccount;
        /// <summary>
        /// 用户账户
        /// </summary>
        public string userAccount
        {
            set
            {
                this._userAccount = value;
            }
            get
            {
                return this._userAccount;
            }
        }

        /// <summary>
        /// Kept apart from _userAccount; neither setter copies or checks the other, so either can
        /// be null independently.
        /// </summary>
        private string _Account;
        /// <summary>
        /// 交易账号
        /// </summary>
        public string Account
        {
            set
            {
                this._Account = value;
            }
            get
            {
                return this._Account;
            }
        }

        private string _Name;
        /// <summary>
        /// 姓名
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
    }
}
