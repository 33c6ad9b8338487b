/*
 * Holds process-wide static state for the logged-in user, the UI language, the menu root, the
 * hidden menu list and XML-backed tables. It also provides helpers for MD5 hashing, DES encryption
 * with Base64 text, and writing to a log file. Login code fills the user fields after a password
 * match and other classes read them through the static properties, so all code shares one session.
 * The XML file paths are built from the application base directory when the class is first used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Controls;

namespace UserAuthority.Common
{
    public class Mtd
    {
        //系统是否已启动
        public static bool IsAppStarted = false;
        //登录系统的人
        private static string _UserNo = string.Empty;
        //登录系统的人
        private static string _UserName = string.Empty;
        //登录系统的人昵称
        private static string _UserNickName = string.Empty;
        //登录密码
        private static string _PasswordEncrypt = string.Empty;
        //登录分组
        private static string _UserGroupNo = string.Empty;
        //登录时间
        private static Nullable<DateTime> _LoginTime = null;  //登录时间
        #region 读取系统属性

        /// <summary>
        /// The root menu is stored as object and cast back on read. Since the setter only accepts a
        /// Menu, the getter returns either that Menu or null.
        /// </summary>
        public static System.Windows.Controls.Menu mRootWPF
        {
            get { return (System.Windows.Controls.Menu)_mRootWPF; }
            set { _mRootWPF = value; }
        }
        private static object _mRootWPF = null;

        //菜单表
        public static string xmlFilePathMenu = System.AppDomain.CurrentDomain.BaseDirectory + "\\XML\\Menu.xml";
        //权限表
        public static string xmlFilePathAuthority = System.AppDomain.CurrentDomain.BaseDirectory + "\\XML\\Auth.xml";
        //菜单权限表
        public static string xmlFilePathMenuAuth = System.AppDomain.CurrentDomain.BaseDirectory + "\\XML\\MenuAuth.xml";

        /// <summary>
        /// The menu, authority and menu-authority tables start as null, so code reading them must
        /// allow for that until they are assigned.
        /// </summary>
        public static System.Data.DataTable dtMenu = null;
        public static System.Data.DataTable dtAuthority = null;
        public static System.Data.DataTable dtMenuAuth = null;

        public static bool UseXml = true;
        #endregion

        #region funs
        /// <summary>
        /// Hashes the GB2312 bytes of the text, so text with non-ASCII characters hashes
        /// differently than its UTF-8 bytes would. Returns 32 lowercase hex characters, two per
        /// hash byte; for example, a byte 0x0A becomes '0a'. The login check compares the stored
        /// Password column against exactly this form.
        /// </summary>
        public string MD5(string inStr)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] arry,buf;
            arry = Encoding.GetEncoding("GB2312").GetBytes(inStr);
            buf = md5.ComputeHash(arry);
            string outStr = "";
            for (int i = 0; i < buf.Length; i++)
            {
                outStr += buf[i].ToString("x2");
            }
            return outStr;
        }

        /// <summary>
        /// Static twin of MD5 with the same encoding and output, usable without an Mtd instance.
        /// </summary>
        public static string md5(string inStr)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] arry, buf;
            arry = Encoding.GetEncoding("GB2312").GetBytes(inStr);
            buf = md5.ComputeHash(arry);
            string outStr = "";
            for (int i = 0; i < buf.Length; i++)
            {
                outStr += buf[i].ToString("x2");
            }
            return outStr;
        }

        /// <summary>
        /// Shared 8-byte initialization vector, matching the DES block size. Encrypt and Decrypt
        /// must use the same one for ciphertext to round-trip.
        /// </summary>
        private static byte[] IV = { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
        public static string Encrypt(string Key, string str)
        {
            // Only the first 8 characters of Key are used. A shorter key throws here, outside the
            // try, so Encrypt passes that exception to the caller, while Decrypt catches the same
            // case and returns an empty string. Non-ASCII characters make the UTF-8 key longer
            // than 8 bytes, which the DES provider rejects inside the try.
            byte[] key = Encoding.UTF8.GetBytes(Key.Substring(0, 8));
            byte[] iv = IV;
            byte[] inputByteArray = Encoding.UTF8.GetBytes(str);
            try
            {
                using (DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider())
                using (ICryptoTransform transform = dCSP.CreateEncryptor(key, iv))
                using (MemoryStream mStream = new MemoryStream())
                using (CryptoStream cStream = new CryptoStream(mStream, transform, CryptoStreamMode.Write))
                {
                    cStream.Write(inputByteArray, 0, inputByteArray.Length);
                    // FlushFinalBlock pads the last block, so the output is a multiple of 8 bytes.
                    // For example, 5 input bytes give 8 ciphertext bytes, which become 12 Base64
                    // characters.
                    cStream.FlushFinalBlock();
                    return Convert.ToBase64String(mStream.ToArray());
                }
            }
            catch
            {
                // Even empty input pads to a full block and yields non-empty text, so an empty
                // result always means a failure inside the try.
                return string.Empty;
            }
        }

        public static string Decrypt(string Key, string DecryptStr)
        {
            try
            {
                byte[] key = Encoding.UTF8.GetBytes(Key.Substring(0, 8));
                byte[] iv = IV;
                // Invalid Base64, a wrong key or bad padding all land in the catch and give an
                // empty string, the same result as decrypting an empty plaintext.
                byte[] inputByteArray = Convert.FromBase64String(DecryptStr);
                using (DESCryptoServiceProvider dCSP = new DESCryptoServiceProvider())
                using (ICryptoTransform transform = dCSP.CreateDecryptor(key, iv))
                using (MemoryStream mStream = new MemoryStream())
                using (CryptoStream cStream = new CryptoStream(mStream, transform, CryptoStreamMode.Write))
                {
                    cStream.Write(inputByteArray, 0, inputByteArray.Length);
                    cStream.FlushFinalBlock();
                    return Encoding.UTF8.GetString(mStream.ToArray());
                }
            }
            catch
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// 将日志写到文件中，可将该文件复制到客户端分析
        /// </summary>
        /// <param name="str">需要写入的信息</param> 
        public static void WriteLog(string str)
        {
            try
            {
                // Appends (mode 1) a timestamped line to log.txt in the application base
                // directory.
                UserAuthority.Common.Mtd.WriteLog(string.Empty, str, 1, true);
            }
            catch
            {

                throw;
            }
        }

        /// <summary>
        /// 将日志写到文件中，可将该文件复制到客户端分析
        /// </summary>
        /// <param name="str">需要写入的信息</param>
        /// <param name="i">写入方式</param>
        public static void WriteLog(string filePath, string str, int i, bool AppendTime)
        {
            // An empty path falls back to log.txt in the application base directory, and the file
            // is created if missing.
            if (string.IsNullOrEmpty(filePath))
                filePath = System.AppDomain.CurrentDomain.BaseDirectory + "log.txt";

            if (!File.Exists(filePath))
            {
                FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                fs.Close();
            }
            // When i equals 0 the file is overwritten; any other value appends.
            StreamWriter sw = (i == 0) ? (new StreamWriter(filePath)) : File.AppendText(filePath);
            try
            {
                StringBuilder sb = new StringBuilder(str);
                // With AppendTime set, the line reads like 'message [yyyy-MM-dd HH:mm:ss]' in
                // local time, followed by CRLF.
                if (AppendTime)
                    sb.Append(" [" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "]");
                sb.Append("\r\n");
                sw.Write(sb.ToString());
            }
            catch
            {
                throw;
            }
            finally
            {
                // Closing in finally releases the file even when the write throws.
                sw.Close();
            }
        }


        /// <summary>
        /// 将日志写到文件中，可将该文件复制到客户端分析
        /// </summary>
        /// <param name="lt">需要写入的信息</param>
        /// <param name="i">写入方式</param>
        public static void WriteLog(string filePath, System.Collections.Generic.List<string> lt, int i)
        {
            if (string.IsNullOrEmpty(filePath))
                filePath = System.AppDomain.CurrentDomain.BaseDirectory + "log.txt";

            if (!File.Exists(filePath))
            {
                FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                fs.Close();
            }
            StreamWriter sw = (i == 0) ? (new StreamWriter(filePath)) : File.AppendText(filePath);
            try
            {
                // Each item gets its own CRLF. An empty list with i equal to 0 leaves an empty
                // file.
                foreach (string item in lt)
                {
                    sw.Write(item + "\r\n");
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                sw.Close();
            }
        }
        #endregion

        #region public member
        public static string UserNo
        {
            get { return _UserNo; }
            set { _UserNo = value; }
        }

        public static string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        public static string UserNickName
        {
            get { return _UserNickName; }
            set { _UserNickName = value; }
        }

        /// <summary>
        /// Holds whatever login copied in, which is the stored hash rather than the typed password.
        /// </summary>
        public static string PasswordEncrypt
        {
            get { return _PasswordEncrypt; }
            set { _PasswordEncrypt = value; }
        }

        public static string UserGroupNo
        {
            get { return _UserGroupNo; }
            set { _UserGroupNo = value; }
        }

        public static Nullable<DateTime> LoginTime
        {
            get { return _LoginTime; }
            set { _LoginTime = value; }
        }

        /// <summary>
        /// Language Type zh-CN,en-US control by menu click
        /// </summary>
        public static string Language
        {
            get { return _Language; }
            set { _Language = value; }
        }
        /// <summary>
        /// Defaults to zh-CN until it is set.
        /// </summary>
        private static string _Language = "zh-CN";
        #endregion

        #region 多语言数据读取
        /// <summary>
        /// 多语言词库文件路径路径
        /// </summary>
        public static string filePathWordBank = System.AppDomain.CurrentDomain.BaseDirectory + "\\MultiLanguageXML\\MultiLanguageWordBank.xml";
        /// <summary>
        /// 多语言对应文件路径
        /// </summary>
        public static string filePathMapping = System.AppDomain.CurrentDomain.BaseDirectory + "\\MultiLanguageXML\\MultiLanguageFormWordMapping.xml";
        /// <summary>
        /// 多语言词库表的内容
        /// </summary>
        public static System.Data.DataTable dtMultiLanguageWordBank = null;
        /// <summary>
        /// 多语言对应表的内容
        /// </summary>
        public static System.Data.DataTable dtMultiLanguageMapping = null;


        /// <summary>
        /// Follows the same null-until-assigned pattern as the two tables above, for the MenuAuth
        /// word bank file.
        /// </summary>
        public static System.Data.DataTable dtMultiLanguageWordBankMenuAuth = null;
        public static string filePathWordBankMenuAuth = System.AppDomain.CurrentDomain.BaseDirectory + "\\MultiLanguageXML\\MultiLanguageWordBankMenuAuth.xml";

        #endregion

        #region 菜单显示与隐藏为了数据传递这样做

        /// <summary>
        /// Created non-null at startup, but B_Api's setter can replace it with null, which its
        /// getter then swaps for a fresh empty list.
        /// </summary>
        public static System.Collections.ArrayList ArrHideMenu = new System.Collections.ArrayList();
        #endregion
    }
}
