/*
 * Turns passwords into the form that is stored and sent. The password is encoded as UTF-8, then as
 * Base64, then encrypted with SM4 under a constant key and written as upper-case hex.
 * ChangeLoginPwd and ChangePayPwd convert whichever arguments are still plain text and hand them
 * to ChangePwd. ChangePwd packs the user, the old password, the new password and the station into
 * one row, sends it synchronously through UcfContext.T2 under function 71 or 72, and turns the
 * answer into a bool plus error text.
 */
using System;
using System.Text;
using HSUCF.Communication;
using HSUCF.WPF.Core;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;

namespace COM.T2
{
    /// <summary>
    /// 密码加密与改密的T2调用
    /// 密码的保存与发送形式：GetSM4Password(Base64Encode(UTF8, 原文))
    /// </summary>
    public static class T2Operate
    {
        private static readonly byte[] sm4Key = Encoding.ASCII.GetBytes("EIRTClientSM4Key");

        public static string Base64Encode(Encoding encoding, string text)
        {
            return Convert.ToBase64String(encoding.GetBytes(text));
        }

        /// <summary>
        /// SM4（ECB，PKCS7）加密，结果为大写十六进制
        /// </summary>
        public static string GetSM4Password(string text)
        {
            // ECB with a fixed key turns equal inputs into equal output, so stored passwords can
            // be compared as text. For example, "abc123" becomes "YWJjMTIz" in Base64, which is 8
            // bytes; padding makes one 16-byte block, and the block gives 32 hex characters.
            IBufferedCipher cipher = CipherUtilities.GetCipher("SM4/ECB/PKCS7Padding");
            cipher.Init(true, new KeyParameter(sm4Key));
            return Hex.ToHexString(cipher.DoFinal(Encoding.UTF8.GetBytes(text))).ToUpperInvariant();
        }

        /// <summary>
        /// 修改登录密码：oldPwd 已是保存形式，newPwd 为原文
        /// </summary>
        public static bool ChangeLoginPwd(string userId, string oldPwd, string newPwd, string opStation, ref string error)
        {
            // Only newPwd is converted here; oldPwd goes on exactly as the caller gave it.
            return ChangePwd(71, userId, oldPwd, ToStored(newPwd), opStation, ref error);
        }

        /// <summary>
        /// 修改当前用户的交易密码：两者均为原文
        /// </summary>
        public static bool ChangePayPwd(string oldPwd, string newPwd, string opStation, ref string error)
        {
            // The user is not a parameter here: it is the name set in UcfContext, so that name
            // must be set before this is called.
            return ChangePwd(72, UcfContext.UserName, ToStored(oldPwd), ToStored(newPwd), opStation, ref error);
        }

        private static string ToStored(string pwd)
        {
            return GetSM4Password(Base64Encode(Encoding.UTF8, pwd));
        }

        private static bool ChangePwd(int funcNo, string userId, string oldPwd, string newPwd, string opStation, ref string error)
        {
            IT2DataHandler t2 = UcfContext.T2;
            try
            {
                var packer = t2.GetT2Packer();
                packer.BeginPack();
                // The four values below are added in the same order as these fields, which puts
                // each value under its field.
                packer.AddField("user_id", T2PackerFieldType.T2_VT_STRING, 16000000, 4);
                packer.AddField("password", T2PackerFieldType.T2_VT_STRING, 16000000, 4);
                packer.AddField("new_password", T2PackerFieldType.T2_VT_STRING, 16000000, 4);
                packer.AddField("op_station", T2PackerFieldType.T2_VT_STRING, 16000000, 4);
                packer.AddValue(userId);
                packer.AddValue(oldPwd);
                packer.AddValue(newPwd);
                packer.AddValue(opStation);
                packer.EndPack();

                IT2ESBMessage msg = t2.SyncSend(funcNo, packer);
                t2.ReleaseT2Packer(packer);
                // The change succeeds only when both the return code and the error number are
                // zero. On success, error keeps whatever value the caller passed in.
                bool ok = msg.ReturnCode == 0 && msg.ErrorNo == 0;
                if (!ok)
                {
                    error = msg.ErrorInfo;
                }
                t2.ReleaseT2Esbmsg(msg);
                return ok;
            }
            catch (Exception ex)
            {
                // Any exception from packing, sending or reading the answer becomes false, with
                // the exception's message as the error.
                error = ex.Message;
                return false;
            }
        }
    }
}
