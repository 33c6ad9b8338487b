/*
 * Picks the source for vocabulary lookups. It uses the XML-backed D_WordBank_XML when that class's
 * flags say so, otherwise a database-backed D_WordBank created fresh on each call.
 */
using System;
using System.Data;
using UserAuthority.DAL;

namespace UserAuthority.BLL
{
    public class B_WordBank
    {
        D_WordBank_XML dwx = new D_WordBank_XML();

        /// <summary>
        /// 获取词库分类下，指定类型（面板显示、输入提示）的词库
        /// </summary>
        /// <param name="WordClassCode"></param>
        /// <param name="TypeCode"></param>
        /// <returns></returns>
        public DataTable GetWords(string WordClassCode, int TypeCode)
        {
            try
            {
                // Word lists need only the word bank flag.
                if (dwx.IfUseXmlWordBank())
                {
                    return dwx.GetWordsXml(WordClassCode, TypeCode);
                }
                else
                {
                    return new D_WordBank().GetWords(WordClassCode, TypeCode);
                }
            }
            catch
            {

                throw;
            }
        }

        /// <summary>
        /// 获取界面、控件对应的中英文词汇
        /// </summary>
        /// <param name="FormName"></param>
        /// <returns></returns>
        public DataTable GetMultiLanguageWords(string FormName)
        {
            try
            {
                // Form translations come from XML only when both the mapping flag and the word
                // bank flag are set. If either flag is off, the request goes to the database.
                if (dwx.IfUseXmlMapping() && dwx.IfUseXmlWordBank())
                    return dwx.GetMultiLanguageWords(FormName);
                else
                    return new D_WordBank().GetMultiLanguageWords(FormName);
            }
            catch
            {

                throw;
            }
        }

        public void test()
        {
            // Runs the word bank read before the mapping read with no error handling, so an
            // exception in the first skips the second.
            dwx._ReadDbToXmlMultiWordBank();
            dwx._ReadDbToXmlMultiMapping();
        }

    }
}
