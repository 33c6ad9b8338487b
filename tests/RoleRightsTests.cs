/*
 * Logs in a user mapped to sa and edits another role's menus and rights in
 * frm_GroupAuthUserWinform. Node searches a tree depth-first by Tag. The test ticks and unticks
 * menu nodes, selects a menu so its rights tree fills, and ticks one right. B_Auth must then read
 * back those changes once the form has closed.
 */
using System.Collections.Generic;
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
    public class RoleRightsTests
    {
        /// <summary>
        /// Depth-first search: a node is matched before its children, and those children before its
        /// next sibling. It returns null when no Tag matches. Tags must be strings or null, or the
        /// cast throws.
        /// </summary>
        static TreeNode Node(TreeNodeCollection nodes, string tag)
        {
            foreach (TreeNode n in nodes)
            {
                if ((string)n.Tag == tag) return n;
                TreeNode found = Node(n.Nodes, tag);
                if (found != null) return found;
            }
            return null;
        }

        [Fact]
        public void SuperuserGrantsAndTakesMenusAndRightsOfARole()
        {
            var users = new B_User();
            users.AddUser(new UserModel { UserName = "superuser", Password = Mtd.md5("su"), IsValid = 1 });
            // The mapping to sa is made before logging in, so the session's role is sa when the
            // form opens.
            users.AddUserGroupMapping("superuser", "sa");
            Assert.Empty(LogIn(new frm_LoginComboBox(), "superuser", "su"));
            users.AddGroup(new UserGroupModel { GroupNo = "rights-role", GroupNameText = "rights-role", IsValid = 1 });

            // Start values are the opposite of the asserted ones, so a lambda that did not run
            // cannot pass.
            int listed = 0;
            bool heldTicked = false, otherTicked = true;
            string authTree = null;
            var messages = Use(new frm_GroupAuthUserWinform(), f =>
            {
                var roles = Find<ComboBox>(f, "cbRoles");
                var menu = Find<TreeView>(f, "atMenu");
                var auth = Find<TreeView>(f, "tvAuth");
                listed = roles.Items.Count;
                // Selecting by value loads the ticks that rights-role holds.
                roles.SelectedValue = "rights-role";
                heldTicked = Node(menu.Nodes, "M012").Checked;
                otherTicked = Node(menu.Nodes, "M007").Checked;
                Node(menu.Nodes, "M007").Checked = true;
                Node(menu.Nodes, "M012").Checked = false;

                // Selecting a menu node fills tvAuth with that menu's rights, which the next lines
                // read.
                menu.SelectedNode = Node(menu.Nodes, "M007");
                TreeNode a = auth.Nodes[0];
                // Follows the first child at each of three levels, giving the path asserted as
                // "A>D>M".
                authTree = a.Tag + ">" + a.Nodes[0].Tag + ">" + a.Nodes[0].Nodes[0].Tag;
                // Only the middle node is ticked, and the assert below expects exactly "A>D" to be
                // stored for M007.
                a.Nodes[0].Checked = true;
            });

            Assert.Empty(messages);
            // Every role from GetUserGroup, valid or not, must appear in the combo box.
            Assert.Equal(users.GetUserGroup().Rows.Count, listed);
            Assert.True(heldTicked);
            Assert.False(otherTicked);
            Assert.Contains("M007", Menus("rights-role"));
            Assert.DoesNotContain("M012", Menus("rights-role"));
            Assert.Equal("A>D>M", authTree);
            Assert.Equal(new[] { "A>D" }, new B_Auth().GetRoleAuthByRole("rights-role", "M007").Rows.Cast<DataRow>().Select(r => r["ParentAuthNo"] + ">" + r["AuthNo"]).ToArray());
        }
    }
}
