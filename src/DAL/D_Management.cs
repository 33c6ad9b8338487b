/*
 * Reads and changes user-group authority data. Queries build SQL text, with single quotes doubled
 * by SqlEscape, and run it through one DB helper instance, returning DataTables or running inserts
 * and deletes. Several readers first check Common.Mtd.UseXml and, when it is set, answer from the
 * shared in-memory tables Mtd.dtAuthority and Mtd.dtMenuAuth, shaped to the same columns as the
 * SQL path. Group grants live in t_SYS_UserGroupAuthority as two kinds of row: menu rows inserted
 * without an AuthNo by UpdateGroupMenu, and authority rows written and removed by the
 * UpdateGroupAuth overloads. Every method rethrows exceptions unchanged.
 */
#region 

using System;
using System.Linq;
using System.Text;
using System.Data;
using UserAuthority.Common;

#endregion

namespace UserAuthority.DAL
{
    /// <summary>
    ///  控制管理
    /// </summary>
    public class D_Management : D_Common
    {
        /// <summary>
        /// Each D_Management instance owns its own DB helper, and every SQL path below runs its
        /// text through this field's ExecuteDataTable or ExecuteNonQuery.
        /// </summary>
        private UserAuthority.dbHelper.DB db = new UserAuthority.dbHelper.DB();

