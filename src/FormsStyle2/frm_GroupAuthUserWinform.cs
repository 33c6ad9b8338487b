/*
 * Lets an operator choose a user group and edit which menus and which per-menu authorities that
 * group holds, shown as two checkbox trees. The left tree is rebuilt from menu data each time the
 * group changes or a menu box is clicked, and its check marks come from the group's granted menus
 * in dtRoleAuthMenu. Selecting a menu node fills the right tree with that menu's authority items,
 * checked from the group's grants in dtRoleAuth. Clicking either kind of checkbox writes the
 * change through B_Management first and then rebuilds the tree from re-read data, so the check
 * marks on screen always reflect stored state rather than the click itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using UserAuthority.BLL;

namespace UserAuthority.FormsStyle2
{
    public class frm_GroupAuthUserWinform : frm_template
    {
        DataTable dtRoles = new DataTable();
        /// <summary>
        /// Menu rows the left tree is built from. It is chosen per login in bindAdvTreeMenu and
        /// read by bindAdvTree.
        /// </summary>
        DataTable dtMenu = new DataTable();
        /// <summary>
        /// Menus already granted to the selected group. IsMenuNoInDtAuth reads it to set each menu
        /// node's check mark.
        /// </summary>
        DataTable dtRoleAuthMenu = new DataTable();
        /// <summary>
        /// Authorities the selected group holds on the selected menu, matched by both AuthNo and
        /// ParentAuthNo.
        /// </summary>
        DataTable dtRoleAuth = new DataTable();
        /// <summary>
        /// Authority items for the selected menu, with columns AuthNo, ParentAuthNo and
        /// DefaultText. _BindAuthTree rebuilds it on every call.
        /// </summary>
        DataTable dtMenuAuth = new DataTable();
        /// <summary>
        /// MenuNo of the menu node to reselect after the left tree is rebuilt. An empty value means
        /// no node is reselected.
        /// </summary>
        string SelectedMenuCode = string.Empty;
        UserAuthority.BLL.B_Menu bm = new UserAuthority.BLL.B_Menu();
        UserAuthority.BLL.B_Auth ba = new UserAuthority.BLL.B_Auth();
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblUserGroup;
        private System.Windows.Forms.ComboBox cbRoles;
        private System.Windows.Forms.TreeView atMenu;
        private System.Windows.Forms.TreeView tvAuth;
        private System.ComponentModel.IContainer components = null;


        public frm_GroupAuthUserWinform()
        {
            InitializeComponent();
        }

        private void frm_GroupAuthUser_Load(object sender, EventArgs e)
        {
            try
            {
                bindCBRoles();

                bindAdvTreeMenu();

                // The handler ignores its sender and e arguments, so passing nulls is allowed.
                // This call clears the selection and the right tree, then rebuilds the menu tree
                // for the group now shown.
                cbRoles_SelectedIndexChanged(null, null);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }
        #region 绑定CB atMenu
        /// <summary>
        /// 绑定CB 1,如果还没登陆就不需要写filter，2.登陆完成后，在权限页面可以是sa powerUser普通用户
        /// 3.在创建角色可以是powerUser普通用户
        /// </summary>
        private void bindCBRoles()
        {
            try
            {
                // The user-name check ignores case and surrounding spaces. Only "superuser" gets
                // the full list from GetUserGroup; every other login gets GetUserGroupNotSa.
                if (Common.Mtd.UserName.ToLower().Trim() == "superuser")
                {
                    cbRoles.DataSource = new B_User().GetUserGroup();
                }
                else
                {
                    cbRoles.DataSource = new B_User().GetUserGroupNotSa();
                }

                cbRoles.DisplayMember = "UserGroupNameText";
                // Other handlers pass SelectedValue.ToString(), which is this UserGroupNo, as the
                // group key.
                cbRoles.ValueMember = "UserGroupNo";
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }



        /// <summary>
        /// 绑定Tree，需要dtRoleAuthMenu.
        /// </summary>
        private void bindAdvTreeMenu()
        {
            try
            {

                if (Common.Mtd.UserName.ToLower().Trim() == "superuser")
                {
                    dtMenu = Common.Mtd.dtMenu;
                }
                else
                {
                    dtMenu = ba.GetLoginRoleAuth("M035");
                }

                // Requires a selected group. Any exception from this block is shown in a message
                // box, and the tree is then left as it was.
                dtRoleAuthMenu = ba.GetRoleAuthMenuByRole(cbRoles.SelectedValue.ToString());

                atMenu.Nodes.Clear();
                bindAdvTree("0", null);
                // The tree is expanded fully so that every check mark is visible at once.
                atMenu.ExpandAll();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// 绑定Tree，需要dtRoleAuthMenu. 递归
        /// </summary>
        /// <param name="pNode"></param>
        private void bindAdvTree(string FatherID, TreeNode pNode)
        {
            // Builds the tree depth-first. For example, rows with ParentMenuNo '0' become roots,
            // and each root's MenuNo becomes the FatherID of the next call. A row whose parent
            // chain never reaches '0' is never shown.
            DataView dv = new DataView(dtMenu);
            dv.RowFilter = "ParentMenuNo='" + FatherID + "'";
            foreach (DataRowView dr in dv)
            {
                TreeNode node = new TreeNode();
                node.Text = dr["MenuText"].ToString();
                node.Tag = dr["MenuNo"].ToString();

                node.Checked = IsMenuNoInDtAuth(node.Tag.ToString());

                if (pNode == null)
                {
                    atMenu.Nodes.Add(node);
                }
                else
                {
                    pNode.Nodes.Add(node);
                }

                if (Common.Mtd.ArrHideMenu != null && Common.Mtd.ArrHideMenu.Count > 0)
                {
                    // A hidden menu is added and then removed at once. The recursion below still
                    // runs on the detached node, so its whole subtree stays out of the tree as
                    // well.
                    int i = Common.Mtd.ArrHideMenu.IndexOf(node.Tag);
                    if (i > -1)
                    {
                        //菜单权限管理里面不能对隐藏菜单进行设置
                        if (pNode == null)
                        {
                            atMenu.Nodes.Remove(node);
                        }
                        else
                        {
                            pNode.Nodes.Remove(node);
                        }
                    }
                }


                // In WinForms, setting SelectedNode raises AfterSelect. Reselecting the remembered
                // menu here therefore reloads the right tree through atMenu_AfterSelect.
                if (dr["MenuNo"].ToString() == SelectedMenuCode) atMenu.SelectedNode = node;
                bindAdvTree(dr["MenuNo"].ToString(), node);
            }
        }

        /// <summary>
        /// 判断MenuNo是否出现在dtRoleAuthMenu表里
        /// </summary>
        /// <param name="MenuNo"></param>
        /// <returns></returns>
        private bool IsMenuNoInDtAuth(string MenuNo)
        {
            try
            {
                // A null or empty grant table means nothing is checked. Otherwise this is a linear
                // scan that compares trimmed MenuNo values.
                if (dtRoleAuthMenu == null || dtRoleAuthMenu.Rows.Count < 1)
                {
                    return false;
                }
                foreach (DataRow dr in dtRoleAuthMenu.Rows)
                {
                    if (dr["MenuNo"].ToString().Trim() == MenuNo.Trim())
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                throw;
            }
        }

        #endregion
        /// <summary>
        ///通过登陆账号user所在的用户组，对应的有admin,powerUser普通用户来显示权限。
        /// </summary>
        private void cbRoles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(cbRoles.Text)) return;
            SelectedMenuCode = string.Empty;
            tvAuth.Nodes.Clear();
            bindAdvTreeMenu();

        }

        private void atMenu_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                // Checked here is the state before the click. A node that was checked passes 2 and
                // clears the selection and the right tree; an unchecked node passes 1.
                if (e.Node.Checked)
                {
                    new UserAuthority.BLL.B_Management().UpdateGroupMenu(cbRoles.SelectedValue.ToString(), e.Node.Tag.ToString(), 2);
                    SelectedMenuCode = string.Empty;
                    tvAuth.Nodes.Clear();
                    bindAdvTreeMenu();
                }
                else
                {
                    new UserAuthority.BLL.B_Management().UpdateGroupMenu(cbRoles.SelectedValue.ToString(), e.Node.Tag.ToString(), 1);
                    // The node is remembered so that the rebuild below reselects it. That
                    // reselection shows its authority tree straight away.
                    SelectedMenuCode = e.Node.Tag.ToString();
                    bindAdvTreeMenu();
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }



        /// <summary>
        /// 权限树
        /// </summary>
        /// <param name="Node">菜单树当前选择的节点</param>
        private void _BindAuthTree(TreeNode Node)
        {
            DataTable dt = Common.Mtd.dtAuthority;//权限管理表
            DataTable dtM = Common.Mtd.dtMenuAuth;//菜单权限表
            dtMenuAuth = new DataTable();
            dtMenuAuth.Columns.Add("AuthNo");
            dtMenuAuth.Columns.Add("ParentAuthNo");
            dtMenuAuth.Columns.Add("DefaultText");
            // Joins menu-to-authority mappings with authority definitions on AuthNo to get display
            // text. Only the mapping side is trimmed before comparing, and only rows for this
            // node's MenuNo are kept.
            var result = from m in dtM.AsEnumerable()
                         join a in dt.AsEnumerable()
                            on m.Field<string>("AuthNo").Trim() equals a.Field<string>("AuthNo")
                         where
                            m.Field<string>("MenuNo").Trim() == Node.Tag.ToString().Trim()
                         select new
                         {
                             AuthNo = m.Field<string>("AuthNo"),
                             ParentAuthNo = m.Field<string>("ParentAuthNo"),
                             DefaultText = a.Field<string>("DefaultText")
                         };
            result.ToList().ForEach(q =>
            {
                dtMenuAuth.Rows.Add(q.AuthNo, q.ParentAuthNo, q.DefaultText);
            });


            // Loads the group's grants for this menu only. dtRoleAuth therefore always pairs with
            // the dtMenuAuth built above.
            dtRoleAuth = ba.GetRoleAuthByRole(cbRoles.SelectedValue.ToString(), Node.Tag.ToString());


            tvAuth.Nodes.Clear();
            bindAuthTree("0", null);
            tvAuth.ExpandAll();
        }

        /// <summary>
        /// 判断AuthNo是否出现在dtMenuAuth表里(roleAuth表里)
        /// </summary>
        /// <param name="MenuNo"></param>
        /// <returns></returns>
        private bool IsAuthNoInDtAuth(string AuthNo, string ParentAuthNo)
        {
            try
            {
                if (dtRoleAuth == null || dtRoleAuth.Rows.Count < 1)
                {
                    return false;
                }
                foreach (DataRow dr in dtRoleAuth.Rows)
                {
                    // Both AuthNo and ParentAuthNo must match. This lets the same AuthNo under two
                    // different parents be granted or checked on its own.
                    if (dr["AuthNo"].ToString().Trim() == AuthNo.Trim() && dr["ParentAuthNo"].ToString().Trim() == ParentAuthNo.Trim())
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 绑定权限Ｔree，需要dtMenuAuth
        /// </summary>
        /// <param name="pNode"></param>
        private void bindAuthTree(string FatherID, TreeNode pNode)
        {
            // Uses the same recursive pattern as bindAdvTree, keyed by ParentAuthNo, with root
            // items under '0'.
            DataView dv = new DataView(dtMenuAuth);
            dv.RowFilter = "ParentAuthNo='" + FatherID + "'";

            foreach (DataRowView dr in dv)
            {
                TreeNode node = new TreeNode();
                node.Text = dr["DefaultText"].ToString();
                node.Tag = dr["AuthNo"].ToString();

                node.Checked = IsAuthNoInDtAuth(node.Tag.ToString(), dr["ParentAuthNo"].ToString());

                if (pNode == null)
                {
                    tvAuth.Nodes.Add(node);
                }
                else
                {
                    pNode.Nodes.Add(node);
                }

                bindAuthTree(dr["AuthNo"].ToString(), node);
            }

        }

        private void atMenu_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node == null) return;
            try
            {
                _BindAuthTree(e.Node);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        private void tvAuth_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            try
            {

                // A top-level authority gets '0' as its parent. This is the same root key
                // bindAuthTree uses, so the saved pair lines up with what IsAuthNoInDtAuth later
                // compares.
                string parentAuthNo = "0";
                if (e.Node.Parent != null && e.Node.Parent.Tag != null && e.Node.Parent.Tag.ToString().Trim() != "")
                {
                    parentAuthNo = e.Node.Parent.Tag.ToString().Trim();
                }

                if (e.Node.Checked)
                {
                    // As with menus, 2 is passed when the box was checked before the click and 1
                    // when it was not. The value is written for the menu currently selected in the
                    // left tree.
                    new UserAuthority.BLL.B_Management().UpdateGroupAuth(cbRoles.SelectedValue.ToString(), atMenu.SelectedNode.Tag.ToString(), e.Node.Tag.ToString(), 2, parentAuthNo);
                }
                else
                {
                    new UserAuthority.BLL.B_Management().UpdateGroupAuth(cbRoles.SelectedValue.ToString(), atMenu.SelectedNode.Tag.ToString(), e.Node.Tag.ToString(), 1, parentAuthNo);
                }

                // Rebuilding reloads the grants, so the tree shows the stored result of the
                // update.
                _BindAuthTree(atMenu.SelectedNode);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a split view. The left side holds the group combo above the menu tree, and the
        /// right side holds the authority tree. Load is wired here, after the base constructor has
        /// already added its own Load handler, so translation runs before frm_GroupAuthUser_Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.atMenu = new System.Windows.Forms.TreeView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lblUserGroup = new System.Windows.Forms.Label();
            this.cbRoles = new System.Windows.Forms.ComboBox();
            this.tvAuth = new System.Windows.Forms.TreeView();
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.atMenu);
            this.splitContainer1.Panel1.Controls.Add(this.panel1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tvAuth);
            this.splitContainer1.Size = new System.Drawing.Size(683, 708);
            this.splitContainer1.SplitterDistance = 321;
            this.splitContainer1.TabIndex = 1;
            // 
            // atMenu
            // 
            this.atMenu.CheckBoxes = true;
            this.atMenu.Dock = System.Windows.Forms.DockStyle.Fill;
            this.atMenu.Location = new System.Drawing.Point(0, 47);
            this.atMenu.Name = "atMenu";
            this.atMenu.Size = new System.Drawing.Size(321, 661);
            this.atMenu.TabIndex = 1;
            this.atMenu.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.atMenu_BeforeCheck);
            this.atMenu.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.atMenu_AfterSelect);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblUserGroup);
            this.panel1.Controls.Add(this.cbRoles);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(321, 47);
            this.panel1.TabIndex = 0;
            // 
            // lblUserGroup
            // 
            this.lblUserGroup.Location = new System.Drawing.Point(3, 18);
            this.lblUserGroup.Name = "lblUserGroup";
            this.lblUserGroup.Size = new System.Drawing.Size(119, 12);
            this.lblUserGroup.TabIndex = 1;
            this.lblUserGroup.Text = "用户组";
            this.lblUserGroup.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cbRoles
            // 
            this.cbRoles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbRoles.FormattingEnabled = true;
            this.cbRoles.Location = new System.Drawing.Point(125, 14);
            this.cbRoles.Name = "cbRoles";
            this.cbRoles.Size = new System.Drawing.Size(121, 20);
            this.cbRoles.TabIndex = 0;
            this.cbRoles.SelectedIndexChanged += new System.EventHandler(this.cbRoles_SelectedIndexChanged);
            // 
            // tvAuth
            // 
            this.tvAuth.CheckBoxes = true;
            this.tvAuth.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvAuth.Location = new System.Drawing.Point(0, 0);
            this.tvAuth.Name = "tvAuth";
            this.tvAuth.Size = new System.Drawing.Size(358, 708);
            this.tvAuth.TabIndex = 1;
            this.tvAuth.BeforeCheck += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvAuth_BeforeCheck);
            // 
            // frm_GroupAuthUserWinform
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(683, 708);
            this.Controls.Add(this.splitContainer1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "frm_GroupAuthUserWinform";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "用户组权限管理";
            this.Load += new System.EventHandler(this.frm_GroupAuthUser_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dtLang)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }


    }
}
