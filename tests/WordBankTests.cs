/*
 * Checks the word-bank lookups that give dialogs and messages their texts. Tests that set
 * Mtd.Language restore zh-CN in finally, because the value is static and later tests rely on it.
 * The tests insert rows into t_SYS_WordBank and into the AMMWS_Language database's word and
 * form-mapping tables. They then read the texts through B_WordBank, through a form derived from
 * frm_template, or through D_WordBank_XML after B_WordBank.test has run.
 */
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
                    // OK with an empty account must give the translated refusal rather than save
                    // anything.
                    Find<Button>(f, "btnOK").PerformClick();
                });
                Assert.Equal(new[] { "Please enter the account" }, messages);
            }
            finally
            {
                Mtd.Language = "zh-CN";
            }
            // Captured inside the dialog and asserted after the language is restored, so a failure
            // cannot leave en-US set.
            Assert.Equal(new[] { "Add user", "Account", "OK" }, new[] { title, label, button });
        }

        [Fact]
        public void GetWordsGivesTheGroupInTheCurrentLanguageBySortId()
        {
            DB db = new DB();
            // The row in group Other shares TEST_KG but must not appear. SortID 1 puts G before
            // KG, against insertion order.
            db.ExecuteNonQuery("insert into t_SYS_WordBank (WordGroup, WordCode, SortID, LanguageWordCode) values ('TestUnit', 'KG', '2', 'TEST_KG'), ('TestUnit', 'G', '1', 'TEST_G'), ('Other', 'T', '0', 'TEST_KG')");
            db.ExecuteNonQuery("insert into [AMMWS_Language].[dbo].t_SYS_MultiLanguageWords (WordCode, LanguageCode, LanguageText) values ('TEST_KG', 'en-US', 'kilogram'), ('TEST_KG', 'zh-CN', N'千克'), ('TEST_G', 'en-US', 'gram'), ('TEST_G', 'zh-CN', N'克')");
            Mtd.Language = "en-US";
            try
            {
                DataTable dt = new B_WordBank().GetWords("TestUnit", 4);
                // WordName joins code and text: G with TEST_G in en-US gives "G-gram".
                Assert.Equal(new[] { "G:G-gram", "KG:KG-kilogram" }, dt.Rows.Cast<DataRow>().Select(r => r["WordCode"] + ":" + r["WordName"]).ToArray());
                // no t_SYS_WordBank column for the language, and (tests/App.config) no Language setting: the default language
                Assert.Equal(new[] { "G", "KG" }, new B_WordBank().GetWords("TestUnit", 1).Rows.Cast<DataRow>().Select(r => (string)r["WordCode"]).ToArray());
            }
            finally
            {
                Mtd.Language = "zh-CN";
            }
        }

        /// <summary>A host's dialog on frm_template: a label, and a context menu that starts with a separator.</summary>
        class frm_TestMenu : frm_template
        {
            /// <summary>
            /// Its Name matches the ControlName in the mapping rows inserted by the test.
            /// </summary>
            Label lblTest = new Label { Name = "lblTest", AutoSize = true };
            internal ContextMenuStrip cmsTest = new ContextMenuStrip();

            public frm_TestMenu()
            {
                // The separator comes first, so the named item sits at index 1.
                cmsTest.Items.Add(new ToolStripSeparator());
                cmsTest.Items.Add(new ToolStripMenuItem { Name = "tsmiTest" });
                Controls.Add(lblTest);
                // The form Name must match FormName in t_SYS_FormWordMapping for any text to be
                // applied.
                Name = "frm_TestMenu";
            }
        }

        [Fact]
        public void LabelLineBreaksAndContextMenuItemsAfterASeparatorAreTranslated()
        {
            DB db = new DB();
            db.ExecuteNonQuery("insert into [AMMWS_Language].[dbo].t_SYS_FormWordMapping (FormName, ControlName, WordCode, WeighingType) values ('frm_TestMenu', 'lblTest', 'TEST_LINES', 'W'), ('frm_TestMenu', 'tsmiTest', 'TEST_ITEM', 'W')");
            // The doubled backslashes put a literal backslash-r backslash-n into the stored text.
            // The label is then expected to hold a real line break.
            db.ExecuteNonQuery("insert into [AMMWS_Language].[dbo].t_SYS_MultiLanguageWords (WordCode, LanguageCode, LanguageText) values ('TEST_LINES', 'zh-CN', N'第一行\\r\\n第二行'), ('TEST_ITEM', 'zh-CN', N'复制')");
            var frm = new frm_TestMenu();
            string label = null;

            Assert.Empty(Use(frm, f => label = Find<Label>(f, "lblTest").Text));
            Assert.Equal("第一行\r\n第二行", label);
            // Index 1 is the item after the separator, and it must be translated too.
            Assert.Equal("复制", frm.cmsTest.Items[1].Text);
        }

        [Fact]
        public void XmlFilesWrittenFromTheDatabaseGiveADialogsTexts()
        {
            // This runs before the lookup, which goes through D_WordBank_XML rather than the
            // database.
            new B_WordBank().test();

            DataTable dt = new D_WordBank_XML().GetMultiLanguageWords("frm_UserAUser");
            Assert.Equal("用户账号", dt.Select("ControlName='lblUserName'")[0]["ControlText"]);
            // Message texts share the table with control texts, keyed by a code in ControlName.
            Assert.Equal("请输入登录账号", dt.Select("ControlName='W0657'")[0]["ControlText"]);
        }
    }
}
