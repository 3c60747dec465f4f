/*
 * Reports how many days of authorization remain, reads machine identifiers through WMI, and
 * converts text to and from an uppercase hex string with DES. GetAuthorize always sets the expiry
 * to the last second of 2099 and counts whole days from midnight today. GetA and GetB query
 * Win32_NetworkAdapterConfiguration and Win32_Processor, and each returns an empty string if
 * anything throws. Encrypt and Decrypt round-trip only with the same key string, because both
 * derive the DES key and IV from the MD5 of that key in the same way, falling back to SysKey when
 * the key is null or empty.
 */
using System;
using System.Linq;
using System.Text;

using System.Management;
using System.Security.Cryptography;
//获取机器授权源代码
//加密、解密代码

namespace EVVIVO.Api.CO.Tool
{
    public class AuthorizeHelper
    {
        /// <summary>
        /// Default key used by Encrypt and Decrypt whenever the caller passes a null or empty key.
        /// </summary>
        public static readonly string SysKey = "YOUR_KEY";

        /// <summary>
        /// 获取系统授权
        /// </summary>
        /// <param name="AuthorizeDateTime"></param>
        /// <param name="Errmsg"></param>
        /// <returns></returns>
        public int GetAuthorize(ref DateTime AuthorizeDateTime, ref string Errmsg)
        {
            int iDay = 0;
            string sKey = AuthorizeHelper.SysKey;
            try
            {
                AuthorizeDateTime = new DateTime(2099, 12, 31, 23, 59, 59);
                // Formatting today as a date-only string and parsing it back gives today at
                // midnight, so the span is whole days plus the expiry's 23:59:59, and .Days drops
                // that part; on 2099-12-30 the span is 1 day 23:59:59 and the result is 1.
                iDay = (AuthorizeDateTime - Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd"))).Days;
                // Once the expiry has passed the count is held at 0, never negative.
                if (iDay < 0) { iDay = 0; }
            }
            catch (Exception)
            {
                // On failure the day count stays 0 and only Errmsg tells the caller why.
                Errmsg = "获取授权失败:当前系统无授权!";
            }

            return iDay;
        }

        /// <summary>
        /// 获取网卡MAC地址（倒序）
        /// </summary>
        /// <returns></returns>
        public string GetA()
        {
            try
            {
                string reValue = string.Empty;
                StringBuilder sb = new StringBuilder();
                ManagementClass cimobject1 = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc2 = cimobject1.GetInstances();
                // Adapters that report no MAC address are skipped, and the rest are joined without
                // colons in the order WMI enumerates them.
                foreach (ManagementObject mo in moc2)
                {
                    if (mo["MacAddress"] == null)
                    {
                        continue;
                    }
                    else
                    {
                        reValue = mo["MacAddress"].ToString();
                        sb.Append(reValue.Replace(":", ""));
                    }
                }
                moc2 = null;
                cimobject1 = null;

                // The whole joined string is reversed character by character, so 00:1A:2B becomes
                // B2A100 and the adapter order is reversed too.
                char[] charArray = sb.ToString().ToCharArray();
                Array.Reverse(charArray);
                reValue = new string(charArray);
                return reValue;
            }
            catch{ return ""; }
        }


        #region 提供给开放平台使用
        /// <summary>
        /// 发布API时 开启获取服务器CPU
        /// </summary>
        /// <returns></returns>
        public string GetB()
        {
            try
            {
                string sProcessorID = string.Empty;
                ManagementClass mc2 = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc3 = mc2.GetInstances();
                // With several processors only the last ProcessorId survives the loop; no
                // processors gives an empty string, and a null ProcessorId throws, which the catch
                // also turns into an empty string.
                foreach (ManagementObject mo2 in moc3)
                {
                    sProcessorID = mo2.Properties["ProcessorId"].Value.ToString();
                }
                moc3 = null;
                mc2 = null;
                return sProcessorID;
            }
            catch { return ""; }
        }
        /// <summary>
        /// DES解密
        /// </summary>
        /// <param name="Text"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public string Decrypt(string Text, string sKey = null)
        {
            string strValue = string.Empty;
            try
            {
                if (string.IsNullOrEmpty(sKey)) sKey = SysKey;
                DESCryptoServiceProvider des = new DESCryptoServiceProvider();
                int len;
                // The text is read as two hex digits per byte, and a trailing odd digit is dropped
                // by the integer division; "0A1" gives the single byte 0x0A.
                len = Text.Length / 2;
                byte[] inputByteArray = new byte[len];
                int x, i;
                for (x = 0; x < len; x++)
                {
                    i = Convert.ToInt32(Text.Substring(x * 2, 2), 16);
                    inputByteArray[x] = (byte)i;
                }

                MD5 ss = MD5.Create();
                // The MD5 of the UTF-8 key becomes 32 uppercase hex characters, and their first 8,
                // as ASCII bytes, serve as both the DES key and the IV; Encrypt derives them
                // identically, so both sides need the same key string.
                string inputKey = BitConverter.ToString(ss.ComputeHash(Encoding.UTF8.GetBytes(sKey))).Replace("-", null);
                des.Key = Encoding.ASCII.GetBytes(inputKey.Substring(0, 8));
                des.IV = Encoding.ASCII.GetBytes(inputKey.Substring(0, 8));
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                // Decrypted bytes are decoded with Encoding.Default to mirror Encrypt, which
                // encodes with it.
                strValue = Encoding.Default.GetString(ms.ToArray());
            }
            catch
            {
                // Bad hex, a different key and a padding failure all surface as this one generic
                // exception, without the inner cause.
                throw new Exception("解密数据有误请检查");
            }
            return strValue;
        }

        /// <summary>
        /// DES加密
        /// </summary>
        /// <param name="Text"></param>
        /// <param name="sKey"></param>
        /// <returns></returns>
        public string Encrypt(string Text, string sKey = null)
        {
            if (string.IsNullOrEmpty(sKey)) sKey = SysKey;
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // The text is encoded with Encoding.Default, which Decrypt must also use to decode it.
            byte[] inputByteArray = Encoding.Default.GetBytes(Text);

            MD5 ss = MD5.Create();
            string inputKey = BitConverter.ToString(ss.ComputeHash(Encoding.UTF8.GetBytes(sKey))).Replace("-", null);

            des.Key = Encoding.ASCII.GetBytes(inputKey.Substring(0, 8));
            des.IV = Encoding.ASCII.GetBytes(inputKey.Substring(0, 8));
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            StringBuilder ret = new StringBuilder();
            // Each ciphertext byte becomes two uppercase hex digits, so the output is twice the
            // padded length; 5 input bytes pad to one 8-byte block and give 16 characters.
            foreach (byte b in ms.ToArray())
            {
                ret.AppendFormat("{0:X2}", b);
            }
            return ret.ToString();
        }
        #endregion
    }
}
