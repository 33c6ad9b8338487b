/*
 * Logs in through frm_LoginComboBox with StandIn.LogIn and checks Mtd's session fields and what
 * the next login dialog shows. A successful login must close with OK, set the user and role, and
 * be remembered by name only. Wrong password and unknown user must each give exactly one message
 * and leave Mtd.UserName empty.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using UserAuthority.BLL;
using UserAuthority.Common;
using UserAuthority.FormsStyle2;
using UserAuthority.Model;
using Xunit;
using static UserAuthority.Tests.StandIn;

namespace UserAuthority.Tests
{
    [Collection("db")]
    public class LoginTests
    {
        [Fact]
        public void SeededUserLogsInAndHisNameIsRemembered()
        {
            // This user has no role mapping but is still expected in the name list below.
            new B_User().AddUser(new UserModel { UserName = "unmapped-user", Password = Mtd.md5("a"), IsValid = 1 });
            var frm = new frm_LoginComboBox();
            Assert.Empty(LogIn(frm, "level-1", "1234"));

            // LogIn presses OK itself, so OK here shows the form accepted the credentials.
            Assert.Equal(DialogResult.OK, frm.DialogResult);
            Assert.Equal("level-1", Mtd.UserName);
            Assert.Equal("level-1", Mtd.UserGroupNo);
            // These start values are the opposite of what is asserted, so the asserts fail if the
            // lambda never ran.
            string remembered = null;
            bool passwordBoxTicked = true;
            string[] listed = null;
            Use(new frm_LoginComboBox(), f =>
            {
                var names = Find<ComboBox>(f, "cbUserName");
                remembered = names.Text;
                // The combo box is data-bound, so each item is a DataRowView and the name is read
                // from its UserName column.
                listed = names.Items.Cast<DataRowView>().Select(r => (string)r["UserName"]).ToArray();
                passwordBoxTicked = Find<CheckBox>(f, "chkRememberPassword").Checked;
            });
            Assert.Equal("level-1", remembered);
            Assert.False(passwordBoxTicked);
            Assert.Contains("level-2", listed);
            Assert.Contains("unmapped-user", listed);
            // LanteBex is seeded (see DatabaseTests) yet must not be offered in the list.
            Assert.DoesNotContain("LanteBex", listed);
        }

        [Fact]
        public void WrongPasswordAndUnknownUserAreRefused()
        {
            var frm = new frm_LoginComboBox();
            Assert.Equal(new[] { "无效密码！" }, LogIn(frm, "level-1", "wrong"));
            // LogIn clears Mtd.UserName before showing the form, so an empty value means the
            // failed attempt set nothing.
            Assert.Equal(string.Empty, Mtd.UserName);
            Assert.NotEqual(DialogResult.OK, frm.DialogResult);

            Assert.Equal(new[] { "用户名不存在！" }, LogIn(new frm_LoginComboBox(), "nobody", "1234"));
            Assert.Equal(string.Empty, Mtd.UserName);
        }
    }
}
