/*
 * Drives frm_Init's buttons through StandIn.Use and then checks the database. Click shows a fresh
 * form, presses one named button and returns the texts of the message boxes that opened. Rights
 * flattens a role's rights on one menu into sorted, distinct "parent>auth" strings, so they can be
 * compared with a fixed array. The tests cover factory reset, resetting the form rights of every
 * valid role, and resetting the rights of sa.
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
    public class InitTests
    {
        static System.Collections.Generic.List<string> Click(string button)
        {
            // Use closes the form once the click returns unless the click already set a
            // DialogResult.
            return Use(new frm_Init(), f => Find<Button>(f, button).PerformClick());
        }

        static string[] Rights(string role, string menu)
        {
            // For example, rows (0,A), (A,D) and (D,M) become "0>A", "A>D", "D>M". Repeated rows
            // collapse through Distinct, and ordinal-free OrderBy makes the result independent of
            // row order.
            return new B_Auth().GetRoleAuthByRole(role, menu).Rows.Cast<DataRow>().Select(r => r["ParentAuthNo"] + ">" + r["AuthNo"]).Distinct().OrderBy(x => x).ToArray();
        }

        [Fact]
        public void FactoryResetSeedsTheAccountsAgain()
        {
            // This user exists only so the test can show that the reset removed accounts it did
            // not seed.
            new B_User().AddUser(new UserModel { UserName = "before-reset", Password = Mtd.md5("x"), IsValid = 1 });

            Assert.Equal(new[] { "恢复出厂设置成功" }, Click("btnReset"));

            Assert.False(new B_User().CheckUserNameIfExists("before-reset"));
            // An empty list means no message box opened, so the seeded level-1 password works
            // again after the reset.
            Assert.Empty(LogIn(new frm_LoginComboBox(), "level-1", "1234"));
            Assert.Equal("level-1", Mtd.UserName);
            Assert.Equal(new[] { "0>A", "A>D", "D>M" }, Rights("level-1", "M007"));
        }

        [Fact]
        public void ResetFormRightsGivesEveryValidRoleTheFlaggedRightsAfterTheDataIsReadBack()
        {
            Mtd.UserGroupNo = "level-3";
            Assert.True(new B_User().AddGroup(new UserGroupModel { GroupNo = "init-role", GroupNameText = "init-role", IsValid = 1 }));
            Mtd.IsAppStarted = false;   // the next start reads MenuAuth.xml back
            // The instance is thrown away; only the construction matters here.
            new B_Auth();

            Assert.Equal(new[] { "重设成功" }, Click("btnResetAllRoleHaveMenuAuth"));

            // Only rows with IsValid true are checked, so init-role is included and disabled roles
            // are skipped.
            foreach (DataRow role in new B_User().GetUserGroup().Rows.Cast<DataRow>().Where(r => (bool)r["IsValid"]))
            {
                Assert.Equal(new[] { "0>A", "A>D", "D>M" }, Rights((string)role["UserGroupNo"], "M043"));
            }
        }

        [Fact]
        public void ResetSaRightsGivesSaEveryMenuAndMenuRight()
        {
            // sa starts with no rights at all, so everything asserted below must come from the
            // reset.
            new UserAuthority.dbHelper.DB().ExecuteNonQuery("delete from t_SYS_UserGroupAuthority where UserGroupNo = 'sa'");

            Assert.Equal(new[] { "重设sa权限成功" }, Click("btnResetSaAuth"));

            var menus = new B_Auth().GetRoleAuthMenuByRole("sa").Rows.Cast<DataRow>().Select(r => (string)r["MenuNo"]);
            // sa's menus must equal the distinct menu numbers in Mtd.dtMenu, compared after
            // sorting both sides.
            Assert.Equal(Mtd.dtMenu.Rows.Cast<DataRow>().Select(r => (string)r["MenuNo"]).Distinct().OrderBy(m => m), menus.OrderBy(m => m));
            foreach (DataRow dr in Mtd.dtMenuAuth.Rows)
            {
                // Every parent and right pair listed in Mtd.dtMenuAuth must be among sa's rights
                // on that pair's menu.
                Assert.Contains(dr["ParentAuthNo"] + ">" + dr["AuthNo"], Rights("sa", (string)dr["MenuNo"]));
            }
        }
    }
}
