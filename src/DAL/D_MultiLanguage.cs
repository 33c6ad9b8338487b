/*
 * Reads the form-to-word mapping table and the multilingual word bank table from the
 * AMMWS_Language database and writes each one to its own XML file. SaveXmlFile runs both queries
 * and hands the tables to SaveDtToXmlControl. The mapping XML nests rows by weighing type, then by
 * form name, with one Mapping element per control. The word bank XML groups rows by word code,
 * with one Language element per translation. The mapping file is written before the word bank
 * file, so if the second write fails, the first file stays on disk.
 */
using System;
using System.Linq;
using UserAuthority.Common;
using System.Data;
using System.Windows.Controls;

namespace UserAuthority.DAL
{
    public class D_MultiLanguage
    {
        /// <summary>
        /// Returns every mapping row. The columns WeighingType, FormName, ControlName and WordCode
        /// are read by name further down.
        /// </summary>
        private DataTable _GetMappingDt()
        {
            string strSql = @"
 select * from AMMWS_Language.dbo.t_SYS_FormWordMapping
";
            dbHelper.DB db = new dbHelper.DB();
            return db.ExecuteDataTable(strSql);
        }

        /// <summary>
        /// Returns every word bank row. The columns WordCode, LanguageCode and LanguageText are
        /// read by name further down.
        /// </summary>
        private DataTable _GetWordBankDt()
        {
            string strSql = @"
 select * from AMMWS_Language.dbo.t_SYS_MultiLanguageWords
";
            dbHelper.DB db = new dbHelper.DB();
            return db.ExecuteDataTable(strSql);
        }

        /// <summary>
        /// 保存控件对应的字位表为XML测试文件
        /// </summary>
        public void SaveXmlFile(string pMappingFilePath, string pWordBankFilePath)
        {
            // Both queries finish before any file is touched, so a query failure leaves the
            // existing XML files unchanged.
            SaveDtToXmlControl(_GetMappingDt(), _GetWordBankDt(), pMappingFilePath, pWordBankFilePath);
        }

        /// <summary>
        /// Each target file is deleted and rebuilt from scratch. A table with zero rows still
        /// produces a file holding only its root element.
        /// </summary>
        public void SaveDtToXmlControl(DataTable pDtMapping,DataTable pDtWordBank, string pMappingFilePath, string pWordBankFilePath)
        {
            try
            {
                // If either table is null, nothing is written and any existing files are kept.
                if (pDtMapping == null || pDtWordBank == null)
                {
                    return;
                }

                //Mapping
                if (System.IO.File.Exists(pMappingFilePath))
                {
                    System.IO.File.Delete(pMappingFilePath);
                }
                var pathFolder = System.IO.Path.GetDirectoryName(pMappingFilePath);
                // Creating a missing folder lets Save write to a fresh directory.
                if (!System.IO.Directory.Exists(pathFolder))
                {
                    System.IO.Directory.CreateDirectory(pathFolder);
                }
                if (System.IO.Directory.Exists(pathFolder))
                {
                    System.Xml.XmlDocument xmlDoc;
                    System.Xml.XmlElement root;
                    System.Xml.XmlNode xmlNode;

                    xmlDoc = new System.Xml.XmlDocument();
                    xmlNode = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                    xmlDoc.AppendChild(xmlNode); //写到第一行

                    root = xmlDoc.CreateElement("MultiLanguageFormWordMapping");
                    xmlDoc.AppendChild(root);


                    string _FormName = "";

                    // GroupBy keeps the order in which keys first appear, so WeighingType elements
                    // follow the row order of the table. For example, rows typed A, B, A give
                    // group A with two rows, then group B.
                    var qMapping = from r in pDtMapping.AsEnumerable()
                                   group r by r.Field<string>("WeighingType") into m
                                   select m;
                    //根据计量方式分组                
                    
                    qMapping.ToList().ForEach(q =>
                    {
                        System.Xml.XmlNode weighingTypeNode = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, "WeighingType",null);
                        (weighingTypeNode as System.Xml.XmlElement).SetAttribute("Type", q.First().Field<string>("WeighingType"));

                        // Forms are sorted by name within one weighing type. A form that appears
                        // under two weighing types is written twice, once under each.
                        var qMapping2 = from r in q.AsEnumerable()
                                        group r by r.Field<string>("FormName") into m
                                        orderby m.First().Field<string>("FormName") ascending
                                        select m;
                        //根据FromName分组

                        qMapping2.ToList().ForEach(q1 => { 
                            // _FormName is shared by the lambdas but only holds the form currently
                            // being built.
                            _FormName = q1.First().Field<string>("FormName");

                            System.Xml.XmlNode FormNode = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, "Form", null);
                            (FormNode as System.Xml.XmlElement).SetAttribute("Name", _FormName);

                            // Mapping elements keep the table's row order, and repeated
                            // ControlName values are not merged.
                            q1.ToList().ForEach(qq => {
                                System.Xml.XmlNode MappingNode = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, "Mapping", null);
                                (MappingNode as System.Xml.XmlElement).SetAttribute("ControlName", qq.Field<string>("ControlName"));
                                (MappingNode as System.Xml.XmlElement).SetAttribute("WordCode", qq.Field<string>("WordCode"));
                                FormNode.AppendChild(MappingNode);
                            });
                            weighingTypeNode.AppendChild(FormNode);
                        });
                        root.AppendChild(weighingTypeNode);
                    });
                    
