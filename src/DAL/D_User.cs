/*
 * Data access for users, user groups and the authority rows that link them. Every statement is
 * built as SQL text with SqlEscape-doubled quotes and run through the db helper. Reads return the
 * helper's DataTable as is, and single-statement writes report success as an affected-row count
 * above zero. AddGroup and DeleteGroup instead send several statements in one ExecuteSqlTran_1
 * call. When Mtd.UseXml is set, those two methods write their authority and menu-authority rows
 * into Mtd.dtAuthority and Mtd.dtMenuAuth and save them with _SaveDtToXml, rather than to the
 * database. Queries scoped by Mtd.UserName or Mtd.UserGroupNo depend on those shared values being
 * set before the call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using UserAuthority.Common;
using UserAuthority.Model;
using UserAuthority.dbHelper;
using System.Collections;

namespace UserAuthority.DAL
{
    public class D_User : D_Common
    {
        /// <summary>
        /// One DB helper per D_User instance, reused by every method in the class; each call hands
        /// it one complete SQL string or a list of them.
        /// </summary>
        private DB db = new DB();

        /// <summary>
        /// 转义SQL字符串值中的单引号
        /// </summary>
        /// <param name="pValue">值</param>
        /// <returns>转义后的字符串</returns>
        private static string SqlEscape(object pValue)
        {
            // Doubles each single quote so the value stays inside its '...' literal: a'b becomes
            // a''b. Non-string values go through ToString first. Null stays null, which
            // AppendFormat then writes as an empty string.
            return pValue == null ? null : pValue.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 获取所有用户组
        /// </summary>
        /// <returns>用户组列表</returns>
        public DataTable GetUserGroup()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine("select * from [t_SYS_UserGroup] order by [UserGroupNo]");

                return db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                // The catch only rethrows with throw;, which keeps the original stack trace. Every
                // public method here uses the same pattern, so exceptions from db reach the caller
                // unchanged.
                throw;
            }
        }

        /// <summary>
        /// 获取所有用户组，去掉系统内置用户组
        /// </summary>
        /// <returns>用户组列表</returns>
        public DataTable GetUserGroupNotSa()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Keeps only groups with IsDefault = 0 and also drops the group numbered 'sa'.
                strSql.AppendLine("select * from [t_SYS_UserGroup]  where UserGroupNo != 'sa' and IsDefault = 0 order by [UserGroupNo]");

                return db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 根据窗体编号查询能管理的用户组
        /// </summary>
        /// <param name="pMenuNo">窗体编号</param>
        /// <returns></returns>
        public DataTable GetUserGroupByAuth(string pMenuNo)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Works in two steps. The inner select collects the valid groups that Mtd.UserName
                // belongs to. The outer query takes those groups' rows for menu pMenuNo with
                // AuthType 2 and joins each AuthNo to a group number, giving the groups they hold
                // rights over on that form. Default groups and 'sa' are dropped, but the target's
                // own IsValid is not checked because that line is commented out. A target
                // reachable through two of the user's groups appears twice, since there is no
                // DISTINCT.
                strSql.AppendFormat(@"
 select t2.UserGroupNo,t2.UserGroupName,t2.UserGroupNameText,t2.Notes,t2.CreateTime,t2.UpdateTime,t2.IsValid,t2.IsDefault from t_SYS_UserGroupAuthority t1
 left join t_SYS_UserGroup t2 on t1.AuthNo=t2.UserGroupNo
 where t1.UserGroupNo in (
    select A.UserGroupNo from t_SYS_UserGroupMapping A
      left join t_SYS_UserGroup B
      on A.UserGroupNo = B.UserGroupNo
      where A.UserName='{0}' and B.IsValid=1
)
and t1.MenuNo='{1}'
 -- and t2.IsValid=1 
 and t1.AuthType=2 and t2.IsDefault=0 and t2.UserGroupNo != 'sa'
", SqlEscape(Mtd.UserName), SqlEscape(pMenuNo));

                return db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {

                throw;
            }
        }

        /// <summary>
        /// 根据用户名查该用户所属的用户组
        /// </summary>
        /// <param name="pUserName"></param>
        /// <returns></returns>
        public DataTable GetUserGroupByUserName(string pUserName)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Lists every group pUserName is mapped to. Because of the left join, a mapping
                // whose group row no longer exists still yields a row, with null group columns.
                strSql.AppendFormat(@"
 select t2.UserGroupNo,t2.UserGroupName,t2.UserGroupNameText,t2.Notes,t2.CreateTime,t2.UpdateTime,t2.IsValid,t2.IsDefault
 from [t_SYS_UserGroupMapping] t1 
 left join t_SYS_UserGroup t2 on t1.[UserGroupNo] = t2.[UserGroupNo]
 where t1.[UserName] = '{0}'", SqlEscape(pUserName));

                return db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 检查用户组编号是否已存在
        /// </summary>
        /// <param name="pGroupNo">用户组编号</param>
        /// <returns>是否存在</returns>
        public bool CheckGroupNoIfExists(string pGroupNo)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendFormat("select id from [t_SYS_UserGroup] where [UserGroupNo]='{0}' ", SqlEscape(pGroupNo));

                DataTable dt = db.ExecuteDataTable(strSql.ToString());
                // A null table and an empty table both count as not existing.
                if (dt != null && dt.Rows.Count > 0)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 新增用户组
        /// </summary>
        /// <param name="pUgm">用户组Model</param>
        /// <returns>操作是否成功</returns>
        public bool AddGroup(UserGroupModel pUgm)
        {
            try
            {
                ArrayList arrSql = new ArrayList();
                StringBuilder strSql = new StringBuilder();

                // IsDefault is not in the column list, so the new row gets whatever the table
                // defines for it. pUgm.IsValid goes in unquoted and unescaped, so its ToString
                // form must be a value the column accepts.
                strSql.AppendFormat(@"
 insert into [t_SYS_UserGroup] (
    [UserGroupNo]
      ,[UserGroupName]
      ,[UserGroupNameText]
      ,[Notes]
      ,[CreateTime]
      ,[UpdateTime]
      ,[IsValid]
  ) values ( 
  '{0}','{1}','{2}','{3}',getdate(),getdate(),{4}
  )
", SqlEscape(pUgm.GroupNo), SqlEscape(pUgm.GroupName), SqlEscape(pUgm.GroupNameText), SqlEscape(pUgm.Notes), pUgm.IsValid);
                arrSql.Add(strSql.ToString());





               
              
                    strSql.Clear();
                    // Copies every authority row of the default group to the new group, giving it
                    // the same starting rights. This runs whatever Mtd.UseXml is. With several
                    // IsDefault groups, top(1) without ORDER BY takes whichever the database
                    // returns first; with none, nothing is copied.
                    strSql.AppendFormat(@"
    insert into [t_SYS_UserGroupAuthority] (
    [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[Notes]
      ,[CreateTime]
      ,[AuthType] ) select 
    '{0}'
      ,[MenuNo]
      ,[AuthNo]
      ,[Notes]
      ,getdate()
      ,[AuthType]
 from t_SYS_UserGroupAuthority where UserGroupNo = (
    select top(1) UserGroupNo from t_SYS_UserGroup where IsDefault=1
)
", SqlEscape(pUgm.GroupNo));
                    arrSql.Add(strSql.ToString());

                // Outside XML mode, the new group's own target entries live in the database: two
                // t_SYS_UserAuthority rows with AuthType 2 and 0, plus menu-authority rows. In XML
                // mode, matching rows are added to the XML tables after the batch instead.
                if (!Mtd.UseXml)
                {
                    strSql.Clear();
                    strSql.AppendFormat(@"
insert into t_SYS_UserAuthority (
	  AuthNo,Notes,CreateTime,UpdateTime,AuthType
	  ) values (
	  '{0}','{1}',GETDATE(),GETDATE(),2
	  );
	  insert into t_SYS_UserAuthority (
	  AuthNo,Notes,CreateTime,UpdateTime,AuthType
	  ) values (
	  '{0}','{1}',GETDATE(),GETDATE(),0
	  );
", SqlEscape(pUgm.GroupNo), SqlEscape(pUgm.GroupNameText));
                    arrSql.Add(strSql.ToString());

                    strSql.Clear();
                    strSql.AppendFormat(@"
insert into t_SYS_MenuAuthority (
	  MenuNo,AuthNo,AuthType,CreateTime) values (
	  'M034', '{0}',2,GETDATE()
	  )
	  insert into t_SYS_MenuAuthority (
	  MenuNo,AuthNo,AuthType,CreateTime) values (
	  'M035', '{0}',2,GETDATE()
	  )
/*
      insert into t_SYS_MenuAuthority (
	  MenuNo,AuthNo,AuthType,CreateTime) values (
	  'M035', '{0}',0,GETDATE()
	  )
*/
", SqlEscape(pUgm.GroupNo));
                    arrSql.Add(strSql.ToString());
                }

                strSql.Clear();
                // Grants the caller's group (Mtd.UserGroupNo) rights over the new group: AuthType
                // 2 on both menu codes and AuthType 0 on the second. As a result,
                // GetUserGroupByAuth for those menus returns the new group to members of the
                // caller's group.
                strSql.AppendFormat(@"
insert into t_SYS_UserGroupAuthority (
	  UserGroupNo,MenuNo,AuthNo,CreateTime,AuthType
	  ) values (
	  '{0}','M034','{1}',GETDATE(),2
	  )
	  insert into t_SYS_UserGroupAuthority (
	  UserGroupNo,MenuNo,AuthNo,CreateTime,AuthType
	  ) values (
	  '{0}','M035','{1}',GETDATE(),2
	  )
	  insert into t_SYS_UserGroupAuthority (
	  UserGroupNo,MenuNo,AuthNo,CreateTime,AuthType
	  ) values (
	  '{0}','M035','{1}',GETDATE(),0
	  )
", SqlEscape(Mtd.UserGroupNo), SqlEscape(pUgm.GroupNo));
                arrSql.Add(strSql.ToString());

                // All collected statements go to db in one ExecuteSqlTran_1 call, in the order
                // they were added.
                bool rtn = db.ExecuteSqlTran_1(arrSql);
                if (Mtd.UseXml)
                {
                    // Adds rows in place of the skipped database inserts, with values in the same
                    // order as those inserts. Each table is saved to its file right after it
                    // changes. The menu rows here are the first code with types 2 and 0 and the
                    // second code with type 2.
                    Mtd.dtAuthority.Rows.Add(pUgm.GroupNo, pUgm.GroupNameText, 2);
                    Mtd.dtAuthority.Rows.Add(pUgm.GroupNo, pUgm.GroupNameText, 0);
                    _SaveDtToXml(Mtd.xmlFilePathAuthority, Mtd.dtAuthority);

                    Mtd.dtMenuAuth.Rows.Add("M034", pUgm.GroupNo, 2);
                    Mtd.dtMenuAuth.Rows.Add("M035", pUgm.GroupNo, 2);
                    Mtd.dtMenuAuth.Rows.Add("M034", pUgm.GroupNo, 0);
                    _SaveDtToXml(Mtd.xmlFilePathMenuAuth, Mtd.dtMenuAuth);
                }
                return rtn;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除用户组
        /// </summary>
        /// <param name="pGroupNo">用户组编号</param>
        /// <returns>操作是否成功</returns>
        public bool DeleteGroup(string pGroupNo)
        {
            try
            {
                ArrayList arrSql = new ArrayList();
                StringBuilder strSql = new StringBuilder();

                strSql.AppendFormat(@"
 delete from [t_SYS_UserGroup] where [UserGroupNo]= '{0}'
", SqlEscape(pGroupNo));
                arrSql.Add(strSql.ToString());



                strSql.Clear();
                // Removes every authority row where the group is either the owner or the target.
                // It also deletes every user whose own UserGroupNo is this group, and all of the
                // group's mapping rows. Users linked only through t_SYS_UserGroupMapping lose that
                // link but are not deleted.
                strSql.AppendFormat(@"
      --权限
	  --delete from t_SYS_UserAuthority where AuthNo = '{0}'

	  -- 用户组权限
	  delete from t_SYS_UserGroupAuthority where UserGroupNo='{0}' or AuthNo='{0}'

	  -- 删除用户
	  delete from t_SYS_User where UserGroupNo='{0}'

      -- 删除用户、角色对应关系
      delete from t_SYS_UserGroupMapping where UserGroupNo='{0}'
", SqlEscape(pGroupNo));
                arrSql.Add(strSql.ToString());



                // Outside XML mode, this also removes the database rows AddGroup created for the
                // group as a target: menu-authority and user-authority entries whose AuthNo is the
                // group number.
                if (!Mtd.UseXml)
                {
                    strSql.Clear();
                    strSql.AppendFormat(@"
-- 窗体权限
	  delete from t_SYS_MenuAuthority where AuthNo='{0}'
	  delete from t_SYS_UserAuthority where AuthNo='{0}'
", SqlEscape(pGroupNo));
                    arrSql.Add(strSql.ToString());
                }

                bool rtn = db.ExecuteSqlTran_1(arrSql);
                if (Mtd.UseXml)
                {
                    List<int> delRows = new List<int>();
                    // Indices are collected from last to first and removed in that order, so each
                    // removal leaves the lower indices pointing at the same rows. Example: matches
                    // at 1 and 4 give delRows [4, 1], and removing 4 then 1 is correct. Removing 1
                    // first would shift the old row 4 to index 3.
                    for (int i = Mtd.dtAuthority.Rows.Count - 1; i >= 0; i--)
                    {
                        // The stored AuthNo is trimmed before an exact, case-sensitive comparison.
                        // pGroupNo itself is not trimmed, so a value with surrounding spaces
                        // matches nothing.
                        if (Mtd.dtAuthority.Rows[i]["AuthNo"].ToString().Trim() == pGroupNo)
                        {
                            delRows.Add(i);
                        }
                    }

                    foreach (int i in delRows)
                    {
                        Mtd.dtAuthority.Rows.RemoveAt(i);
                    }
                    _SaveDtToXml(Mtd.xmlFilePathAuthority, Mtd.dtAuthority);

                    delRows.Clear();
                    // Same descending scan for menu links, matching on AuthNo so every menu code
                    // and type for the group is removed.
                    for (int i = Mtd.dtMenuAuth.Rows.Count - 1; i >= 0; i--)
                    {
                        if (Mtd.dtMenuAuth.Rows[i]["AuthNo"].ToString().Trim() == pGroupNo)
                        {
                            delRows.Add(i);
                        }
                    }
                    foreach (int i in delRows)
                    {
                        Mtd.dtMenuAuth.Rows.RemoveAt(i);
                    }
                    _SaveDtToXml(Mtd.xmlFilePathMenuAuth, Mtd.dtMenuAuth);
                }
                return rtn;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 更新用户组
        /// </summary>
        /// <param name="pUgm"> UserGroupModel实体类</param>
        /// <returns></returns>
        public bool UpdateGroup(UserGroupModel pUgm)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();

                // UserGroupNo is only the key here and cannot be changed, and IsDefault is left
                // untouched. An unknown group number updates no row and returns false rather than
                // throwing.
                strSql.AppendFormat(@"
 update [t_SYS_UserGroup] set
    [UserGroupName]='{0}'
      ,[UserGroupNameText]='{1}'
      ,[Notes]='{2}'
      ,[UpdateTime]=getdate()
      ,[IsValid]={3}
  where UserGroupNo='{4}'
", SqlEscape(pUgm.GroupName), SqlEscape(pUgm.GroupNameText), SqlEscape(pUgm.Notes), pUgm.IsValid, SqlEscape(pUgm.GroupNo));

                int cnt = db.ExecuteNonQuery(strSql.ToString());
                if (cnt > 0)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 查询是否存在缺省用户组
        /// </summary>
        /// <returns>缺省用户组编号</returns>
        public string GetDefaultGroup()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(@"
 select UserGroupNo from t_SYS_UserGroup where IsDefault=1
");

                DataTable dt = db.ExecuteDataTable(strSql.ToString());
                if (dt != null && dt.Rows.Count > 0)
                {
                    // When several groups have IsDefault = 1, the first row wins, and with no
                    // ORDER BY the database decides which. No default group gives an empty string,
                    // not null.
                    return dt.Rows[0]["UserGroupNo"].ToString();
                }

                return "";
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取所有或指定用户组下所有的用户
        /// </summary>
        /// <param name="pGroupNo">用户组编号</param>
        /// <returns>用户列表</returns>
        public DataTable GetUser(string pGroupNo)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // A null, empty or whitespace-only pGroupNo returns all users. Otherwise only
                // users whose own UserGroupNo column matches are returned, not those linked only
                // through the mapping table.
                if (string.IsNullOrWhiteSpace(pGroupNo))
                {
                    strSql.AppendLine("select * from [t_SYS_User] order by [UserName]");
                }
                else
                {
                    strSql.AppendFormat("select * from [t_SYS_User] where [UserGroupNo]='{0}' order by [UserName]", SqlEscape(pGroupNo));
                }

                return db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取所有用户组下所有的用户
        /// </summary>
        /// <returns>用户列表</returns>
        public DataTable GetUserNotSa()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Excludes one fixed user name only; every other user, valid or not, is returned.
                strSql.AppendLine("select * from [t_SYS_User] where UserName != 'LanteBex' order by [UserName]");

                return db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 根据窗体编号查询能管理的用户
        /// </summary>
        /// <param name="pMenuNo">窗体编号</param>
        /// <returns></returns>
        public DataTable GetUserByAuth(string pMenuNo)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Same two-step shape as GetUserGroupByAuth, but it uses AuthType 1 rows whose
                // AuthNo joins to a user name and keeps only users with IsValid = 1. Password is
                // left out of the select list.
                strSql.AppendFormat(@"
		select
        t2.[UserName]
      --,t2.[Password]
      ,t2.[UserNickName]
      ,t2.[Notes]
      ,t2.[CreateTime]
      --,t2.[UpdateTime]
      ,t2.[IsValid]
      ,t2.[CardNo]
    from t_SYS_UserGroupAuthority t1
 left join t_SYS_User t2 on t1.AuthNo=t2.UserName
 where t1.UserGroupNo in (
	  select A.UserGroupNo from t_SYS_UserGroupMapping A
  left join t_SYS_UserGroup B
  on A.UserGroupNo = B.UserGroupNo
  where A.UserName='{0}' and B.IsValid=1
 ) and t1.MenuNo='{1}'
 and t2.IsValid=1 
 and t1.AuthType=1
", SqlEscape(Mtd.UserName), SqlEscape(pMenuNo));

                return db.ExecuteDataTable(strSql.ToString());
            }
            catch
            {

                throw;
            }
        }

        /// <summary>
        /// 检查用户编号是否已存在
        /// </summary>
        /// <param name="pUserNo">用户编号</param>
        /// <returns>是否存在</returns>
        public bool CheckUserNoIfExists(string pUserNo)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Matches on the UserNo column, while CheckUserNameIfExists matches on UserName;
                // the two are checked separately.
                strSql.AppendFormat("select id from [t_SYS_User] where [UserNo]='{0}' ", SqlEscape(pUserNo));

                DataTable dt = db.ExecuteDataTable(strSql.ToString());
                if (dt != null && dt.Rows.Count > 0)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 检查用户名是否已存在
        /// </summary>
        /// <param name="pUserName">用户名</param>
        /// <returns>是否存在</returns>
        public bool CheckUserNameIfExists(string pUserName)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendFormat("select id from [t_SYS_User] where [UserName]='{0}' ", SqlEscape(pUserName));

                DataTable dt = db.ExecuteDataTable(strSql.ToString());
                if (dt != null && dt.Rows.Count > 0)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 新增用户
        /// </summary>
        /// <param name="pUm">用户Model</param>
        /// <returns>操作是否成功</returns>
        public bool AddUser(UserModel pUm)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();

                // Writes only t_SYS_User. Group membership in t_SYS_UserGroupMapping is a separate
                // AddUserGroupMapping call. The UserGroupNo column set here is the one GetUser and
                // DeleteGroup filter on.
                strSql.AppendFormat(@"
 insert into [t_SYS_User] (
    [UserNo]
      ,[UserName]
      ,[UserNickName]
      ,[Notes]
      ,[CreateTime]
      ,[UpdateTime]
      ,[IsValid]
    ,UserGroupNo
    ,Password
    ,CardNo
  ) values ( 
  '{0}','{1}','{2}','{3}',getdate(),getdate(),{4},'{5}','{6}','{7}'
  )
", SqlEscape(pUm.UserNo), SqlEscape(pUm.UserName), SqlEscape(pUm.UserNickName), SqlEscape(pUm.Notes), pUm.IsValid, SqlEscape(pUm.UserGroupNo), SqlEscape(pUm.Password), SqlEscape(pUm.CardNo));

                int cnt = db.ExecuteNonQuery(strSql.ToString());
                if (cnt > 0)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除用户
        /// </summary>
        /// <param name="pUserName">用户名</param>
        /// <returns>操作是否成功</returns>
        public bool DeleteUser(string pUserName)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();

                strSql.AppendFormat(@"
 delete from [t_SYS_User] where [UserName]= '{0}'
", SqlEscape(pUserName));

                int cnt = db.ExecuteNonQuery(strSql.ToString());
                if (cnt > 0)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 更新用户
        /// </summary>
        /// <param name="pUm">UserModel实体类</param>
        /// <returns></returns>
        public bool UpdateUser(UserModel pUm)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();

                // A blank Password means keep the stored one: this branch leaves Password out of
                // the SET list. In both branches UserName is written and used as the key with the
                // same value, so a user cannot be renamed here.
                if (string.IsNullOrWhiteSpace(pUm.Password))
                {
                    strSql.AppendFormat(@"
 update [t_SYS_User] set
    [UserName]='{0}'
      ,[UserNickName]='{1}'
      ,[UserGroupNo]='{2}'
      ,[Notes]='{3}'
      ,[UpdateTime]=GETDATE()
      ,[IsValid]={4}
    ,[CardNo]='{5}'
  --where UserNo='{6}'
    where UserName='{6}'
", SqlEscape(pUm.UserName), SqlEscape(pUm.UserNickName), SqlEscape(pUm.UserGroupNo), SqlEscape(pUm.Notes), pUm.IsValid, SqlEscape(pUm.CardNo), SqlEscape(pUm.UserName));
                }
                else
                {
                    strSql.AppendFormat(@"
 update [t_SYS_User] set
    [UserName]='{0}'
      ,[Password]='{1}'
      ,[UserNickName]='{2}'
      ,[UserGroupNo]='{3}'
      ,[Notes]='{4}'
      ,[UpdateTime]=GETDATE()
      ,[IsValid]={5}
    ,CardNo='{6}'
  --where UserNo='{7}'
where UserName='{7}'
", SqlEscape(pUm.UserName), SqlEscape(pUm.Password), SqlEscape(pUm.UserNickName), SqlEscape(pUm.UserGroupNo), SqlEscape(pUm.Notes), pUm.IsValid, SqlEscape(pUm.CardNo), SqlEscape(pUm.UserName));
                }

                int cnt = db.ExecuteNonQuery(strSql.ToString());
                if (cnt > 0)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 重置用户密码
        /// </summary>
        /// <param name="pUserName">用户名</param>
        /// <param name="pNewPassword">新密码</param>
        /// <returns></returns>
        public bool ResetPassword(string pUserName, string pNewPassword)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();

                // Sets the password without checking the old one. Returns false when no user has
                // that name.
                strSql.AppendFormat(@"
update [t_SYS_User] set
    Password='{0}'
where UserName='{1}'
", SqlEscape(pNewPassword), SqlEscape(pUserName));

                int cnt = db.ExecuteNonQuery(strSql.ToString());
                if (cnt > 0)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 修改用户密码
        /// </summary>
        /// <param name="pUserName">用户名</param>
        /// <param name="pNewPassword">新密码</param>
        /// <param name="pOldPassword">旧密码</param>
        /// <returns></returns>
        public bool ChangePassword(string pUserName, string pNewPassword, string pOldPassword)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();

                // The old password is part of the WHERE clause, so a wrong old password and an
                // unknown user both update no row. Either case returns false with no separate
                // error.
                strSql.AppendFormat(@"
update [t_SYS_User] set
    Password='{0}'
where UserName='{1}' and Password='{2}'
", SqlEscape(pNewPassword), SqlEscape(pUserName), SqlEscape(pOldPassword));

                int cnt = db.ExecuteNonQuery(strSql.ToString());
                if (cnt > 0)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 增加用户、用户组对应关系
        /// </summary>
        /// <param name="pUserName">用户名</param>
        /// <param name="pGroupNo">用户组编号</param>
        /// <returns></returns>
        public bool AddUserGroupMapping(string pUserName, string pGroupNo)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();

                // There is no duplicate check here, so adding an existing pair inserts another row
                // unless the table rejects it.
                strSql.AppendFormat(@"
 insert into [t_SYS_UserGroupMapping] (
    [UserName]
      ,[UserGroupNo]
      ,[CreateTime]
      ,[UpdateTime]
  ) values ( 
  '{0}','{1}',getdate(),getdate()
  )
", SqlEscape(pUserName), SqlEscape(pGroupNo));

                int cnt = db.ExecuteNonQuery(strSql.ToString());
                if (cnt > 0)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 删除用户、用户组对应关系
        /// </summary>
        /// <param name="pUserName">用户名</param>
        /// <param name="pGroupNo">用户组编号</param>
        /// <returns></returns>
        public bool DeleteGroupMapping(string pUserName, string pGroupNo)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();

                // Removes only the exact user/group pair; returns false when that pair was not
                // mapped.
                strSql.AppendFormat(@"
 delete from [t_SYS_UserGroupMapping] where [UserName]= '{0}' and [UserGroupNo]='{1}'
", SqlEscape(pUserName), SqlEscape(pGroupNo));

                int cnt = db.ExecuteNonQuery(strSql.ToString());
                if (cnt > 0)
                {
                    return true;
                }

                return false;
            }
            catch
            {
                throw;
            }
        }
    }
}
