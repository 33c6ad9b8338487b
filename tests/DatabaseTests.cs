/*
 * Checks what the database holds after startup and how the DB helper treats a failing batch. The
 * first test reads the seeded users and roles, the menu rights of level-1, and checks the three
 * XML files under Mtd. The second sends a two-statement batch whose second statement names a
 * missing table. It then checks that the first insert was undone.
 */
using System.Data;
using System.IO;
using System.Linq;
using UserAuthority.BLL;
using UserAuthority.Common;
using Xunit;

namespace UserAuthority.Tests
{
    [Collection("db")]
    public class DatabaseTests
    {
        [Fact]
        public void FirstStartCreatesTablesSeedsAccountsAndWritesXml()
        {
            DataTable users = new B_User().GetUser();

            // Subset is used rather than equality because other tests add users to the same
            // database. The first argument is the larger set, so all four seeded names must be
            // present and extra rows are allowed.
            Assert.Subset(users.Rows.Cast<DataRow>().Select(r => (string)r["UserName"]).ToHashSet(), new[] { "LanteBex", "level-1", "level-2", "level-3" }.ToHashSet());
            Assert.Equal(typeof(bool), users.Columns["IsValid"].DataType);
            Assert.Equal(typeof(System.DateTime), users.Columns["CreateTime"].DataType);
            // DataTable.Select filters on the name, and [0] throws if level-1 is absent.
            Assert.True((bool)users.Select("UserName='level-1'")[0]["IsValid"]);
            DataTable roles = new B_User().GetUserGroup();
            Assert.Subset(roles.Rows.Cast<DataRow>().Select(r => (string)r["UserGroupNo"]).ToHashSet(), new[] { "default", "level-1", "level-2", "level-3", "sa" }.ToHashSet());
            // All three menu and rights XML files must exist, not just one.
            Assert.True(File.Exists(Mtd.xmlFilePathMenu) && File.Exists(Mtd.xmlFilePathAuthority) && File.Exists(Mtd.xmlFilePathMenuAuth));
            Assert.Contains(new B_Auth().GetRoleAuthMenuByRole("level-1").Rows.Cast<DataRow>(), r => (string)r["MenuNo"] == "M007");
        }

        [Fact]
        public void TransactionIsRolledBackWhenOneOfItsStatementsFails()
        {
            var sqlList = new System.Collections.ArrayList
            {
                "insert into t_SYS_UserGroupMapping (UserName, UserGroupNo) values ('in-tran', 'level-1')",
                "insert into t_SYS_NoSuchTable (x) values (1)"
            };

            // ExecuteSqlTran_1 must let the SqlException raised by the second statement escape.
            Assert.Throws<System.Data.SqlClient.SqlException>(() => new UserAuthority.dbHelper.DB().ExecuteSqlTran_1(sqlList));
            // The first insert ran before the failure, so no mapping for "in-tran" shows that it
            // was rolled back.
            Assert.Empty(new B_User().GetUserGroupByUserName("in-tran").Rows);
        }
    }
}
