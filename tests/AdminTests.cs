/*
 * These xUnit tests drive the B_User, B_Management, B_Menu, B_Api and B_Interface classes against
 * the shared database and check what they return afterwards. Each test makes its own users, roles
 * and menus under names of its own. Several tests also lean on roles and menus they do not create,
 * such as level-2, level-3, M034 and M036. Tests set the static Mtd.UserName and Mtd.UserGroupNo
 * before the calls they check and leave them set. Being in the "db" collection keeps these tests
 * from running in parallel with other classes in that collection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using UserAuthority.BLL;
using UserAuthority.Common;
using UserAuthority.Model;
using Xunit;

namespace UserAuthority.Tests
{
    [Collection("db")]
    public class AdminTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so this B_User is shared only within one test.
        /// </summary>
        readonly B_User users = new B_User();

        string Password(string name)
        {
            // DataTable.Select takes the first row with that name; indexing the empty result
            // throws IndexOutOfRangeException when the user is missing.
            return (string)users.GetUser().Select("UserName='" + name + "'")[0]["Password"];
        }

        string[] RolesOf(string name)
        {
            // Each UserGroupNo is cast to string, so a DBNull there would throw
            // InvalidCastException.
            return users.GetUserGroupByUserName(name).Rows.Cast<DataRow>().Select(r => (string)r["UserGroupNo"]).ToArray();
        }

        [Fact]
        public void PasswordIsResetAndChangedOnlyWithTheOldOne()
        {
            users.AddUser(new UserModel { UserName = "pw-user", Password = Mtd.md5("a"), IsValid = 1 });

            Assert.True(users.ResetPassword("pw-user", Mtd.md5("b")));
            // ResetPassword needed no old hash, while ChangePassword with a wrong old hash returns
            // false. The check that follows proves "b" is still stored before the right old hash
            // is used.
            Assert.False(users.ChangePassword("pw-user", Mtd.md5("c"), Mtd.md5("wrong")));
            Assert.Equal(Mtd.md5("b"), Password("pw-user"));
            Assert.True(users.ChangePassword("pw-user", Mtd.md5("c"), Mtd.md5("b")));
            Assert.Equal(Mtd.md5("c"), Password("pw-user"));
        }

        [Fact]
        public void MappingsUsersAndRolesAreAddedAndDeleted()
        {
            users.AddUser(new UserModel { UserName = "map-user", Password = Mtd.md5("a"), IsValid = 1 });
            // The role is set before AddGroup. The check after DeleteGroup then reads level-3's
            // rights on M034 to see that none is named after the deleted role.
            Mtd.UserGroupNo = "level-3";
            users.AddGroup(new UserGroupModel { GroupNo = "gone-role", GroupNameText = "gone-role", IsValid = 1 });
            Assert.True(users.AddUserGroupMapping("map-user", "level-2"));
            Assert.True(users.AddUserGroupMapping("map-user", "gone-role"));
            // Sorting makes the check independent of the order of the rows.
            Assert.Equal(new[] { "gone-role", "level-2" }, RolesOf("map-user").OrderBy(r => r));

            Assert.True(users.DeleteGroupMapping("map-user", "level-2"));
            // Only level-2 is unmapped by name, yet the user ends with no roles, so deleting the
            // role must also remove its mapping.
            Assert.True(users.DeleteGroup("gone-role"));
            Assert.Empty(RolesOf("map-user"));
            Assert.False(users.CheckGroupNoIfExists("gone-role"));
            Assert.Empty(new B_Auth().GetRoleAuthMenuByRole("gone-role").Rows);
            Assert.DoesNotContain(new B_Auth().GetRoleAuthByRole("level-3", "M034").Rows.Cast<DataRow>(), r => (string)r["AuthNo"] == "gone-role");

            Assert.True(users.DeleteUser("map-user"));
            Assert.False(users.CheckUserNameIfExists("map-user"));
            // A second delete of the same user returns false, since no row is left.
            Assert.False(users.DeleteUser("map-user"));
        }

        [Fact]
        public void GetAuthByMenuNoGivesTheLoggedInRolesRightsAsATree()
        {
            var m = new B_Management();
            // The last argument names the parent right, with "0" for none, which is how the tree
            // A, D, M is expected to nest.
            m.UpdateGroupAuth("api-role", "M007", "A", 1, "0");
            m.UpdateGroupAuth("api-role", "M007", "D", 1, "A");
            m.UpdateGroupAuth("api-role", "M007", "M", 1, "D");
            // X belongs to another role, so the single top node proves the result is limited to
            // Mtd.UserGroupNo.
            m.UpdateGroupAuth("other-role", "M007", "X", 1, "0");
            Mtd.UserGroupNo = "api-role";

            List<AuthModel> rights = new B_Api().GetAuthByMenuNo("M007");

            AuthModel a = Assert.Single(rights);
            AuthModel d = Assert.Single(a.ListChildAuth);
            AuthModel mm = Assert.Single(d.ListChildAuth);
            Assert.Equal(new[] { "A", "D", "M" }, new[] { a.AuthNo, d.AuthNo, mm.AuthNo });
            // A leaf's child list is null, not empty.
            Assert.Null(mm.ListChildAuth);
        }

        [Fact]
        public void CheckAuthIsTrueOnlyForARightOfAValidRoleOnAMenuItHolds()
        {
            users.AddUser(new UserModel { UserName = "check-user", Password = Mtd.md5("a"), IsValid = 1 });
            users.AddGroup(new UserGroupModel { GroupNo = "check-role", GroupNameText = "check-role", IsValid = 1 });
            users.AddUserGroupMapping("check-user", "check-role");
            var m = new B_Management();
            m.UpdateGroupMenu("check-role", "M010", 1);
            m.UpdateGroupAuth("check-role", "M010", "A", 1, "0");
            m.UpdateGroupAuth("check-role", "M011", "D", 1, "0");
            Mtd.UserName = "check-user";
            Mtd.UserGroupNo = "check-role";
            var api = new B_Interface();

            Assert.True(api.CheckAuth("M010", "A"));
            // D is granted only on M011, and the role holds no menu M011, so neither D check
            // passes.
            Assert.False(api.CheckAuth("M010", "D"));
            Assert.False(api.CheckAuth("M011", "D"));
            // Marking the role invalid is enough to deny a right it still holds.
            users.UpdateGroup(new UserGroupModel { GroupNo = "check-role", GroupNameText = "check-role", IsValid = 0 });
            Assert.False(api.CheckAuth("M010", "A"));

            // a second valid role that holds the menu too
            users.UpdateGroup(new UserGroupModel { GroupNo = "check-role", GroupNameText = "check-role", IsValid = 1 });
            users.AddGroup(new UserGroupModel { GroupNo = "check-role-2", GroupNameText = "check-role-2", IsValid = 1 });
            users.AddUserGroupMapping("check-user", "check-role-2");
            m.UpdateGroupMenu("check-role-2", "M010", 1);
            Assert.True(api.CheckAuth("M010", "A"));
        }

        [Fact]
        public void AddedMenuAndItsRightAreFoundInTheCatalogue()
        {
            var menus = new B_Menu();
            string no = menus.GetMenuName();
            menus.AddMenus(new MenuModel { MenuName = no, FatherID = "M036", MenuText = "catalogue-menu", SortNo = "M3602", MenuType = "1" });
            // The second number is fetched after the first menu is added; MenuType "3" is expected
            // to be left out of the tree.
            menus.AddMenus(new MenuModel { MenuName = menus.GetMenuName(), FatherID = "M036", MenuText = "hidden-menu", SortNo = "M3603", MenuType = "3" });
            menus.UpdateMenuAuth(no, "A", "0");
            users.AddUser(new UserModel { UserName = "catalogue-user", Password = Mtd.md5("a"), IsValid = 1 });
            users.AddUserGroupMapping("catalogue-user", "level-2");
            new B_Management().UpdateGroupAuth("level-2", no, "A", 1, "0");
            Mtd.UserName = "catalogue-user";

            DataTable tree = menus.GetTreeMenu();
            Assert.Equal(new object[] { no, "M036", "catalogue-menu", "M3602", "1", "1", "1", "1" }, tree.Select("MenuNo='" + no + "'")[0].ItemArray.Take(8));
            Assert.Empty(tree.Select("MenuText='hidden-menu'"));
            // The same single right, A with text 新增 and parent "0", is expected from all three
            // queries.
            Assert.Equal(new object[] { "A", "新增", "0" }, Assert.Single(menus.GetFormAuth(no).Rows.Cast<DataRow>()).ItemArray);
            Assert.Equal(new object[] { "A", "新增", "0" }, Assert.Single(new B_Management().GetAuthNotMenu(no).Rows.Cast<DataRow>()).ItemArray);
            Assert.Equal(new object[] { "A", "新增", "0" }, Assert.Single(new B_Management().GetAuthNotMenuByAuth(no).Rows.Cast<DataRow>()).ItemArray);
        }

        [Fact]
        public void WriteLogAppendsLinesWithTheirTime()
        {
            string log = AppDomain.CurrentDomain.BaseDirectory + "log.txt";
            // File.Delete does not throw when the file is missing, so the log starts empty and
            // exactly two lines are expected.
            File.Delete(log);

            Mtd.WriteLog("first");
            Mtd.WriteLog("second");

            string[] lines = File.ReadAllLines(log);
            Assert.Equal(2, lines.Length);
            Assert.Matches(@"^second \[\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\]$", lines[1]);
        }
    }
}