                    // Saving only after the whole tree is built means the file never holds part of
                    // the data.
                    xmlDoc.Save(pMappingFilePath);
                }



                //WordBank
                if (System.IO.File.Exists(pWordBankFilePath))
                {
                    System.IO.File.Delete(pWordBankFilePath);
                }
                // The word bank path gets the same delete and create-folder steps, reusing
                // pathFolder.
                pathFolder = System.IO.Path.GetDirectoryName(pWordBankFilePath);
                if (!System.IO.Directory.Exists(pathFolder))
                {
                    System.IO.Directory.CreateDirectory(pathFolder);
                }
                if (System.IO.Directory.Exists(pathFolder))
                {
                    System.Xml.XmlDocument xmlDoc;
                    System.Xml.XmlElement root;
                    System.Xml.XmlNode xmlNode;

                    xmlDoc = new System.Xml.XmlDocument();
                    xmlNode = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", "");
                    xmlDoc.AppendChild(xmlNode);

                    root = xmlDoc.CreateElement("MultiLanguageWordBank");
                    xmlDoc.AppendChild(root);
                    string _WordCode = "";

                    // The rows are sorted before grouping, so the groups come out in WordCode
                    // order. For example, codes B, A, B give group A, then group B with two rows.
                    var query = from r in pDtWordBank.AsEnumerable().OrderBy(r => r.Field<string>("WordCode"))
                                group r by r.Field<string>("WordCode") into m
                                select m;

                    query.ToList().ForEach(q =>
                    {
                        // A null WordCode makes this ToString call throw, and the exception
                        // reaches the caller.
                        _WordCode = q.First().Field<string>("WordCode").ToString();

                        System.Xml.XmlNode FormNode = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, "WordCode", null);
                        (FormNode as System.Xml.XmlElement).SetAttribute("Code", _WordCode);

                        //q.ToList() 就是查询结果的列表， 遍历表头行列表 
                        q.ToList().ForEach(qq =>
                        {
                            // Each row becomes its own Language element, so a code with three
                            // languages gets three children.
                            System.Xml.XmlNode WidgetNode = xmlDoc.CreateNode(System.Xml.XmlNodeType.Element, "Language", null);

                            (WidgetNode as System.Xml.XmlElement).SetAttribute("LanguageCode", qq.Field<string>("LanguageCode"));
                            (WidgetNode as System.Xml.XmlElement).SetAttribute("LanguageText", qq.Field<string>("LanguageText"));

                            FormNode.AppendChild(WidgetNode);
                        });
                        root.AppendChild(FormNode);
                    });
                    xmlDoc.Save(pWordBankFilePath);
                }
            }
            catch { throw; }
        }
    }
}
