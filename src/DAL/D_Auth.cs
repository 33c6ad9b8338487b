/*
 * Reads and rewrites rows of t_SYS_UserGroupAuthority and the related user and group tables by
 * building SQL text, escaping string values with SqlEscape and running it through the DB helper. A
 * menu-level grant is a row whose AuthNo is null; a finer authority has AuthNo set and a
 * ParentAuthNo pointing at its parent. GetAuthorityMenu, GetRoleAuthMenuByRole, GetRoleAuthByRole
 * and GetLoginRoleAuth only query. ResetSaAuth, Reset and ResetAllRoleHaveMenuAuth collect their
 * statements into a list for ExecuteSqlTran_1 and return its boolean result. Menu definitions come
 * from Mtd.dtMenu and Mtd.dtMenuAuth, and the current user from Mtd.UserName.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Collections;

namespace UserAuthority.DAL
{
    public class D_Auth : D_Common
    {
        private dbHelper.DB db = new dbHelper.DB();

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="pValue"></param>
        /// <returns></returns>
        private static string SqlEscape(string pValue)
        {
            // Doubles single quotes for use inside a quoted SQL literal, e.g. a'b becomes a''b;
            // null stays null.
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        /// <summary>
        /// 获取权限菜单
        /// </summary>
        /// <returns></returns>
        public DataTable GetAuthorityMenu()
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // An empty user name selects grants of groups marked IsDefault and IsValid;
                // otherwise it selects grants of valid groups mapped to the user. Only menu-level
                // rows are returned, ordered by MenuNo, and a menu held by several groups appears
                // once per group.
                if (UserAuthority.Common.Mtd.UserName.Trim() == "")
                {
                    sbSql.Append(@"
 select [MenuNo] from [t_SYS_UserGroupAuthority] where AuthNo is null and UserGroupNo in (
    select UserGroupNo from t_SYS_UserGroup where IsDefault=1 and IsValid=1
)
    order by MenuNo
                ");
                }
                else
                {
                    sbSql.AppendFormat(@"
 select [MenuNo] from [t_SYS_UserGroupAuthority] where AuthNo is null and UserGroupNo in (
    select A.UserGroupNo from t_SYS_UserGroupMapping A
      left join t_SYS_UserGroup B
      on A.UserGroupNo = B.UserGroupNo
      where A.UserName='{0}' and B.IsValid=1
)
    order by MenuNo
                ", SqlEscape(UserAuthority.Common.Mtd.UserName));
                }
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 重置所有菜单
        /// </summary>
        /// <returns></returns>
        public bool ResetSaAuth()
        {
            try
            {
                System.Collections.ArrayList sqlList = new System.Collections.ArrayList();
                StringBuilder sbSql = new StringBuilder();
                // Every sa row is removed first, so the inserts below rebuild sa from scratch
                // instead of adding to it.
                sbSql.Append("delete from [t_SYS_UserGroupAuthority] where UserGroupNo='sa'");
                sqlList.Add(sbSql.ToString());

                //菜单权限赋值****************************************************************
                if (UserAuthority.Common.Mtd.dtMenu != null)
                {
                    // One insert per menu row gives sa every menu at menu level with AuthType 0;
                    // sbSql still holds the delete text, so this list entry repeats the delete
                    // ahead of the inserts.
                    foreach (DataRow dr in UserAuthority.Common.Mtd.dtMenu.Rows)
                    {
                        sbSql.AppendFormat(@"
insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[AuthType] ) values (
            'sa','{0}',null,0
        )
", SqlEscape(dr["MenuNo"].ToString()));

                    }
                    sqlList.Add(sbSql.ToString());
                }

                if (UserAuthority.Common.Mtd.dtMenuAuth != null)
                {
                    // Cleared so the finer-authority inserts form their own list entry, copying
                    // MenuNo, AuthNo, ParentAuthNo and AuthType (written quoted) from each
                    // dtMenuAuth row.
                    sbSql.Clear();
                    foreach (DataRow dr in UserAuthority.Common.Mtd.dtMenuAuth.Rows)
                    {
                        sbSql.AppendFormat(@"
insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
        ,[ParentAuthNo]
        ,[AuthType]
        ) values (
            'sa','{0}','{1}','{2}','{3}'
        )
", SqlEscape(dr["MenuNo"].ToString()), SqlEscape(dr["AuthNo"].ToString()), SqlEscape(dr["ParentAuthNo"].ToString()), SqlEscape(dr["AuthType"].ToString()));
                    }
                    sqlList.Add(sbSql.ToString());
                }
                //恢复角色与用户的映射sa **************************************************************
                sbSql.Clear();
                // Every user in t_SYS_User gets two sa rows, under M038 and M039, with the user
                // name stored in AuthNo and AuthType 1.
                sbSql.AppendLine(@"
    insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[AuthType] ) select 'sa','M038',UserName,1 from t_SYS_User 
");
                sbSql.AppendLine(@"
insert into [t_SYS_UserGroupAuthority] (
        [UserGroupNo]
      ,[MenuNo]
      ,[AuthNo]
      ,[AuthType] ) select 'sa','M039',UserName,1 from t_SYS_User
");
                sqlList.Add(sbSql.ToString());
                return db.ExecuteSqlTran_1(sqlList);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 重置所有用户组 用户 权限
        /// </summary>
        /// <returns></returns>
        public bool Reset()
        {

            try
            {
                System.Collections.ArrayList sqlList = new System.Collections.ArrayList();

                StringBuilder sbSql = new StringBuilder();

                sbSql.Clear();
                // Empties users, groups, mappings and all authority rows, one statement per list
                // entry in that order.
                sbSql.AppendLine("delete from [t_SYS_User] ");
                sqlList.Add(sbSql.ToString());

                sbSql.Clear();
                sbSql.AppendLine("delete from [t_SYS_UserGroup] ");
                sqlList.Add(sbSql.ToString());

                sbSql.Clear();
                sbSql.AppendLine("delete from [t_SYS_UserGroupMapping] ");
                sqlList.Add(sbSql.ToString());

                sbSql.Clear();
                sbSql.AppendLine("delete from [t_SYS_UserGroupAuthority] ");
                sqlList.Add(sbSql.ToString());

                bool retVal = db.ExecuteSqlTran_1(sqlList);
                if (retVal)
                {
                    // The flag is cleared before the new D_Common is constructed, so its
                    // constructor runs with IsAppStarted false; the instance itself is not kept.
                    UserAuthority.Common.Mtd.IsAppStarted = false;
                    new D_Common();
                }
                return retVal;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 把存在的所有角色赋全部菜单权限
        /// </summary>
        /// <returns></returns>
        public bool ResetAllRoleHaveMenuAuth()
        {
            try
            {
                bool retVal = false;
                StringBuilder sbSql = new StringBuilder();

                sbSql.AppendLine(@" select UserGroupNo from t_SYS_UserGroup where IsValid=1 ");
                DataTable dt_userGroup = db.ExecuteDataTable(sbSql.ToString());
                // Returns false, with nothing written, when there is no valid group.
                if (dt_userGroup == null || dt_userGroup.Rows.Count < 1)
                {
                    return retVal;
                }

                sbSql.Clear();

                ArrayList lstSql = new ArrayList();

                if (UserAuthority.Common.Mtd.dtMenuAuth != null)
                {
                    // Only authority rows with AllRoleDefaultHave "1" are granted, to every valid
                    // group as a cross product: e.g. 3 groups and 4 such rows give 12 inserts, all
                    // joined into one SQL string. Existing rows are not deleted first.
                    DataRow[] drAuths = UserAuthority.Common.Mtd.dtMenuAuth.Select("AllRoleDefaultHave = '1'");
                    if (drAuths != null && drAuths.Length > 0)
                    {
                        foreach (DataRow drRole in dt_userGroup.Rows)
                        {
                            foreach (DataRow dr in drAuths)
                            {
                                sbSql.AppendLine(" insert into [t_SYS_UserGroupAuthority] ( ");
                                sbSql.AppendLine(@" [UserGroupNo],[MenuNo],[AuthNo],[ParentAuthNo],[CreateTime],[AuthType] ");
                                sbSql.AppendLine(@" ) values ( ");
                                // AuthType is written as a bare value, unlike the quoted columns,
                                // and CreateTime comes from the database's getdate().
                                sbSql.AppendLine(string.Format("'{0}','{1}','{2}','{3}',getdate(),{4}", SqlEscape(drRole["UserGroupNo"].ToString()), SqlEscape(dr["MenuNo"].ToString()), SqlEscape(dr["AuthNo"].ToString()), SqlEscape(dr["ParentAuthNo"].ToString()), dr["AuthType"].ToString()));
                                sbSql.AppendLine(@" ) ");
                            }
                        }
                        lstSql.Add(sbSql.ToString());

                        retVal = db.ExecuteSqlTran_1(lstSql);
                    }
                }
                // Stays false when dtMenuAuth is null or no row qualifies.
                return retVal;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取角色菜单
        /// </summary>
        /// <param name="RoleNo"></param>
        /// <returns></returns>
        public DataTable GetRoleAuthMenuByRole(string RoleNo)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // Menu numbers the role holds at menu level; GROUP BY collapses duplicates.
                sbSql.AppendFormat("select [MenuNo] FROM [t_SYS_UserGroupAuthority] where UserGroupNo='{0}' and AuthNo is null group by MenuNo", SqlEscape(RoleNo));
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取角色菜单权限
        /// </summary>
        /// <param name="RoleNo"></param>
        /// <param name="MenuNo"></param>
        /// <returns></returns>
        public DataTable GetRoleAuthByRole(string RoleNo, string MenuNo)
        {
            try
            {
                //获取目标角色目标菜单menuauth
                StringBuilder sbSql = new StringBuilder();
                // Finer-authority rows only, as AuthNo and ParentAuthNo for one role and menu,
                // with no ORDER BY.
                sbSql.AppendFormat("select [AuthNo]   ,[ParentAuthNo]  FROM  [t_SYS_UserGroupAuthority] where UserGroupNo='{0}' and MenuNo='{1}' and AuthNo is not null", SqlEscape(RoleNo), SqlEscape(MenuNo));
                return db.ExecuteDataTable(sbSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Without an argument, the lookup is made for menu M035.
        /// </summary>
        public DataTable GetLoginRoleAuth(string pMenuNo = "M035")
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                // Distinct AuthNo values under the menu, for valid groups mapped to the current
                // user.
                sbSql.AppendFormat("select distinct AuthNo from t_SYS_UserGroupAuthority where MenuNo='{0}' ", SqlEscape(pMenuNo));
                sbSql.AppendLine("and UserGroupNo in ( ");
                sbSql.AppendLine("select A.UserGroupNo from t_SYS_UserGroupMapping A ");
                sbSql.AppendLine("left join t_SYS_UserGroup B ");
                sbSql.AppendLine("on A.UserGroupNo = B.UserGroupNo ");
                sbSql.AppendFormat("where A.UserName='{0}' and B.IsValid=1 ", SqlEscape(Common.Mtd.UserName));
                sbSql.AppendLine(")  ");

                DataTable dt = db.ExecuteDataTable(sbSql.ToString());

                // Each AuthNo is matched against MenuNo in Mtd.dtMenu, so only authorities that
                // name a menu are kept; a match yields that menu's number, text and parent number.
                var q = from a in dt.AsEnumerable()
                        join m in Common.Mtd.dtMenu.AsEnumerable()
                        on a.Field<string>("AuthNo") equals m.Field<string>("MenuNo")
                        select new{ 
                            ParentMenuNo=m.Field<string>("ParentMenuNo"),
                            MenuText=m.Field<string>("MenuText"),
                            MenuNo=m.Field<string>("MenuNo")
                        };
                // The columns take the default string type and are added as MenuNo, MenuText,
                // ParentMenuNo, the order the row arrays below follow.
                DataTable dtRetval = new DataTable();
                dtRetval.Columns.Add("MenuNo");
                dtRetval.Columns.Add("MenuText");
                dtRetval.Columns.Add("ParentMenuNo");

                q.ToList().ForEach(a =>  {
                    dtRetval.Rows.Add(new object[] { a.MenuNo , a.MenuText , a.ParentMenuNo });
                });
                return dtRetval;
            }
            catch
            {
                throw;
            }
        }
    }
}
