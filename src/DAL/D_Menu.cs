using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using UserAuthority.Common;
using System.Data.SqlClient;

namespace UserAuthority.DAL
{
    /// <summary>
    /// Data access for menus and menu authorities. Each public method checks Mtd.UseXml: in XML
    /// mode it works on the cached tables in Mtd and writes them out with _SaveDtToXml, otherwise
    /// it queries the database. Exceptions are rethrown unchanged.
    /// </summary>
    public class D_Menu: D_Common
    {
        UserAuthority.dbHelper.DB db = new UserAuthority.dbHelper.DB();

        /// <summary>
        /// 保存菜单到数据库
        /// </summary>
        /// <param name="dt">可编辑数据源table</param>
        /// <param name="dgv">datagridview</param>
        public void SaveMenus(DataTable dt, System.Windows.Forms.DataGridView dgv)
        {
            try
            {
                // In XML mode the file is written first, then the cache gets a copy of dt, so
                // later edits made through the grid do not reach the cached table.
                if (Mtd.UseXml)
                {
                    _SaveDtToXml(Mtd.xmlFilePathMenu, dt);
                    Mtd.dtMenu = dt.Copy();
                }
                else
                {
                    // The condition is never true, so this query returns only the column layout of
                    // t_SYS_Menu and no rows.
                    string sql = @"select * from t_SYS_Menu where 1=0";
                    db.SaveDgvChg(sql, dt, dgv);
                }
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 获取数据库菜单
        /// </summary>
        /// <returns></returns>
        public DataTable GetMenus()
        {
            try
            {
                if (Mtd.UseXml)
                {
                    // This returns the cached table itself, not a copy, so a caller that edits it
                    // changes the cache.
                    return Mtd.dtMenu;
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(@"select [MenuNo]
      ,[ParentMenuNo]
      ,[MenuName]
      ,[MenuText]
      ,[MenuType]
      ,[TargetForm]
      ,[TargetFormParameter]
      ,[ClickEventParameter]
      ,[Sort]
      ,[CreateTime]
      ,[UpdateTime]
      ,[IsValid] from t_SYS_Menu order by Sort");
                    return db.ExecuteDataTable(sb.ToString());
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 根据最大的xml节点获取一个新的节点ID
        /// </summary>
        /// <returns></returns>
        public string GetMenuName()
        {
            try
            {
                if (Mtd.UseXml)
                {
                    // An empty or missing cache starts the numbering at M001.
                    if (Mtd.dtMenu == null || Mtd.dtMenu.Rows.Count < 1)
                        return "M001";                    

                    DataView dv = new DataView(Mtd.dtMenu);
                    // MenuNo is sorted as text, so the top row holds the highest number only while
                    // every MenuNo is one letter plus three digits.
                    dv.Sort = "MenuNo desc";
                    DataTable dt = dv.ToTable();
                    // This drops the first character, parses the rest, adds one and pads to three
                    // digits, so "M041" gives "M042". Parsing throws if the rest is not numeric.
                    return "M" + ((int.Parse(dt.Rows[0]["MenuNo"].ToString().Trim().Substring(1))) + 1).ToString("000");
                    
                }
                else
                {
                    // SQL version of the same rule. It takes MAX(MenuNo), or 'M000' on an empty
                    // table, parses the last three characters, adds one and left-pads to three
                    // digits: 'M041' gives 'M042', and an empty table gives 'M001'.
                    return db.ExecuteScalar(@"select 'M'+RIGHT('000'+ CAST(CAST(RIGHT(CAST(ISNULL(MAX(MenuNo),'M000') AS varchar),3) AS int)+1 AS varchar),3) from t_SYS_Menu").ToString();

                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 添加一个菜单
        /// </summary>
        public void AddMenus(UserAuthority.Model.MenuModel pMm)
        {
            try
            {
                if (Mtd.UseXml)
                {
                    // Values are placed by position, so this order must follow the column order of
                    // the cached menu table. MenuName goes in first.
                    Mtd.dtMenu.Rows.Add(
                        new object[] { 
                            pMm.MenuName
                            ,pMm.FatherID
                            ,pMm.MenuText
                            ,pMm.SortNo
                            ,1
                            ,1
                            ,1
                            ,pMm.MenuType
                        });
                    // The file is rewritten on every add so that it matches the cache.
                    _SaveDtToXml(Mtd.xmlFilePathMenu, Mtd.dtMenu);
                }
                else
                {
                    StringBuilder sb = new StringBuilder();
                    // MenuName is stored in the MenuNo column and IsValid is always 1. Every value
                    // passes through SqlEscape before it is placed between quotes.
                    sb.AppendFormat(@"
INSERT INTO t_SYS_Menu(ParentMenuNo,MenuNo,MenuText,TargetForm,Sort,IsValid,TargetFormParameter,ClickEventParameter,MenuType) 
        VALUES( '{0}','{1}','{2}','{3}','{4}',1,'{5}','{6}','{7}' )
"
                                        ,SqlEscape(pMm.FatherID)
                                        ,SqlEscape(pMm.MenuName)
                                        ,SqlEscape(pMm.MenuText)
                                        ,SqlEscape(pMm.TargetForm)
                                        ,SqlEscape(pMm.SortNo)
                                        ,SqlEscape(pMm.TargetFormParameter)
                                        ,SqlEscape(pMm.ClickEventParameter)
                                        ,SqlEscape(pMm.MenuType)
                                        );
                    db.ExecuteNonQuery(sb.ToString());
                }
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 获取菜单权限
        /// </summary>
        /// <param name="MenuNo"></param>
        /// <returns></returns>
        public DataTable GetFormAuth(string MenuNo)
        {
            try
            {
                if (Mtd.UseXml)
                {
                    // These are inner joins. A menu with no authority rows, or an AuthNo with no
                    // match in dtAuthority, yields nothing. Rows with a blank AuthNo are skipped.
                    var l = from m in Mtd.dtMenu.AsEnumerable()
                            join ma in Mtd.dtMenuAuth.AsEnumerable()
                            on m.Field<string>("MenuNo") equals ma.Field<string>("MenuNo")
                            join a in Mtd.dtAuthority.AsEnumerable()
                            on ma.Field<string>("AuthNo") equals a.Field<string>("AuthNo")
                            where m.Field<string>("MenuNo") == MenuNo && !string.IsNullOrWhiteSpace(ma.Field<string>("AuthNo"))
                            orderby a.Field<string>("AuthNo")
                            select new { AuthNo = ma.Field<string>("AuthNo"), Notes = a.Field<string>("DefaultText"), AuthType = ma.Field<string>("AuthType") };
                    // Untyped columns with the same names as the SQL result, so callers get the
                    // same shape in both modes.
                    DataTable dt = new DataTable();
                    dt.Columns.Add("AuthNo");
                    dt.Columns.Add("Notes");
                    dt.Columns.Add("AuthType");

                    l.ToList().ForEach(q =>
                    {
                        dt.Rows.Add(q.AuthNo, q.Notes, q.AuthType);

                    });

                    return dt;
                }
                else
                {
                    // "t2.AuthNo is not null" removes menus that have no authority. The t3 columns
                    // are null when the authority row is missing.
                    return db.ExecuteDataTable(string.Format(@"select t2.AuthNo , t3.Notes,t3.AuthType from t_SYS_Menu t1 
 left join t_SYS_MenuAuthority t2 on t1.MenuNo=t2.MenuNo 
 left join t_SYS_UserAuthority t3 on t2.AuthNo=t3.AuthNo 
 where t1.MenuNo='{0}' and t2.AuthNo is not null
 order by t3.AuthNo"
                , SqlEscape(MenuNo)));
                }
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// 获取菜单树节点，排除掉菜单类型为3的
        /// </summary>
        /// <returns></returns>
        public DataTable GetTreeMenu()
        {
            try
            {
                if (Mtd.UseXml)
                {
                    DataView dv = new DataView(Mtd.dtMenu,"IsValid = '1' and Type <> '3'",@"MenuNo",DataViewRowState.CurrentRows);
                    return dv.ToTable();
                }
                else
                {
                    // Skips invalid menus and type 3 menus. Rows are ordered by MenuNo, not by
                    // Sort.
                    return db.ExecuteDataTable(
                    @"
     select * from t_SYS_Menu where IsValid=1 and MenuType != 3
    order by MenuNo
                    " );
                }
            }
            catch
            {
                throw;
            }
        }


        /// <summary>
        /// Returns the menus under pMenuNo that the current user may reach. A menu qualifies
        /// through an AuthType 3 row of any valid group the user is mapped to, where AuthNo holds
        /// the menu number.
        /// </summary>
        public DataTable GetTreeMenuByAuth(string pMenuNo)
        {
            try
            {
                if (Mtd.UseXml)
                {
                    // In XML mode the group authorities still come from the database. Only the
                    // menus and their texts come from the cached tables.
                    DataTable dtUga = db.ExecuteDataTable(string.Format(@"
    select AuthNo from t_SYS_UserGroupAuthority where UserGroupNo in (
        select A.UserGroupNo from t_SYS_UserGroupMapping A
          left join t_SYS_UserGroup B
          on A.UserGroupNo = B.UserGroupNo
          where A.UserName='{0}' and B.IsValid=1
) and AuthType=3 and MenuNo='{1}'
"
                       , SqlEscape(Mtd.UserName), SqlEscape(pMenuNo)));

                    DataTable dtLwb = Mtd.dtMultiLanguageWordBankMenuAuth;
                    // If the cache is empty, the word bank is read from file. That table is used
                    // for this call only.
                    if (dtLwb == null)
                    {
                        D_WordBank_XML dwx = new D_WordBank_XML();
                        dwx._ReadXmlToDtMultiWordBank(Mtd.filePathWordBankMenuAuth, ref dtLwb);
                    }

                    // Keys are trimmed on both sides before they are compared. MenuText is
                    // replaced by the word bank text for Mtd.Language, and a menu with no entry in
                    // that language is left out.
                    var l = from uga in dtUga.AsEnumerable()
                            join m in Mtd.dtMenu.AsEnumerable()
                            on uga.Field<string>("AuthNo").Trim() equals m.Field<string>("MenuNo").Trim()
                            join w in dtLwb.AsEnumerable()
                            on m.Field<string>("MenuNo").Trim() equals w.Field<string>("WordCode").Trim()
                            where m.Field<bool>("IsValid") && w.Field<string>("LanguageCode").Trim() == Mtd.Language

                            select new
                            {
                                MenuNo = m.Field<string>("MenuNo"),
                                ParentMenuNo = m.Field<string>("ParentMenuNo"),
                                MenuText = w.Field<string>("LanguageText"),
                                MenuType = m.Field<string>("MenuType"),
                                TargetForm = m.Field<string>("TargetForm"),
                                TargetFormParameter = m.Field<string>("TargetFormParameter"),
                                ClickEventParameter = m.Field<string>("ClickEventParameter"),
                                Sort = m.Field<string>("Sort"),
                                IsValid = m.Field<bool>("IsValid"),
                            };
                  

                    // Clone copies the schema without rows. Rows are added by position, so the
                    // anonymous fields must stay in the column order of dtMenu.
                    DataTable dt = Mtd.dtMenu.Clone();
                    
                    l.ToList().ForEach(q =>
                    {
                        dt.Rows.Add(q.MenuNo
                            , q.ParentMenuNo
                            , q.MenuText
                            , q.MenuType
                            , q.TargetForm
                            , q.TargetFormParameter
                            , q.ClickEventParameter
                            , q.Sort
                            , q.IsValid
                            );
                    });
                    return dt;
                }
                else
                {
                    // Unlike the XML branch, this returns all menu columns with the stored
                    // MenuText.
                    return db.ExecuteDataTable(string.Format(
                        @"
select t2.* from t_SYS_UserGroupAuthority t1
	  left join t_SYS_Menu t2 on t1.AuthNo=t2.MenuNo
	  where t1.UserGroupNo in (
        select A.UserGroupNo from t_SYS_UserGroupMapping A
          left join t_SYS_UserGroup B
          on A.UserGroupNo = B.UserGroupNo
          where A.UserName='{0}' and B.IsValid=1
) and t1.AuthType=3 and t1.MenuNo='{1}' and t2.IsValid=1
"
                                             , SqlEscape(Mtd.UserName), SqlEscape(pMenuNo)));
                }
                
            }
            catch
            {
                throw;
            }
            
        }

        
        /// <summary>
        /// 保存菜单权限
        /// </summary>
        /// <param name="pMenuNo">菜单编码</param>
        /// <param name="pAuthNo">权限编码</param>
        /// <param name="type">type=1新增权限，type=2删除权限</param>
        public void UpdateMenuAuth(string pMenuNo, string pAuthNo,string pAuthType, int type = 1)
        {
            try
            {
                if (Mtd.UseXml)
                {
                    DataTable dt = Mtd.dtMenuAuth;

                    // type 1 adds and type 2 removes. Any other value changes nothing but still
                    // rewrites the file.
                    if (type == 1)
                    {
                        // There is no duplicate check. Adding the same triple twice gives two
                        // rows, and type 2 removes both.
                        Mtd.dtMenuAuth.Rows.Add(pMenuNo, pAuthNo,pAuthType);
                       
                    }
                    else if (type == 2)
                    {
                        // Indices are collected first and removed from the highest down, so a
                        // removal does not shift the indices still to be removed.
                        List<int> l = new List<int>();
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (
                                dt.Rows[i]["MenuNo"].ToString().Trim() == pMenuNo.Trim() 
                                && dt.Rows[i]["AuthNo"].ToString().Trim() == pAuthNo.Trim()
                                && dt.Rows[i]["AuthType"].ToString().Trim() == pAuthType
                                )
                            {
                                l.Add(i);
                            }
                        }

                        l.Reverse();
                        foreach (int i in l)
                        {
                            dt.Rows.RemoveAt(i);
                        }
                    }

                    _SaveDtToXml(Mtd.xmlFilePathMenuAuth, Mtd.dtMenuAuth);
                }
                else
                {
                    StringBuilder sb = new StringBuilder();

                    if (type == 1)
                    {
                        sb.AppendFormat(@"
 insert into t_SYS_MenuAuthority (MenuNo,AuthNo,AuthType,CreateTime) values 
 ('{0}','{1}','{2}',getdate())
", SqlEscape(pMenuNo), SqlEscape(pAuthNo), SqlEscape(pAuthType));
                        db.ExecuteNonQuery(sb.ToString());
                    }
                    else if (type == 2)
                    {
                        sb.AppendFormat(@"
 delete from t_SYS_MenuAuthority where MenuNo = '{0}' and AuthNo='{1}' and AuthType='{2}'
", SqlEscape(pMenuNo), SqlEscape(pAuthNo), SqlEscape(pAuthType));
                        db.ExecuteNonQuery(sb.ToString());
                    }
                }
            }
            catch
            {
                throw;
            }

        }

        /// <summary>
        /// Doubles single quotes so a value stays inside its quoted literal, e.g. O'Neil becomes
        /// O''Neil. A null stays null and is formatted as empty text.
        /// </summary>
        private static string SqlEscape(object value)
        {
            return value == null ? null : value.ToString().Replace("'", "''");
        }
    }
}
