/*
 * Checks a user name and password against the login record from D_Login. On success it copies the
 * user's details into the static Mtd session fields and records the login time. Failures are
 * reported as exceptions whose message is looked up in the login form's language table. After a
 * successful check, the remember-me choices are written to a small file under the roaming
 * application data folder. LoadUserAccount reads that file back, splitting the user name from the
 * DES-encrypted password at '|'.
 */
using System;
using System.Linq;
using System.Text;
using UserAuthority.Common;
using UserAuthority.DAL;
using UserAuthority.Model;
using System.Data;
using System.IO;
using UserAuthority.FormsStyle2;

namespace UserAuthority.BLL
{
    public class B_Login
    {
        D_Login dlg = new D_Login();

        public bool ChkLogin(string sUser, string sPwd, bool UserChkd, bool PwdChkd, frm_LoginComboBox pFrm)
        {
            // Stays false only until the success branch. Both failure paths throw instead, so a
            // call that returns always yields true.
            bool rtn = false;
            // The password check hashes the entered text with Mtd.MD5 and compares it to the
            // stored Password column with an ordinal, case-sensitive comparison. Stored hashes
            // must therefore be exactly 32 lowercase hex characters.
            Mtd m = new Mtd();
            //username
            using (System.Data.SqlClient.SqlDataReader reader = dlg.GetLoginInfo(sUser))
            if (reader.Read())
            {
                //password
                if (reader["Password"].ToString() != m.MD5(sPwd))
                {
                    //无效密码
                    DataRow[] dr = pFrm.dtLang.Select("ControlName='W0067'");
                    // Uses the localized text for key W0067 from pFrm.dtLang when a row exists,
                    // else a built-in Chinese message. Source carries a fixed English tag that
                    // lets callers tell the two failure kinds apart.
                    string mess = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "无效密码！";
                    Exception ex = new Exception(mess);
                    ex.Source = "password isn't valid";
                    throw ex;
                }
                else
                {
                    //info
                    UserAuthority.Common.Mtd.UserNo = reader["UserNo"].ToString();
                    UserAuthority.Common.Mtd.UserName = reader["UserName"].ToString();
                    UserAuthority.Common.Mtd.UserGroupNo = reader["UserGroupNo"].ToString();
                    UserAuthority.Common.Mtd.UserNickName = reader["UserNickName"].ToString();
                    // PasswordEncrypt keeps the hash read from the database, not the typed
                    // password.
                    UserAuthority.Common.Mtd.PasswordEncrypt = reader["Password"].ToString();
                    UserAuthority.Common.Mtd.LoginTime = DateTime.Now;

                    rtn = true;
                }
            }
            else
            {
                //当前用户不存在
                DataRow[] dr = pFrm.dtLang.Select("ControlName='W0626'");
                // Same lookup pattern as the password failure, using key W0626. Because the reader
                // sits in a using statement, it is disposed even when this throws.
                string mess = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "用户名不存在！";
                Exception ex = new Exception(mess);
                ex.Source = "username doesn't exists";
                throw ex;
            }

            #region save user/pwd conf
            try
            {
                StringBuilder sb = new StringBuilder();
                // The file content depends on the two flags. With the user unchecked it is an
                // empty string; with only the user checked it is 'name|'; with both checked it is
                // 'name|' followed by the Base64 ciphertext. PwdChkd is ignored when UserChkd is
                // false.
                if (UserChkd)
                {
                    sb.Append(sUser);
                    sb.Append("|");
                    //pwd   defalt to no save
                    if (PwdChkd)
                    {
                        // An encryption failure caught inside Mtd.Encrypt returns an empty string,
                        // which leaves nothing after the '|'.
                        sb.Append(Mtd.Encrypt("PLACEHOLDER_KEY", sPwd));
                    }
                }
                else
                {
                    sb.Append("");
                }
                SaveUserAccount(sb);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            #endregion

            return rtn;
        }

        /// <summary>
        /// save user and pwd
        /// </summary>
        /// <param name="sb"></param>
        public void SaveUserAccount(StringBuilder sb)
        {
            // The target is Conf.dat in a fixed subfolder of the roaming application data folder.
            // The folder is created on first use.
            string sPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            sPath = sPath + @"\PYMES.AWS_V5";
            string fileName = @"Conf.dat";
            if (!Directory.Exists(sPath))
            {
                Directory.CreateDirectory(sPath);
            }

            sPath = sPath + "\\" + fileName;
            if (!File.Exists(sPath))
            {
                FileStream fs = new FileStream(sPath, FileMode.Create, FileAccess.Write);
                fs.Close();
            }

            // A StreamWriter opened with only a path overwrites the file. Conf.dat therefore holds
            // just the latest content, and an empty builder leaves it empty.
            StreamWriter sw = new StreamWriter(sPath);
            try
            {
                //first line
                sw.Write(sb.ToString());

            }
            catch
            {
                throw;
            }
            finally
            {
                // Closing in finally flushes the text and releases the file even when the write
                // throws.
                sw.Close();
            }
        }

        /// <summary>
        /// load account info
        /// </summary>
        /// <param name="sUser"></param>
        /// <param name="sPwd"></param>
        public void LoadUserAccount(ref string sUser, ref string sPwd)
        {
            string sPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            sPath = sPath + @"\PYMES.AWS_V5\Conf.dat";
            if (!File.Exists(sPath))
            {
                sUser = string.Empty;
                sPwd = string.Empty;
            }
            else
            {
                StreamReader sr = new StreamReader(sPath);
                try
                {
                    // Only the first line is read. A missing file or an empty file both yield an
                    // empty user and an empty password.
                    string sLine = sr.ReadLine();
                    if (sLine == null)
                    {
                        sUser = string.Empty;
                        sPwd = string.Empty;
                    }
                    else
                    {
                        // For 'name|' the second part is empty, and Decrypt then returns an empty
                        // string, so a user saved without a password loads with an empty password.
                        string[] ary = sLine.Split('|');
                        sUser = ary[0];
                        sPwd = Mtd.Decrypt("PLACEHOLDER_KEY", ary[1]);
                    }
                }
                catch
                {
                    throw;
                }
                finally
                {
                    sr.Close();
                }
            }
        }

        /// <summary>
        /// get user for combobox
        /// </summary>
        /// <returns></returns>
        public DataTable GetUser()
        {
            try
            {
                return dlg.GetUser();
            }
            catch
            {

                throw;
            }
        }
    }
}
