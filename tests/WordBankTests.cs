using System.Data;
using System.Linq;
using System.Windows.Forms;
using UserAuthority.BLL;
using UserAuthority.Common;
using UserAuthority.DAL;
using UserAuthority.dbHelper;
using UserAuthority.FormsStyle2;
using Xunit;
using static UserAuthority.Tests.StandIn;

namespace UserAuthority.Tests
{
    [Collection("db")]
    public class WordBankTests
    {
        [Fact]
        public void DialogTextsAndMessagesComeFromTheWordBankInTheCurrentLanguage()
        {
            string title = null, label = null, button = null;
            Mtd.Language = "en-US";
            try
            {
                var messages = Use(new frm_UserAUser(), f =>
                {
                    title = f.Text;
                    label = Find<Label>(f, "lblUserName").Text;
                    button = Find<Button>(f, "btnOK").Text;
                    Find<Button>(f, "btnOK").PerformClick();
                });
                Assert.Equal(new[] { "Please enter the account" }, messages);
            }
            finally
            {
                Mtd.Language = "zh-CN";
            }
            Assert.Equal(new[] { "Add user", "Account", "OK" }, new[] { title, label, button });
        }

        [Fact]
        public void GetWordsGivesTheGroupInTheCurrentLanguageBySortId()
        {
            DB db = new DB();
            db.ExecuteNonQuery("insert into t_SYS_WordBank (WordGroup, WordCode, SortID, LanguageWordCode) values ('TestUnit', 'KG', '2', 'TEST_KG'), ('TestUnit', 'G', '1', 'TEST_G'), ('Other', 'T', '0', 'TEST_KG')");
            db.ExecuteNonQuery("insert into [AMMWS_Language].[dbo].t_SYS_MultiLanguageWords (WordCode, LanguageCode, LanguageText) values ('TEST_KG', 'en-US', 'kilogram'), ('TEST_KG', 'zh-CN', N'千克'), ('TEST_G', 'en-US', 'gram'), ('TEST_G', 'zh-CN', N'克')");
            Mtd.Language = "en-US";
            try
            {
                DataTable dt = new B_WordBank().GetWords("TestUnit", 4);
                Assert.Equal(new[] { "G:G-gram", "KG:KG-kilogram" }, dt.Rows.Cast<DataRow>().Select(r => r["WordCode"] + ":" + r["WordName"]).ToArray());
            }
            finally
            {
                Mtd.Language = "zh-CN";
            }
        }

        [Fact]
        public void XmlFilesWrittenFromTheDatabaseGiveADialogsTexts()
        {
            new B_WordBank().test();

            DataTable dt = new D_WordBank_XML().GetMultiLanguageWords("frm_UserAUser");
            Assert.Equal("用户账号", dt.Select("ControlName='lblUserName'")[0]["ControlText"]);
            Assert.Equal("请输入登录账号", dt.Select("ControlName='W0657'")[0]["ControlText"]);
        }
    }
}
