// Stand-in for the maker's T2 client library and its server, which can't be had: the handler
// connects to the data server (MariaDB) itself and answers function 70 (runs the query it is
// sent, with the request's other fields as its parameters), 71 (login-password change) and 72
// (trade-password change).
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using MySqlConnector;

namespace HSUCF.Communication
{
    public enum T2PackerFieldType
    {
        T2_VT_STRING
    }

    public class T2Configuration
    {
        public string LicenseFile { get; set; }
        public string Servers { get; set; }
        public string UpdateTopic { get; set; }
        public string UpdateFilterDir { get; set; }
        public string UpdateSaveDir { get; set; }
    }

    public class T2CommunicationException : Exception
    {
        public T2CommunicationException(string message) : base(message)
        {
        }
    }

    public class T2UnPackerException : Exception
    {
        public T2UnPackerException(string message) : base(message)
        {
        }
    }

    public interface IT2DataHandler
    {
        event EventHandler OnRegister;
        event EventHandler OnClose;
        T2Configuration Configuration { get; set; }
        void SaveConfiguration(bool overwrite);
        void Init(string iniPath, bool reload);
        void Connect(int timeout);
        T2Packer GetT2Packer();
        void ReleaseT2Packer(T2Packer packer);
        IT2ESBMessage SyncSend(int funcNo, T2Packer packer);
        void ReleaseT2Esbmsg(IT2ESBMessage msg);
        IT2UnPacker GetT2UnPacker(byte[] body);
        void ReleaseT2UnPacker(IT2UnPacker unpacker);
    }

    public class T2DataHandler : IT2DataHandler
    {
        private T2Configuration saved;
        private string user;
        private string password;
        private MySqlConnection connection;

        public event EventHandler OnRegister;
        public event EventHandler OnClose;

        public T2Configuration Configuration { get; set; }

        public void SaveConfiguration(bool overwrite)
        {
            saved = Configuration;
        }

        /// <summary>
        /// 读取 [t2sdk] 节中替身登录数据服务器所用的账号 user 与 password
        /// </summary>
        public void Init(string iniPath, bool reload)
        {
            string section = null;
            foreach (string raw in File.ReadAllLines(iniPath))
            {
                string line = raw.Trim();
                if (line.StartsWith("["))
                {
                    section = line;
                }
                else if (section == "[t2sdk]" && line.StartsWith("user="))
                {
                    user = line.Substring(5);
                }
                else if (section == "[t2sdk]" && line.StartsWith("password="))
                {
                    password = line.Substring(9);
                }
            }
        }

        public void Connect(int timeout)
        {
            try
            {
                string[] server = saved.Servers.Split(':');
                MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
                builder.Server = server[0];
                builder.Port = uint.Parse(server[1]);
                builder.UserID = user;
                builder.Password = password;
                builder.ConnectionTimeout = (uint)Math.Max(1, timeout / 1000);
                connection = new MySqlConnection(builder.ConnectionString);
                connection.StateChange += (sd, e) =>
                {
                    if (e.OriginalState == ConnectionState.Open && e.CurrentState != ConnectionState.Open && OnClose != null)
                    {
                        OnClose(this, EventArgs.Empty);
                    }
                };
                connection.Open();
            }
            catch (Exception ex)
            {
                throw new T2CommunicationException(ex.Message);
            }
            if (OnRegister != null)
            {
                OnRegister(this, EventArgs.Empty);
            }
        }

        public T2Packer GetT2Packer()
        {
            return new T2Packer();
        }

        public void ReleaseT2Packer(T2Packer packer)
        {
        }

        public IT2ESBMessage SyncSend(int funcNo, T2Packer packer)
        {
            if (connection == null || connection.State != ConnectionState.Open)
            {
                throw new T2CommunicationException("T2未连接");
            }
            T2UnPacker request = new T2UnPacker(packer.Body);
            try
            {
                switch (funcNo)
                {
                    case 70:
                        if (request.GetStr("action") == "1")
                        {
                            return Query(request.GetStr("sDSName"), request.GetStr("selectText"), request);
                        }
                        break;
                    case 71:
                        return ChangePassword("password", request);
                    case 72:
                        return ChangePassword("trade_password", request);
                }
                return new T2Message(-1, "不支持的功能：" + funcNo, null);
            }
            catch (Exception ex) when (connection.State != ConnectionState.Open)
            {
                throw new T2CommunicationException(ex.Message);
            }
            catch (MySqlException ex)
            {
                return new T2Message(ex.Number, ex.Message, null);
            }
        }

        private IT2ESBMessage Query(string database, string sql, T2UnPacker request)
        {
            connection.ChangeDatabase(database);
            using (MySqlCommand cmd = new MySqlCommand(sql, connection))
            {
                foreach (string field in request.Fields.Except(new[] { "action", "sDSName", "selectText" }))
                {
                    cmd.Parameters.AddWithValue("@" + field, request.GetStr(field));
                }
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    T2Packer answer = new T2Packer();
                    answer.BeginPack();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        answer.AddField(reader.GetName(i), T2PackerFieldType.T2_VT_STRING, 0, 0);
                    }
                    while (reader.Read())
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            answer.AddValue(reader.IsDBNull(i) ? null : Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
                        }
                    }
                    answer.EndPack();
                    return new T2Message(0, null, answer.Body);
                }
            }
        }

        /// <summary>
        /// 用户 user_id 的原密码 password 改为 new_password；没有行被改时答“原密码错误”
        /// </summary>
        private IT2ESBMessage ChangePassword(string column, IT2UnPacker request)
        {
            string sql = string.Format("UPDATE usersvr.UcfUserInfo SET {0} = @new_password WHERE name = @user_id AND {0} = @password", column);
            using (MySqlCommand cmd = new MySqlCommand(sql, connection))
            {
                foreach (string field in new[] { "user_id", "password", "new_password" })
                {
                    cmd.Parameters.AddWithValue("@" + field, request.GetStr(field));
                }
                return cmd.ExecuteNonQuery() == 0 ? new T2Message(1, "原密码错误", null) : new T2Message(0, null, null);
            }
        }

        public void ReleaseT2Esbmsg(IT2ESBMessage msg)
        {
        }

        public IT2UnPacker GetT2UnPacker(byte[] body)
        {
            return new T2UnPacker(body);
        }

        public void ReleaseT2UnPacker(IT2UnPacker unpacker)
        {
        }
    }
}
