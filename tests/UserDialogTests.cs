/*
 * Drives frm_UserAUser and frm_UserAGroup by filling their text boxes and pressing OK, then reads
 * the stored rows back. SaveUser and SaveRole subscribe to the form's completion event before
 * showing it, so the saved list records what each form reported as saved. Both return the message
 * texts. The tests check adding and editing, that an edit with an empty password keeps the stored
 * hash, that a new role copies the default role's menus, and that empty or duplicate keys are
 * refused with nothing stored or reported.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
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
    public class UserDialogTests
    {
        /// <summary>
        /// The filter is built by concatenation, so the name must not contain a quote.
        /// FirstOrDefault gives null when no user matches.
        /// </summary>
        static DataRow User(string name)
        {
            return new B_User().GetUser().Select("UserName='" + name + "'").FirstOrDefault();
        }

        static List<string> SaveUser(frm_UserAUser frm, string name, string password, string nickName, List<string> saved)
        {
            // The handler receives a sequence of strings and appends all of them to the shared
            // list.
            frm.delegEventCommon += p => saved.AddRange(p);
            return Use(frm, f =>
            {
                Find<TextBox>(f, "txtUserName").Text = name;
                Find<TextBox>(f, "txtPassword").Text = password;
                Find<TextBox>(f, "txtUserNickName").Text = nickName;
                Find<Button>(f, "btnOK").PerformClick();
            });
        }

        [Fact]
        public void NewUserIsStoredWithItsMd5PasswordAndEditingWithoutPasswordKeepsIt()
        {
            var saved = new List<string>();
            Assert.Equal(new[] { "新增成功" }, SaveUser(new frm_UserAUser(), "dialog-user", "secret", "Nick", saved));
            // The password is stored as Mtd.md5 of the typed text, not as plain text.
            Assert.Equal(Mtd.md5("secret"), User("dialog-user")["Password"]);

            var mdl = new UserModel { UserName = "dialog-user", UserNickName = "Nick", IsValid = 1 };
            // An empty password on edit must leave the hash from the add unchanged, as the next
            // assert checks.
            Assert.Equal(new[] { "编辑成功" }, SaveUser(new frm_UserAUser(mdl), "dialog-user", "", "Renamed", saved));
            Assert.Equal(Mtd.md5("secret"), User("dialog-user")["Password"]);
            Assert.Equal("Renamed", User("dialog-user")["UserNickName"]);
            // Each successful save reports the account name once, so two saves give two entries.
            Assert.Equal(new[] { "dialog-user", "dialog-user" }, saved);
        }

        [Fact]
        public void EmptyOrExistingAccountNameIsRefused()
        {
            // Counted first so the final assert shows that neither refused save inserted a row.
            int users = new B_User().GetUser().Rows.Count;
            var saved = new List<string>();
            // A single space counts as empty.
            Assert.Equal(new[] { "请输入登录账号" }, SaveUser(new frm_UserAUser(), " ", "secret", "", saved));
            Assert.Equal(new[] { "登录账号【level-2】已存在，请重新输入" }, SaveUser(new frm_UserAUser(), "level-2", "secret", "", saved));
            Assert.Equal(users, new B_User().GetUser().Rows.Count);
            Assert.Empty(saved);
        }
    }

    [Collection("db")]
    public class RoleDialogTests
    {
        static List<string> SaveRole(frm_UserAGroup frm, string no, string name, List<string> saved)
        {
            // Each role number the form reports through AddComplete is appended.
            frm.AddComplete += saved.Add;
            return Use(frm, f =>
            {
                Find<TextBox>(f, "txtGroupNo").Text = no;
                Find<TextBox>(f, "txtGroupNameText").Text = name;
                Find<Button>(f, "btnOK").PerformClick();
            });
        }

        [Fact]
        public void NewRoleGetsTheDefaultRolesRightsAndTheCurrentRoleManagesIt()
        {
            // The current role, level-3, must get rights naming the new role under menus M034 and
            // M035.
            Mtd.UserGroupNo = "level-3";
            var saved = new List<string>();
            Assert.Equal(new[] { "新增成功" }, SaveRole(new frm_UserAGroup(), "dialog-role", "Dialog role", saved));

            Assert.Equal(new[] { "dialog-role" }, saved);
            Assert.Equal("Dialog role", new B_User().GetUserGroup().Select("UserGroupNo='dialog-role'")[0]["UserGroupNameText"]);
            // Both lists come back sorted from Menus, so this compares the full menu sets.
            Assert.Equal(Menus("default"), Menus("dialog-role"));
            Assert.Contains(new B_Auth().GetRoleAuthByRole("level-3", "M034").Rows.Cast<DataRow>(), r => (string)r["AuthNo"] == "dialog-role");
            Assert.Contains(new B_Auth().GetRoleAuthByRole("level-3", "M035").Rows.Cast<DataRow>(), r => (string)r["AuthNo"] == "dialog-role");
            // The new role must also appear in the authority XML file and the menu-rights XML
            // file, not only in the database.
            Assert.Contains("AuthNo=\"dialog-role\"", File.ReadAllText(Mtd.xmlFilePathAuthority));
            Assert.Contains("AuthNo=\"dialog-role\"", File.ReadAllText(Mtd.xmlFilePathMenuAuth));

            var mdl = new UserGroupModel { GroupNo = "dialog-role", GroupNameText = "Dialog role", IsValid = 1 };
            Assert.Equal(new[] { "编辑成功" }, SaveRole(new frm_UserAGroup(mdl), "dialog-role", "Renamed role", saved));
            Assert.Equal("Renamed role", new B_User().GetUserGroup().Select("UserGroupNo='dialog-role'")[0]["UserGroupNameText"]);
        }

        [Fact]
        public void EmptyNumberEmptyNameAndExistingNumberAreRefused()
        {
            // Counted first so the final assert shows that none of the three refused saves
            // inserted a row.
            int roles = new B_User().GetUserGroup().Rows.Count;
            var saved = new List<string>();
            Assert.Equal(new[] { "请输入角色编号" }, SaveRole(new frm_UserAGroup(), "", "Name", saved));
            // A name of only a space is refused like an empty one.
            Assert.Equal(new[] { "请输入角色名称" }, SaveRole(new frm_UserAGroup(), "role-x", " ", saved));
            Assert.Equal(new[] { "该角色编号已存在，请重新输入" }, SaveRole(new frm_UserAGroup(), "level-1", "Name", saved));
            Assert.Equal(roles, new B_User().GetUserGroup().Rows.Count);
            Assert.Empty(saved);
        }
    }
}