        /// <summary>
        /// 转义单引号
        /// </summary>
        private static string SqlEscape(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, so
            // O'Neil becomes O''Neil. Null passes through as null, which string.Format then
            // renders as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 获取 当前权限
        /// </summary>
        /// <param name="pGroupNo">用户组别的ID </param>
        public DataTable GetAuthority(string pGroupNo = "")
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                string condition = "";
                // A null, empty or whitespace group number leaves the condition blank, so the
                // query returns the rows of all groups. Otherwise a group number of G01 yields
                // where t2.UserGroupNo = 'G01', placed ahead of the order by.
                if (!string.IsNullOrWhiteSpace(pGroupNo))
                {
                    condition += string.Format("where t2.UserGroupNo = '{0}'", SqlEscape(pGroupNo));
                }

                sb.AppendFormat(@"
 select t2.[UserGroupNo]
      ,t2.[MenuNo]
      ,t2.[AuthNo]
      ,t2.[Notes]
      ,t2.[CreateTime]
	  from [t_SYS_UserGroupAuthority] t2
	  {0}
    order by t2.MenuNo
                ",condition);

                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                // The catch rethrows the original exception with its stack trace, so query errors
                // reach the caller as they occurred. The same pattern repeats in every method
                // here.
                throw;
            }
        }
        /// <summary>
        /// 获取所有权限
        /// </summary>
        public DataTable GetAuthAll()
        {
            try
            {
                // When Mtd.UseXml is set, authorities come from the in-memory Mtd.dtAuthority
                // instead of the database. The DataView sort plus ToTable yields a sorted copy, so
                // the shared table keeps its own row order.
                if (Common.Mtd.UseXml)
                {
                    var dv = new System.Data.DataView(Common.Mtd.dtAuthority);
                    dv.Sort = "AuthNo";
                    return dv.ToTable();
                }


                StringBuilder sb = new StringBuilder();
                    sb.Append(@"
 select * from t_SYS_UserAuthority
 order by AuthNo
                ");

                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 检查权限是否存在
        /// </summary>
        public bool CheckIfExistAuthNo(string pAuthNo)
        {

            try
            {
                if (Common.Mtd.UseXml)
                {
                    var dvMenu = new System.Data.DataView(Common.Mtd.dtAuthority);
                    // The XML branch trims the number before filtering while the SQL branch passes
                    // it as given, so surrounding spaces are ignored only in XML mode. A null
                    // pAuthNo throws at Trim here.
                    dvMenu.RowFilter = "AuthNo = '" + SqlEscape(pAuthNo.Trim()) + "'";
                    if ((dvMenu.ToTable() ?? new DataTable()).Rows.Count < 1)
                    {
                        return false;
                    }
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("select AuthNo from t_SYS_UserAuthority where AuthNo='{0}'", SqlEscape(pAuthNo));
                    DataTable dt = db.ExecuteDataTable(sb.ToString());
                    if (dt == null || dt.Rows.Count < 1)
                    {
                        return false;
                    }
                }
                // Reached only when the branch that ran found at least one matching row.
                return true;

            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取未添加菜单的权限列表
        /// </summary>
        public DataTable GetAuthNotMenu(string pMenuNo)
        {
            try
            {

                if (Common.Mtd.UseXml)
                {

                    // An empty or all-space menu number returns every authority, sorted by AuthNo.
                    // A null one throws at Trim.
                    if (pMenuNo.Trim() == "")
                    {
                        var dvAuth = new System.Data.DataView(Common.Mtd.dtAuthority);
                        dvAuth.Sort = "AuthNo";
                        return dvAuth.ToTable();
                    }
                    else
                    {
                        // Joins menu-authority rows to authority rows on trimmed AuthNo, keeps
                        // those for this menu, and takes Notes from the authority's DefaultText.
                        // Here AuthType sorts descending, while the SQL branch below sorts it
                        // ascending.
                        var result = from ma in Common.Mtd.dtMenuAuth.AsEnumerable()
                                     join a in Common.Mtd.dtAuthority.AsEnumerable()
                                       on ma.Field<string>("AuthNo").Trim() equals a.Field<string>("AuthNo").Trim()
                                     where ma.Field<string>("MenuNo").Trim() == pMenuNo.Trim()
                                     orderby ma.Field<string>("AuthType") descending,ma.Field<string>("AuthNo")
                                     select new
                                     {
                                         AuthNo = ma.Field<string>("AuthNo"),
                                         Notes = a.Field<string>("DefaultText"),
                                         AuthType = ma.Field<string>("AuthType")
                                     };

                        // The columns AuthNo, Notes and AuthType match what the SQL branch
                        // selects, so callers read either result the same way.
                        var dtRetval = new DataTable();
                        dtRetval.Columns.Add("AuthNo");
                        dtRetval.Columns.Add("Notes");
                        dtRetval.Columns.Add("AuthType");

                        result.ToList().ForEach(q =>
                        {
                            dtRetval.Rows.Add(q.AuthNo, q.Notes,
                                q.AuthType);
                        });
                        return dtRetval;
                    }
                }

                StringBuilder sb = new StringBuilder();

                if (pMenuNo.Trim() == "")//菜单组是空，视为新增菜单组
                {
                    sb.AppendLine(
                        @"
    select  * from t_SYS_UserAuthority
    order by AuthType,AuthNo
");
                }
                else
                {
                    // The left join keeps every AuthNo listed for the menu even when
                    // t_SYS_UserAuthority has no matching row; Notes and AuthType are then null.
                    sb.AppendFormat(
                        @"
 select  t1.AuthNo,t2.Notes,t2.AuthType from t_SYS_MenuAuthority t1
 left join t_SYS_UserAuthority t2 on t1.AuthNo=t2.AuthNo
 where t1.MenuNo='{0}'
    order by t2.AuthType,t1.AuthNo
", SqlEscape(pMenuNo));
                }
                return
                    db.ExecuteDataTable(sb.ToString());

            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取未添加菜单的权限列表
        /// </summary>
        public DataTable GetAuthNotMenuByAuth(string pMenuNo)
        {
            try
            {
                if (Common.Mtd.UseXml)
                {

                    // Even in XML mode, the user's grants come from the database. These are rows
                    // for this menu whose group is mapped to Mtd.UserName and has IsValid=1,
                    // skipping rows with a null AuthNo.
                    var dtMenuValid = db.ExecuteDataTable(string.Format(@"
    select AuthNo from t_SYS_UserGroupAuthority t1
    where t1.UserGroupNo in (
    select A.UserGroupNo from t_SYS_UserGroupMapping A
      left join t_SYS_UserGroup B
      on A.UserGroupNo = B.UserGroupNo
      where A.UserName='{0}' and B.IsValid=1
)
and t1.MenuNo='{1}' and t1.AuthNo is not null
",SqlEscape(Common.Mtd.UserName), SqlEscape(pMenuNo)));

                    // The grants are then joined to the in-memory authority and menu-authority
                    // tables. Only the grant's AuthNo is trimmed, so AuthNo values in the other
                    // two tables match only if stored without extra spaces.
                    var result = from uga in dtMenuValid.AsEnumerable()
        join a in Common.Mtd.dtAuthority.AsEnumerable()
          on uga.Field<string>("AuthNo").Trim() equals a.Field<string>("AuthNo")
        join ma in Common.Mtd.dtMenuAuth.AsEnumerable()
          on a.Field<string>("AuthNo") equals ma.Field<string>("AuthNo")
        where ma.Field<string>("MenuNo").Trim() == pMenuNo.Trim()
                                 orderby ma.Field<string>("AuthType"),a.Field<string>("AuthNo") 
        select new { a, ma };
                    var dtRetval = new DataTable();
                    dtRetval.Columns.Add("AuthNo");
                    dtRetval.Columns.Add("Notes");
                    dtRetval.Columns.Add("AuthType");

                    result.ToList().ForEach(q =>
                    {
                        // Notes is filled from the authority's DefaultText and AuthType from the
                        // menu-authority row.
                        dtRetval.Rows.Add(q.a.Field<string>("AuthNo"), q.a.Field<string>("DefaultText"),
                            q.ma.Field<string>("AuthType"));
                    });
                    return dtRetval;
                }

                StringBuilder sb = new StringBuilder();

                // A user in several valid groups that grant the same authority gets one row per
                // grant, since neither this query nor the XML path removes duplicates.
                sb.AppendFormat(
                    @"
select t2.AuthNo,t2.Notes,t2.AuthType from t_SYS_UserGroupAuthority t1
left join t_SYS_UserAuthority t2 on t1.AuthNo=t2.AuthNo
where t1.UserGroupNo in (
    select A.UserGroupNo from t_SYS_UserGroupMapping A
      left join t_SYS_UserGroup B
      on A.UserGroupNo = B.UserGroupNo
      where A.UserName='{0}' and B.IsValid=1
) and t1.MenuNo='{1}' and t1.AuthNo is not null
order by t2.AuthType,t2.AuthNo
", SqlEscape(Common.Mtd.UserName), SqlEscape(pMenuNo));
                return
                    db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 获取用户组
        /// </summary>
        public DataTable GetUserGroup()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Lists only groups with IsValid=1.
                sb.AppendLine("select * from t_SYS_UserGroup where IsValid=1 order by UserGroupNo");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// GetGroupAuth
        /// </summary>
        public DataTable GetGroupAuth(string pGroupNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Returns every row for the group, including menu rows without an AuthNo as well
                // as authority rows.
                sb.AppendFormat(@"
select * from t_SYS_UserGroupAuthority
 where UserGroupNo='{0}'
", SqlEscape(pGroupNo));
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// GetGroupAuthDefault
        /// </summary>
        public DataTable GetGroupAuthDefault()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Takes the group flagged IsDefault=1 in t_SYS_UserGroup and returns its authority
                // rows, skipping null or empty group numbers. It returns no rows when no group is
                // flagged. Unlike the other queries here, this one names its database and schema
                // in full.
                sb.AppendLine(@"
	  select t2.[UserGroupNo]
          ,t2.[MenuNo]
          ,t2.[AuthNo]
          ,t2.[Notes]
          ,t2.[CreateTime]
	  from [AWS_V5].[dbo].[t_SYS_UserGroupAuthority] t2
	  where t2.UserGroupNo=(
		select top(1) UserGroupNo
		from [AWS_V5].[dbo].[t_SYS_UserGroup] t1 
		where t1.IsDefault=1 )
	  and t2.UserGroupNo is not null
	  and t2.UserGroupNo != ''
");
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 更新菜单
        /// </summary>
        /// <param name="pGroupNo">用户组ID </param>
        /// <param name="type">1是添加菜单,2是删除菜单 </param>
        public void UpdateGroupMenu(string pGroupNo, string pMenuNo, int type)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Type 1 inserts a menu row holding only the group, menu and time. Type 2 deletes
                // only rows for that menu whose AuthNo is null, so authority rows under the menu
                // stay. Any other type does nothing.
                if (type == 1)
                {
                    sb.AppendFormat(
                        @"
 insert into t_SYS_UserGroupAuthority ([UserGroupNo]
        ,MenuNo
      ,[CreateTime]) values (
 '{0}','{1}' ,getdate() )
", SqlEscape(pGroupNo), SqlEscape(pMenuNo));
                    db.ExecuteNonQuery(sb.ToString());
                }
                else if (type == 2)
                {
                    sb.AppendFormat(
                        @"
 delete from t_SYS_UserGroupAuthority where [UserGroupNo]='{0}' and 
      [MenuNo]= '{1}' and AuthNo is null
", SqlEscape(pGroupNo), SqlEscape(pMenuNo));

                    db.ExecuteNonQuery(sb.ToString());
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 更新权限
        /// </summary>
        public void UpdateGroupAuth(string pGroupNo, string pMenuNo, string pAuthNo, string pAuthType, int type)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // Rows are matched by group, menu, AuthNo and AuthType, so a type 2 delete removes
                // a row only when it is given the same AuthType that was inserted. Any other type
                // does nothing.
                if (type == 1)
                {
                    sb.AppendFormat(
                        @"
 insert into t_SYS_UserGroupAuthority (
  [UserGroupNo]
    ,MenuNo
      ,[AuthNo]
        ,AuthType
      ,[CreateTime]) values (
   '{0}','{1}','{2}','{3}',getdate()
  )
", SqlEscape(pGroupNo), SqlEscape(pMenuNo), SqlEscape(pAuthNo), SqlEscape(pAuthType));
                    db.ExecuteNonQuery(sb.ToString());
                }
                else if (type == 2)
                {
                    sb.AppendFormat(
                        @"
 delete from t_SYS_UserGroupAuthority where
  [UserGroupNo]='{0}' and MenuNo='{1}' and [AuthNo]='{2}' and [AuthType]='{3}'
", SqlEscape(pGroupNo), SqlEscape(pMenuNo), SqlEscape(pAuthNo), SqlEscape(pAuthType));

                    db.ExecuteNonQuery(sb.ToString());
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// 更新权限
        /// </summary>
        public void UpdateGroupAuth(string pGroupNo, string pMenuNo, string pAuthNo, int type,string pParentAuthNo)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // This overload stores ParentAuthNo in place of AuthType, and its type 2 delete
                // matches on ParentAuthNo instead. Any other type does nothing.
                if (type == 1)
                {
                    sb.AppendFormat(
                        @"
 insert into t_SYS_UserGroupAuthority (
  [UserGroupNo]
    ,MenuNo
      ,[AuthNo]
        ,ParentAuthNo
      ,[CreateTime]) values (
   '{0}','{1}','{2}','{3}',getdate()
  )
", SqlEscape(pGroupNo), SqlEscape(pMenuNo), SqlEscape(pAuthNo), SqlEscape(pParentAuthNo));
                    db.ExecuteNonQuery(sb.ToString());
                }
                else if (type == 2)
                {
                    sb.AppendFormat(
                        @"
 delete from t_SYS_UserGroupAuthority where
  [UserGroupNo]='{0}' and MenuNo='{1}' and [AuthNo]='{2}' and [ParentAuthNo]='{3}'
", SqlEscape(pGroupNo), SqlEscape(pMenuNo), SqlEscape(pAuthNo), SqlEscape(pParentAuthNo));

                    db.ExecuteNonQuery(sb.ToString());
                }
            }
            catch
            {
                throw;
            }
        }

    }
}
