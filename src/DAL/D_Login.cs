/*
 * Reads login data for one valid user joined with the user's group mapping, and lists the user
 * names that have no group or a group other than 'sa'.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using UserAuthority.dbHelper;

namespace UserAuthority.DAL
{
    public  class D_Login:D_Common
    {
        /// <summary>
        /// Created with each D_Login and used by both queries.
        /// </summary>
        DB db = new DB();
        /// <summary>
        /// The valid user gets one row per group mapping, or one row with a null group if unmapped;
        /// sUser null becomes empty and quotes are doubled.
        /// </summary>
        public SqlDataReader GetLoginInfo(string sUser)
        {
            return db.ExecuteReader(string.Format(@"
 select UserNo,t1.UserName,Password,UserNickName,t2.UserGroupNo from t_SYS_User t1
 left join t_SYS_UserGroupMapping t2 
 on t1.UserName=t2.UserName
  where t1.UserName='{0}' and t1.IsValid=1", (sUser ?? string.Empty).Replace("'", "''")));
        }

        public DataTable GetUser()
        {
            try
            {
                StringBuilder strB = new StringBuilder();

                // Distinct, because a user mapped to several groups would appear once per group.
                strB.AppendLine(@"
    select distinct t1.UserName from t_sys_user t1
    left join t_SYS_UserGroupMapping t2 
    on t1.UserName=t2.UserName
    where t2.UserGroupNo is null or t2.UserGroupNo != 'sa'
");

                return db.ExecuteDataTable(strB.ToString());
            }
            catch
            {
                throw;
            }
        }



    }
}
