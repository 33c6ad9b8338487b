/*
 * Moves multi-language UI text between SQL tables, XML files and DataTables. The read-DB methods
 * query the word-bank and form-mapping tables and pass the results to the XML writers, which
 * rebuild each file from scratch. The read-XML methods turn those files back into flat DataTables.
 * GetMultiLanguageWords and GetWordsXml take the tables held on Common.Mtd, or load them from the
 * XML files when those are null, and join them on WordCode to give the text for the current
 * Mtd.Language. _SaveDtToXml and _ReadXmlToDt form a separate generic pair that stores any table
 * as Row elements with one attribute per column.
 */
using System;
using System.Linq;
using System.IO;
using System.Xml;
using System.Text;
using System.Data;
using System.Configuration;
using UserAuthority.dbHelper;
using UserAuthority.Common;

namespace UserAuthority.DAL
{
    public class D_WordBank_XML
    {
        /// <summary>
        /// Instance used for every SQL query in this class; each D_WordBank_XML object creates its
        /// own.
        /// </summary>
        DB db = new DB();

        /// <summary>
        /// 将单词对照写入xml
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <param name="pDt"></param>
        public void _WriteDtToXmlMultiWordBank(string pFilePath, DataTable pDt)
        {
            try
            {
                // A null or empty table returns before the delete below, so an existing file is
                // kept rather than replaced by an empty one.
                if (pDt == null || pDt.Rows.Count < 1)
                {
                    return;
                }

                // The document is rebuilt from scratch on every call, so the old file is removed
                // first and never merged with the new content.
                if (File.Exists(pFilePath))
                {
                    File.Delete(pFilePath);
                }
                string tPath = System.IO.Path.GetDirectoryName(pFilePath);
                if (!Directory.Exists(tPath))
                {
                    Directory.CreateDirectory(tPath);
                }

                if (Directory.Exists(tPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlNode xmlNode = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                    xmlDoc.AppendChild(xmlNode);

                    XmlNode root = xmlDoc.CreateElement("Root");
                    xmlDoc.AppendChild(root);



                    // Sorting before grouping keeps the groups in WordCode order and the rows
                    // inside each group in LanguageCode order, because GroupBy keeps the order of
                    // first appearance. Example: rows (B,en), (A,zh), (A,en) give WordCode A with
                    // en then zh, followed by B.
                    var items = from d in pDt.AsEnumerable()
                                orderby d.Field<string>("WordCode"), d.Field<string>("LanguageCode")
                                group d by d.Field<string>("WordCode") into g
                                select g;

                    // Output shape is Root/WordCode[@Code]/Language[@LanguageCode,@LanguageText],
                    // which _ReadXmlToDtMultiWordBank reads back.
                    items.ToList()
                    .ForEach(q =>
                    {
                        XmlNode WordCodeNode = xmlDoc.CreateNode(XmlNodeType.Element, "WordCode", null);
                        ((XmlElement)WordCodeNode).SetAttribute("Code", q.First().Field<string>("WordCode"));
                        q.ToList()
                        .ForEach(qq =>
                        {
                            XmlNode LanguageNode = xmlDoc.CreateNode(XmlNodeType.Element, "Language", null);
                            ((XmlElement)LanguageNode).SetAttribute("LanguageCode", qq.Field<string>("LanguageCode"));
                            ((XmlElement)LanguageNode).SetAttribute("LanguageText", qq.Field<string>("LanguageText"));
                            WordCodeNode.AppendChild(LanguageNode);
                        });
                        root.AppendChild(WordCodeNode);
                    });

                    xmlDoc.Save(pFilePath);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 将布局映射写入xml
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <param name="pDt"></param>
        public void _WriteDtToXmlMultiMapping(string pFilePath, DataTable pDt)
        {
            try
            {
                // As in the word-bank writer, an empty table leaves the current mapping file
                // untouched.
                if (pDt == null || pDt.Rows.Count < 1)
                {
                    return;
                }

                if (File.Exists(pFilePath))
                {
                    File.Delete(pFilePath);
                }
                string tPath = System.IO.Path.GetDirectoryName(pFilePath);
                if (!Directory.Exists(tPath))
                {
                    Directory.CreateDirectory(tPath);
                }

                if (Directory.Exists(tPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlNode xmlNode = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                    xmlDoc.AppendChild(xmlNode);

                    XmlNode root = xmlDoc.CreateElement("Root");
                    xmlDoc.AppendChild(root);

                    // Forms come out in FormName order and each form's mappings in ControlName
                    // order, following the same sort-then-group pattern.
                    var items = from d in pDt.AsEnumerable()
                                orderby d.Field<string>("FormName"), d.Field<string>("ControlName")
                                group d by d.Field<string>("FormName") into g
                                select g;

                    // Output shape is Root/Form[@Name]/Mapping[@ControlName,@WordCode], which
                    // _ReadXmlToDtMultiMapping reads back.
                    items.ToList()
                    .ForEach(q =>
                    {
                        XmlNode FormNode = xmlDoc.CreateNode(XmlNodeType.Element, "Form", null);
                        ((XmlElement)FormNode).SetAttribute("Name", q.First().Field<string>("FormName"));
                        q.ToList()
                        .ForEach(qq =>
                        {
                            XmlNode MappingNode = xmlDoc.CreateNode(XmlNodeType.Element, "Mapping", null);
                            ((XmlElement)MappingNode).SetAttribute("ControlName", qq.Field<string>("ControlName"));
                            ((XmlElement)MappingNode).SetAttribute("WordCode", qq.Field<string>("WordCode"));
                            FormNode.AppendChild(MappingNode);
                        });
                        root.AppendChild(FormNode);
                    });

                    xmlDoc.Save(pFilePath);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 从sql读取所有的单词对照，并写入xml
        /// </summary>
        public void _ReadDbToXmlMultiWordBank()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.AppendLine(@"
    SELECT [WordCode]
      ,[LanguageCode]
      ,[LanguageText]
  FROM [AMMWS_Language].[dbo].[t_SYS_MultiLanguageWords]
  order by WordCode,LanguageCode
");
                // Exports every word-bank row. If the query returns an empty table, the writer
                // exits early and the existing XML file stays as it was.
                DataTable dt = db.ExecuteDataTable(strSql.ToString());
                if (dt != null)
                {
                    _WriteDtToXmlMultiWordBank(Common.Mtd.filePathWordBank, dt);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 从sql读取所有的布局对照，并写入xml
        /// </summary>
        public void _ReadDbToXmlMultiMapping()
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                // Only mapping rows whose WeighingType is 'W' are exported, so the XML file holds
                // that subset of the table.
                strSql.AppendLine(@"
SELECT [FormName]
      ,[ControlName]
      ,[WordCode]
  FROM [AMMWS_Language].[dbo].[t_SYS_FormWordMapping]
  where WeighingType='W'
  order by FormName,ControlName
");
                DataTable dt = db.ExecuteDataTable(strSql.ToString());
                if (dt != null)
                {
                    // The target path comes from Common.Mtd.filePathMapping, which IfUseXmlMapping
                    // also checks.
                    _WriteDtToXmlMultiMapping(Common.Mtd.filePathMapping, dt);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 从xml读取获得单词字典
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <param name="pDt"></param>
        public void _ReadXmlToDtMultiWordBank(string pFilePath, ref DataTable pDt)
        {
            try
            {
                // pDt is always replaced by a new table with three string columns. The caller's
                // table is discarded, and a missing file yields this empty table rather than null.
                pDt = new DataTable();
                pDt.Columns.Add("WordCode");
                pDt.Columns.Add("LanguageCode");
                pDt.Columns.Add("LanguageText");
                if (File.Exists(pFilePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(File.ReadAllText(pFilePath));

                    if (xmlDoc != null)
                    {
                        // GetElementsByTagName matches WordCode elements at any depth below the
                        // root, not only its direct children.
                        XmlNodeList nodes = xmlDoc.DocumentElement.GetElementsByTagName("WordCode");
                        foreach (XmlNode node in nodes)
                        {
                            XmlElement eleForm = node as XmlElement;
                            if (eleForm != null)
                            {
                                string WordCode = eleForm.GetAttribute("Code");
                                // Each element child produces one row carrying the parent's Code.
                                // The as-cast skips non-element children such as whitespace or
                                // comments.
                                foreach (XmlNode item in eleForm.ChildNodes)
                                {
                                    XmlElement eleControl = item as XmlElement;
                                    if (eleControl != null)
                                    {
                                        pDt.Rows.Add(WordCode, eleControl.GetAttribute("LanguageCode"), eleControl.GetAttribute("LanguageText"));
                                    }
                                }
                            }
                        }
                    }

                }

            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 从xml读取获得布局映射
        /// </summary>
        /// <param name="pFilePath"></param>
        /// <param name="pDt"></param>
        public void _ReadXmlToDtMultiMapping(string pFilePath, ref DataTable pDt)
        {
            try
            {
                // Mirrors the word-bank reader: always a fresh three-column table, empty when the
                // file does not exist.
                pDt = new DataTable();
                pDt.Columns.Add("FormName");
                pDt.Columns.Add("ControlName");
                pDt.Columns.Add("WordCode");
                if (File.Exists(pFilePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(File.ReadAllText(pFilePath));

                    if (xmlDoc != null)
                    {
                        XmlNodeList nodes = xmlDoc.DocumentElement.GetElementsByTagName("Form");
                        foreach (XmlNode node in nodes)
                        {
                            XmlElement eleForm = node as XmlElement;
                            if (eleForm != null)
                            {
                                string FormName = eleForm.GetAttribute("Name");
                                foreach (XmlNode item in eleForm.ChildNodes)
                                {
                                    XmlElement eleControl = item as XmlElement;
                                    if (eleControl != null)
                                    {
                                        // One row for each Mapping child, with the FormName taken
                                        // from its parent Form element.
                                        pDt.Rows.Add(FormName, eleControl.GetAttribute("ControlName"), eleControl.GetAttribute("WordCode"));
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 将dt存储到Xml文件中
        /// </summary>
        /// <param name="pFilePath">Xml文件路径</param>
        /// <param name="pDt">包含需要存储到Xml中信息的DataTable</param>
        protected void _SaveDtToXml(string pFilePath, DataTable pDt)
        {
            try
            {
                // Generic writer: each DataRow becomes a Row element, and each column becomes an
                // attribute named after the column, so column names must be legal XML attribute
                // names.
                if (pDt == null || pDt.Rows.Count < 1)
                {
                    return;
                }

                // Like the other writers, this replaces the whole file and checks for an empty
                // table before deleting.
                if (File.Exists(pFilePath))
                {
                    File.Delete(pFilePath);
                }
                string tPath = System.IO.Path.GetDirectoryName(pFilePath);
                if (!Directory.Exists(tPath))
                {
                    Directory.CreateDirectory(tPath);
                }

                if (Directory.Exists(tPath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    XmlNode xmlNode = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                    xmlDoc.AppendChild(xmlNode);

                    XmlNode root = xmlDoc.CreateElement("Root");
                    xmlDoc.AppendChild(root);

                    // 向Root节点添加记录
                    foreach (DataRow tRow in pDt.Rows)
                    {
                        //创建Root下的Row节点
                        XmlNode tRowNode = xmlDoc.CreateNode(XmlNodeType.Element, "Row", null);

                        //向Row节点添加属性
                        foreach (DataColumn tColumn in pDt.Columns)
                        {
                            ((XmlElement)tRowNode).SetAttribute(tColumn.ColumnName, tRow[tColumn.ColumnName].ToString());
                        }

                        // Values are written with ToString, so DBNull becomes an empty string and
                        // a Boolean becomes "True" or "False". _ReadXmlToDt reads the latter pair
                        // back into its Boolean IsValid column.
                        root.AppendChild(tRowNode);
                    }

                    xmlDoc.Save(pFilePath);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 批量将xml中内容转换为dt
        /// </summary>
        /// <param name="pFilePath">xml文件路径</param>
        /// <param name="pDt">包含从xml文件中读到信息的DataTable</param>
        protected void _ReadXmlToDt(string pFilePath, ref DataTable pDt)
        {
            try
            {
                // The columns are not known in advance. They are taken from the attributes of the
                // first Row element, and a file that is missing or has no Row gives a table with
                // no columns.
                pDt = new DataTable();
                if (File.Exists(pFilePath))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.LoadXml(File.ReadAllText(pFilePath));

                    if (xmlDoc != null)
                    {
                        // Set to 1 after the first Row, so the column set is built once and later
                        // rows only fill values.
                        int tFlag = 0;                                      //第一次读取行的标志位
                        XmlNodeList nodes = xmlDoc.DocumentElement.GetElementsByTagName("Row");
                        foreach (XmlNode tNode in nodes)
                        {
                            XmlElement eleRow = tNode as XmlElement;
                            if (eleRow != null)
                            {
                                //第一次读取，需要向DT中添加列
                                if (tFlag == 0)
                                {
                                    foreach (XmlAttribute xmlAttribute in eleRow.Attributes)
                                    {
                                        // IsValid is the one column given a typed (Boolean)
                                        // DataType, so its text must convert, for example "True"
                                        // or "False"; every other column stays a string.
                                        if (xmlAttribute.Name == "IsValid")
                                        {
                                            DataColumn tCol = new DataColumn("IsValid");
                                            tCol.DataType = typeof(Boolean);
                                            pDt.Columns.Add(tCol);
                                        }
                                        else
                                        {
                                            pDt.Columns.Add(xmlAttribute.Name);
                                        }
                                    }

                                    tFlag = 1;
                                }

                                // Later rows are assumed to carry only attributes that the first
                                // Row had. An attribute name not in pDt.Columns makes the indexer
                                // below throw, and attributes missing from a row leave that column
                                // null.
                                DataRow tRow = pDt.NewRow();
                                foreach (XmlAttribute xmlAttribute in eleRow.Attributes)
                                {
                                    tRow[xmlAttribute.Name] = eleRow.GetAttribute(xmlAttribute.Name);
                                }
                                pDt.Rows.Add(tRow);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 是否使用单词对照Xml文件
        /// </summary>
        /// <returns></returns>
        public bool IfUseXmlWordBank()
        {
            // The setting must trim to exactly "Y", case-sensitive, so "y" or "Yes" return false.
            // A missing key also returns false.
            if (ConfigurationManager.AppSettings["MultiLanguageUseXml"] != null && ConfigurationManager.AppSettings["MultiLanguageUseXml"].ToString().Trim() == "Y")
            {
                // Even with the setting on, XML is used only when the word-bank file already
                // exists on disk.
                if (File.Exists(Common.Mtd.filePathWordBank))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 是否使用布局映射Xml文件
        /// </summary>
        /// <returns></returns>
        public bool IfUseXmlMapping()
        {
            // Same rule as IfUseXmlWordBank, but checks the mapping file path.
            if (ConfigurationManager.AppSettings["MultiLanguageUseXml"] != null && ConfigurationManager.AppSettings["MultiLanguageUseXml"].ToString().Trim() == "Y")
            {
                if (File.Exists(Common.Mtd.filePathMapping))
                {
                    return true;
                }
            }
            return false;
        }



        /// <summary>
        /// 获得多语言翻译后的界面控件文字
        /// </summary>
        /// <param name="FormName"></param>
        /// <returns></returns>
        public DataTable GetMultiLanguageWords(string FormName)
        {
            try
            {
                // Returns null, not an empty table, when either the current language or the form
                // name is blank, so callers must handle both results.
                if (string.IsNullOrWhiteSpace(Mtd.Language) || string.IsNullOrWhiteSpace(FormName))
                {
                    return null;
                }

                // When the shared table on Common.Mtd is null, it is loaded from the XML file into
                // this local variable only. The Mtd field is not assigned, so the file is read
                // again on each call while that field stays null.
                DataTable dt = Common.Mtd.dtMultiLanguageWordBank;
                if (dt == null)
                {
                    _ReadXmlToDtMultiWordBank(Common.Mtd.filePathWordBank, ref dt);
                }

                DataTable dtMapping = Common.Mtd.dtMultiLanguageMapping;
                if (dtMapping == null)
                {
                    _ReadXmlToDtMultiMapping(Common.Mtd.filePathMapping, ref dtMapping);
                }


                // Inner join from mapping to word bank on WordCode. A control whose WordCode has
                // no entry for the current language is left out, and a WordCode with several rows
                // for that language gives duplicate control rows. Stored LanguageCode and FormName
                // values are trimmed, but the FormName argument is not, so " Main" does not match
                // "Main". A null in either column makes Trim throw.
                var retval = from m in dtMapping.AsEnumerable()
                             join w in dt.AsEnumerable() on m.Field<string>("WordCode") equals w.Field<string>("WordCode")
                             where w.Field<string>("LanguageCode").Trim() == Mtd.Language.Trim()
                             && m.Field<string>("FormName").Trim() == FormName
                             select new
                             {
                                 // Example: mapping (Main, btnOk, W1), word bank (W1, en, "OK"),
                                 // Language "en" and FormName "Main" give the row (btnOk, OK).
                                 ControlName = m.Field<string>("ControlName"),
                                 ControlText = w.Field<string>("LanguageText")
                             };

                // Copied into a plain two-column table so callers get a DataTable rather than the
                // anonymous query result.
                DataTable rDt = new DataTable();
                rDt.Columns.Add("ControlName");
                rDt.Columns.Add("ControlText");
                retval.ToList().ForEach(q =>
                {
                    rDt.Rows.Add(q.ControlName, q.ControlText);
                });

                return rDt;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 从XML获得规格，类型下拉框，序号取数据库里的序号。
        /// </summary>
        /// <param name="WordClassCode">4张码表的分类</param>
        /// <param name="TypeCode">下拉框中的显示</param>
        /// <returns></returns>
        public DataTable GetWordsXml(string WordClassCode, int TypeCode)
        {
            try
            {
                // Doubling each single quote keeps the value inside the quoted SQL literal built
                // below. A null argument becomes an empty group.
                string safeWordClassCode = (WordClassCode ?? string.Empty).Replace("'", "''");
                if (TypeCode == 1)  //防止新的枚举又不修改这里
                {
                    // Type 1 returns only the untranslated WordCode list, ordered by SortID, and
                    // never touches the XML word bank.
                    return db.ExecuteDataTable(string.Format(@"
  select WordCode from [t_SYS_WordBank]
    where [WordGroup] = '{0}'
    order by SortID
", safeWordClassCode));
                }

                // Same lazy load as GetMultiLanguageWords: the XML-loaded table stays local and
                // Common.Mtd is not updated.
                DataTable dt = Common.Mtd.dtMultiLanguageWordBank;
                if (dt == null)
                {
                    _ReadXmlToDtMultiWordBank(Common.Mtd.filePathWordBank, ref dt);
                }

                StringBuilder strSql = new StringBuilder();
                // Each entry has its own WordCode and a LanguageWordCode that points into the word
                // bank, where its display text per language is stored.
                strSql.AppendFormat(@"
  select [WordCode]
      ,[SortID]
      ,LanguageWordCode
    from [t_SYS_WordBank]
    where [WordGroup] = '{0}'
    order by SortID
", safeWordClassCode);
                // This query runs for every TypeCode except 1, including values the switch does
                // not handle.
                DataTable dtDetail = db.ExecuteDataTable(strSql.ToString());

                DataTable dtRetval = new DataTable();
                // Any TypeCode other than 2, 3 or 4 falls through and returns a table with no
                // columns and no rows.
                switch (TypeCode)
                {
                    case 2:
                        dtRetval.Columns.Add("WordName");
                        // Both join keys are trimmed, but LanguageCode is compared with
                        // Mtd.Language untrimmed, unlike GetMultiLanguageWords, so a language
                        // value with surrounding spaces matches nothing here. Entries with no text
                        // in the current language are dropped.
                        var pack = from d in dtDetail.AsEnumerable()
                                   join w in dt.AsEnumerable() on d.Field<string>("LanguageWordCode").Trim() equals w.Field<string>("WordCode").Trim()
                                   where w.Field<string>("LanguageCode").Trim() == Mtd.Language
                                   orderby d.Field<string>("SortID")
                                   select new
                                   {
                                       WordName = w.Field<string>("LanguageText")
                                   };
                        pack.ToList()
                        .ForEach(q =>
                        {
                            dtRetval.Rows.Add(q.WordName);
                        });
                        break;
                    case 3:
                        dtRetval.Columns.Add("WordCode");
                        dtRetval.Columns.Add("WordName");
                        var showCodeAndName = from d in dtDetail.AsEnumerable()
                                              join w in dt.AsEnumerable() on d.Field<string>("LanguageWordCode").Trim() equals w.Field<string>("WordCode").Trim()
                                              where w.Field<string>("LanguageCode").Trim() == Mtd.Language
                                              orderby d.Field<string>("SortID")
                                              select new
                                              {
                                                  // WordCode comes from the entry itself, not from
                                                  // LanguageWordCode, so the caller gets the database
                                                  // code behind each displayed text.
                                                  WordCode = d.Field<string>("WordCode"),
                                                  WordName = w.Field<string>("LanguageText")
                                              };
                        showCodeAndName.ToList()
                        .ForEach(q =>
                        {
                            dtRetval.Rows.Add(q.WordCode, q.WordName);
                        });
                        break;
                    case 4:
                        dtRetval.Columns.Add("WordCode");
                        dtRetval.Columns.Add("WordName");
                        var showCodeAndNameCombine = from d in dtDetail.AsEnumerable()
                                                     join w in dt.AsEnumerable() on d.Field<string>("LanguageWordCode").Trim() equals w.Field<string>("WordCode").Trim()
                                                     where w.Field<string>("LanguageCode").Trim() == Mtd.Language
                                                     orderby d.Field<string>("SortID")
                                                     select new
                                                     {
                                                         // The display value joins code and text with a
                                                         // hyphen. Example: WordCode "A01" with text "Steel"
                                                         // gives WordName "A01-Steel".
                                                         WordCode = d.Field<string>("WordCode"),
                                                         WordName = d.Field<string>("WordCode") + "-" + w.Field<string>("LanguageText")
                                                     };
                        showCodeAndNameCombine.ToList()
                        .ForEach(q =>
                        {
                            dtRetval.Rows.Add(q.WordCode, q.WordName);
                        });
                        break;
                }

                return dtRetval;
                
            }
            catch
            {            
                throw;
            }
        }


    }
}
