/*
 * Builds localized word lists and form control captions for Mtd.Language, choosing the query shape
 * from what the databases actually contain. CheckLanguageIsExist probes the system catalog for a
 * table/column pair. GetLanguageCode uses that probe to pick a per-language column, falling back
 * to the Language app setting or zh-CN. When the LanguageDB app setting names a database, texts
 * are joined from its t_SYS_MultiLanguageWords, either by a LanguageCode row filter or by a column
 * named after the language, whichever layout the probe finds. Otherwise the local tables are read.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using UserAuthority.Common;
using UserAuthority.Model;
using UserAuthority.dbHelper;
using System.Configuration;

namespace UserAuthority.DAL
{
    public class D_WordBank
    {
        /// <summary>
        /// 转义SQL字符串值中的单引号
        /// </summary>
        /// <param name="Value">值</param>
        private static string SqlEscape(string Value)
        {
            // Same quote doubling as in D_User, but for strings only. It is applied to values
            // inside '...', not to names placed in [ ].
            return Value == null ? null : Value.Replace("'", "''");
        }

        /// <summary>
        /// TypeCode picks the columns: 1 gives WordCode, 2 gives WordName, 3 gives both, and 4
        /// gives WordCode plus a combined code-name WordName. Rows are the entries of WordGroup
        /// WordClassCode in SortID order.
        /// </summary>
        public DataTable GetWords(string WordClassCode, int TypeCode)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // The external language database is used only when all three hold: t_SYS_WordBank
                // has LanguageWordCode to join on, TypeCode is above 1, and LanguageDB is set.
                // TypeCode 1 therefore always reads the local table.
                object o = CheckLanguageIsExist(string.Empty, "t_SYS_WordBank", "LanguageWordCode");
                string Language = Mtd.Language;
                if (o != null)
                {
                    if (TypeCode > 1 && ConfigurationManager.AppSettings["LanguageDB"] != null && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["LanguageDB"].ToString()))
                    {
                        string CommandStr = string.Empty;
                        switch (TypeCode)
                        {
                            case 2: CommandStr = " B.[{0}] AS WordName "; break;
                            case 3: CommandStr = " A.WordCode,B.[{0}] AS WordName "; break;
                            case 4: CommandStr = "A.WordCode,A.WordCode+'-'+B.[{0}] AS WordName"; break;
                        }
                        string LanguageDB = ConfigurationManager.AppSettings["LanguageDB"].ToString();
                        o = CheckLanguageIsExist(LanguageDB, "t_SYS_MultiLanguageWords", "LanguageCode");
                        if (o != null)
                        {
                            sb.Clear();
                            // Row layout: each language has its own row, so the join filters on
                            // B.LanguageCode and reads LanguageText. For example, TypeCode 3 with
                            // language en-US gives select A.WordCode,B.[LanguageText] AS WordName,
                            // joined on B.LanguageCode ='en-US'.
                            sb.Append("select  " + string.Format(CommandStr, "LanguageText"));
                            sb.Append(" from t_SYS_WordBank A ");
                            sb.AppendFormat(" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B ", LanguageDB);
                            sb.AppendFormat(" On A.LanguageWordCode = B.WordCode and B.LanguageCode ='{0}'", SqlEscape(Language));
                            sb.AppendFormat(" where WordGroup='{0}' order by SortID", SqlEscape(WordClassCode));
                        }
                        else
                        {
                            // Column layout: each language is its own column, named by
                            // GetLanguageCode. When Mtd.Language has no column, it falls back to
                            // the configured language.
                            Language = GetLanguageCode(LanguageDB, "t_SYS_MultiLanguageWords", Mtd.Language);
                            sb.Clear();
                            sb.Append("select  " + string.Format(CommandStr, Language));
                            sb.Append(" from t_SYS_WordBank A ");
                            sb.AppendFormat(" Left Join [{0}].dbo.t_SYS_MultiLanguageWords B ", LanguageDB);
                            sb.Append(" On A.LanguageWordCode = B.WordCode");
                            sb.AppendFormat(" where WordGroup='{0}' order by SortID", SqlEscape(WordClassCode));
                        }
                    }
                    else
                    {
                        // The language code becomes a column name. For example, TypeCode 4 with
                        // zh-CN selects WordCode,WordCode+'-'+[zh-CN] AS WordName.
                        Language = GetLanguageCode(string.Empty, "t_SYS_WordBank", Mtd.Language);
                        switch (TypeCode)
                        {
                            case 1: sb.AppendFormat("select WordCode from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlEscape(WordClassCode)); break;
                            case 2: sb.AppendFormat("select [{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlEscape(WordClassCode), Language); break;
                            case 3: sb.AppendFormat("select WordCode,[{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlEscape(WordClassCode), Language); break;
                            case 4: sb.AppendFormat("select WordCode,WordCode+'-'+[{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlEscape(WordClassCode), Language); break;
                        }
                    }
                }
                else
                {
                    // Same local queries as above, reached when t_SYS_WordBank has no
                    // LanguageWordCode column.
                    Language = GetLanguageCode(string.Empty, "t_SYS_WordBank", Mtd.Language);
                    switch (TypeCode)
                    {
                        case 1: sb.AppendFormat("select WordCode from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlEscape(WordClassCode)); break;
                        case 2: sb.AppendFormat("select [{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlEscape(WordClassCode), Language); break;
                        case 3: sb.AppendFormat("select WordCode,[{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlEscape(WordClassCode), Language); break;
                        case 4: sb.AppendFormat("select WordCode,WordCode+'-'+[{1}] AS WordName from t_SYS_WordBank where WordGroup='{0}' order by SortID", SqlEscape(WordClassCode), Language); break;
                    }
                }
                // A new DB helper is created per call; this class keeps no fields.
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取窗体多语言字典
        /// </summary>
        /// <param name="FormName">窗体名字</param>
        public DataTable GetMultiLanguageWords(string FormName)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // With no language set, the method returns null rather than an empty table.
                if (string.IsNullOrWhiteSpace(Mtd.Language))
                    return null;
                string Language = Mtd.Language;
                if (ConfigurationManager.AppSettings["LanguageDB"] != null && !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["LanguageDB"].ToString()))
                {
                    string LanguageDB = ConfigurationManager.AppSettings["LanguageDB"].ToString();
                    // WeighingType must be configured whenever LanguageDB is, because its value is
                    // read with ToString() and filters the form mapping rows.
                    string TName = ConfigurationManager.AppSettings["WeighingType"].ToString();
                    // Same choice between row and column layout as in GetWords, probed on the
                    // external t_SYS_MultiLanguageWords.
                    object o = CheckLanguageIsExist(LanguageDB, "t_SYS_MultiLanguageWords", "LanguageCode");
                    if (o != null)
                    {
                        sb.Clear();
                        sb.AppendFormat(" select ControlName,LanguageText AS ControlText from [{0}].[dbo].t_SYS_FormWordMapping t1 ", LanguageDB);
                        sb.AppendFormat(" left join [{0}].[dbo].t_SYS_MultiLanguageWords t2 on t1.WordCode=t2.WordCode and t2.LanguageCode='{1}' ", LanguageDB, SqlEscape(Language));
                        sb.AppendFormat(" where WeighingType='{0}' and FormName='{1}'", SqlEscape(TName), SqlEscape(FormName));
                    }
                    else
                    {
                        Language = GetLanguageCode(LanguageDB, "t_SYS_MultiLanguageWords", Mtd.Language);
                        sb.Clear();
                        sb.AppendFormat(" select ControlName,[{0}] AS ControlText from [{1}].[dbo].t_SYS_FormWordMapping t1 ", Language, LanguageDB);
                        sb.AppendFormat(" left join [{0}].[dbo].t_SYS_MultiLanguageWords t2 on t1.WordCode=t2.WordCode ", LanguageDB);
                        sb.AppendFormat(" where WeighingType='{0}' and FormName='{1}'", SqlEscape(TName), SqlEscape(FormName));
                    }
                }
                else
                {
                    // Local path: both tables come from the current database, and no WeighingType
                    // filter is applied.
                    Language = GetLanguageCode(string.Empty, "t_SYS_MultiLanguageWords", Mtd.Language);
                    sb.AppendFormat(" select ControlName,[{0}] AS ControlText from t_SYS_FormWordMapping t1 ", Language);
                    sb.Append(" left join t_SYS_MultiLanguageWords t2 on t1.WordCode=t2.WordCode ");
                    sb.AppendFormat(" where FormName='{0}'", SqlEscape(FormName));
                }
                DB db = new DB();
                return db.ExecuteDataTable(sb.ToString());
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 检查语言库表是否存在
        /// </summary>
        /// <param name="LanguageDB">语言库数据库名</param>
        /// <param name="TableName">表名</param>
        /// <param name="ColumnName">列名</param>
        public object CheckLanguageIsExist(string LanguageDB, string TableName, string ColumnName)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Looks up the table and column by name in SYSOBJECTS and SYSCOLUMNS, in
                // LanguageDB when given and otherwise in the current database. The query returns 1
                // when the pair exists and no row when it does not. Callers test the scalar
                // against null.
                if (!string.IsNullOrWhiteSpace(LanguageDB))
                {
                    strSql.Append("select IsExist from(");
                    strSql.AppendFormat(" SELECT 1 as IsExist FROM [{0}].[dbo].SYSOBJECTS  T1 INNER JOIN [{0}].[dbo].SYSCOLUMNS T2 ON T1.ID=T2.ID", LanguageDB);
                    strSql.AppendFormat("  WHERE T1.NAME='{0}' AND T2.NAME='{1}'", SqlEscape(TableName), SqlEscape(ColumnName));
                    strSql.Append(") A ");
                }
                else
                {
                    strSql.Append("select IsExist from(");
                    strSql.Append(" SELECT 1 as IsExist FROM [dbo].SYSOBJECTS  T1 INNER JOIN [dbo].SYSCOLUMNS T2 ON T1.ID=T2.ID");
                    strSql.AppendFormat("  WHERE T1.NAME='{0}' AND T2.NAME='{1}'", SqlEscape(TableName), SqlEscape(ColumnName));
                    strSql.Append(") A ");
                }
                DB db = new DB();
                return db.ExecuteScalar(strSql.ToString());
            }
            catch
            {
                throw;
            }
        }

        public string GetLanguageCode(string LanguageDB, string TableName, string ColumnName)
        {
            string Language = string.Empty;

            // Callers pass a language code as ColumnName, so a non-null probe means a column for
            // Mtd.Language exists and that code is used. Otherwise the Language app setting is
            // used, and zh-CN when that setting is missing or blank.
            object o = CheckLanguageIsExist(LanguageDB, TableName, ColumnName);
            if (o != null) Language = Mtd.Language;
            else
            {
                Language = System.Configuration.ConfigurationManager.AppSettings["Language"];
                if (string.IsNullOrWhiteSpace(Language)) Language = "zh-CN";
            }
            return Language;
        }
    }
}
