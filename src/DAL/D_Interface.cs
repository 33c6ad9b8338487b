/*
 * Builds a WPF menu tree from menu rows, taken either from an in-memory table or from t_SYS_Menu,
 * and switches item visibility and enabled state as users log in and out. GenerateMenu stores the
 * root in Mtd.mRootWPF, and every later walk (GetMenu, SetAuthorityWPFMenu, SaLoginResetMenu,
 * Logout) reads it from there, so GenerateMenu has to run first. Items that carry a pipe-separated
 * Tag send its split fields to menu_click_deleg_event when clicked. Login and Logout update the
 * identity in Mtd, reapply permissions and the visibility of menus that only 'sa' has, and then
 * raise the static FormAuthCheck or FormAuthInit events. CheckAuth answers single permission
 * questions with its own query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using UserAuthority.Common;
using UserAuthority.dbHelper;
using System.Configuration;

namespace UserAuthority.DAL
{
    public class D_Interface:D_Common
    {
        /// <summary>
        /// For menu clicks the array holds the item's Tag split on '|'; the static events are
        /// raised with null.
        /// </summary>
        public delegate void DelegEvent(string[] Parameter);

        /// <summary>
        /// Per instance: only handlers added to the instance whose GenerateMenu wired menu_Click
        /// onto the items are called.
        /// </summary>
        private DelegEvent _menuClickDelegEvent;

        public event DelegEvent menu_click_deleg_event
        {
            add
            {
                _menuClickDelegEvent += value;
            }
            remove
            {
                _menuClickDelegEvent -= value;
            }

        }

        /// <summary>
        /// Static, so handlers added through any instance are reached; invoked with null at the end
        /// of Logout.
        /// </summary>
        private static DelegEvent _formAuthInit;

        public static event DelegEvent FormAuthInit
        {
            add
            {
                _formAuthInit += value;
            }
            remove
            {
                _formAuthInit -= value;
            }

        }

        /// <summary>
        /// Static; invoked with null after a successful login has refreshed menu permissions and
        /// visibility.
        /// </summary>
        private static DelegEvent _formAuthCheck;

        public static event DelegEvent FormAuthCheck
        {
            add
            {
                _formAuthCheck += value;
            }
            remove
            {
                _formAuthCheck -= value;
            }

        }

        /// <summary>
        /// Returns valid rows except MenuType 4, ordered by Sort, from Mtd.dtMenu when Mtd.UseXml
        /// is set or from t_SYS_Menu otherwise; both paths use the same filter and order, so
        /// LoadSubMenu adds siblings in Sort order.
        /// </summary>
        private DataTable GetAllMenu()
        {
            try
            {
                if (Mtd.UseXml)
                {
                    DataView dv = new DataView(Mtd.dtMenu);
                    dv.RowFilter = "IsValid = true and MenuType <> 4";
                    dv.Sort = "Sort";
                    return dv.ToTable();
                }
                else
                {
                    StringBuilder strB = new StringBuilder();

                    strB.AppendLine(@"
  select t3.MenuNo,t3.ParentMenuNo,t3.MenuText,t3.MenuType,t3.TargetForm,t3.TargetFormParameter,t3.ClickEventParameter,t3.Sort from t_SYS_Menu t3 
 where t3.IsValid=1 and t3.MenuType != 4
 order by t3.Sort
");

                    return new DB().ExecuteDataTable(strB.ToString());
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Selects menu-level grants (AuthNo null) held by group 'sa' and by no other group.
        /// Example: if M050 has rows for 'sa' and for 'ops' it is excluded; with only an 'sa' row
        /// it is returned.
        /// </summary>
        private DataTable GetMenuSa()
        {
            StringBuilder strB = new StringBuilder();

            strB.AppendLine(@"
            select MenuNo from t_SYS_UserGroupAuthority where UserGroupNo='sa' and AuthNo is null and MenuNo not in (
select MenuNo from t_SYS_UserGroupAuthority where UserGroupNo != 'sa' and AuthNo is null group by MenuNo) 
");
            DB db = new DB();
            return db.ExecuteDataTable(strB.ToString());
        }

        /// <summary>
        /// Flattens the MenuNo column into a list; a null table gives an empty list.
        /// </summary>
        private List<string> GetMenuSaList()
        {
            DataTable dtMenuSa = GetMenuSa();
            List<string> strList = new List<string>();
            if (dtMenuSa != null)
            {
                foreach (DataRow dr in dtMenuSa.Rows)
                {
                    strList.Add(dr["MenuNo"].ToString());
                }
            }
            return strList;
        }

        /// <summary>
        /// 生成菜单
        /// </summary>
        /// <param name="mRoot"></param>
        public void GenerateMenu(ref Menu mRoot)
        {
            try
            {
                if (mRoot == null)
                {
                    MessageBox.Show("mroot is null");
                    return;
                }
                // Stored before the data check, so the root stays registered for later walks even
                // when no menu rows load.
                Mtd.mRootWPF = mRoot;
                DataTable dtMenu = GetAllMenu();
                if (dtMenu == null || dtMenu.Rows.Count < 1)
                {
                    MessageBox.Show("dtmenu is null");
                    return;
                }

                List<string> mSaList = GetMenuSaList();

                MenuItem miTop = null;
                // "0" is the ParentMenuNo of top-level rows; miTop is only a placeholder, because
                // the recursion passes each created item as the parent for its own children.
                LoadSubMenu(ref mRoot, ref miTop, "0", dtMenu, mSaList);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Recursive: top-level rows go straight into the Menu and deeper rows into topMenu, then
        /// each new item becomes the parent of its children. All levels filter the same pDtMenu,
        /// and a branch ends when a MenuNo has no child rows.
        /// </summary>
        private void LoadSubMenu(ref Menu mRoot, ref MenuItem topMenu, string inFatherId, DataTable pDtMenu,List<string> pMenuSa)
        {
            DataView dv = new DataView(pDtMenu);
            dv.RowFilter = "ParentMenuNo='" + inFatherId + "'";

            foreach (DataRowView dr in dv)
            {
                MenuItem mySubMenu = new MenuItem();
                mySubMenu.Name = dr["MenuNo"].ToString();
                mySubMenu.Header = dr["MenuText"].ToString();

                // Top-level items get no Tag and no Click handler, so they only open their
                // submenus.
                if (inFatherId == "0")
                {
                    mRoot.Items.Add(mySubMenu);
                }
                else
                {
                    // Type "0" items are added with no Tag or handler. Types 1 to 3 get a Tag
                    // whose first field is the type and whose last field is the MenuNo. Example:
                    // type 2 with TargetForm F, TargetFormParameter P and MenuNo M100 gives
                    // "2|F|P|M100".
                    if (dr["MenuType"].ToString().Trim() != "0")
                    {
                        if (dr["MenuType"].ToString().Trim() == "1")
                        {
                            mySubMenu.Tag = "1|" + dr["TargetForm"] + "|" + dr["MenuNo"].ToString();
                        }
                        else if (dr["MenuType"].ToString().Trim() == "2")
                        {
                            mySubMenu.Tag = "2|" + dr["TargetForm"].ToString() + "|" + dr["TargetFormParameter"].ToString()+ "|" + dr["MenuNo"].ToString();
                        }
                        else if (dr["MenuType"].ToString().Trim() == "3")
                        {
                            mySubMenu.Tag = "3|" + dr["ClickEventParameter"].ToString()+ "|" + dr["MenuNo"].ToString();
                            // The language entry whose parameter equals the current Mtd.Language
                            // starts checked.
                            if (dr["ClickEventParameter"].ToString().Trim() == Mtd.Language)
                            {
                                mySubMenu.IsChecked = true;
                            }
                        }
                        // Other type values still get the handler but no Tag, and menu_Click
                        // ignores a null Tag.
                        mySubMenu.Click += new RoutedEventHandler(menu_Click);
                    }
                     topMenu.Items.Add(mySubMenu);
                }

                // Menus that only 'sa' holds start collapsed; SaLoginResetMenu later shows them
                // for the demoadmin user.
                if (pMenuSa.IndexOf(dr["MenuNo"].ToString()) >= 0)
                {
                    mySubMenu.Visibility = Visibility.Collapsed;
                }


                LoadSubMenu(ref mRoot, ref mySubMenu, dr["MenuNo"].ToString(), pDtMenu,pMenuSa);

            }
        }

        /// <summary>
        /// Reapplies the 'sa'-only visibility on the stored menu; returns early if no menu was
        /// generated or no such menus exist.
        /// </summary>
        private void SaLoginResetMenu()
        {
            try
            {
                if (Mtd.mRootWPF == null)
                {
                    return;
                }
                List<string> mSaList = GetMenuSaList();
                if (mSaList.Count < 1)
                {
                    return;
                }
                foreach (MenuItem mi in Mtd.mRootWPF.Items)
                {
                    _SaLoginResetMenu(mi, mSaList);
                }
            }
            catch
            {
                throw;
            }
        }

        private void _SaLoginResetMenu(MenuItem pMi,List<string> pMenuSa)
        {
            try
            {
                // Matches on MenuItem.Name, which LoadSubMenu set to MenuNo. Only the user name
                // demoadmin (trimmed, any case) sees these items; everyone else gets them
                // collapsed, and so does an empty name after Logout.
                if (pMenuSa.IndexOf(pMi.Name) >= 0)
                {
                    if (Mtd.UserName.ToLower().Trim() == "demoadmin")
                    {
                        pMi.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        pMi.Visibility = Visibility.Collapsed;
                    }
                }
                // The foreach casts each child to MenuItem, which holds for trees built by
                // LoadSubMenu.
                foreach (MenuItem mi in pMi.Items)
                {
                    _SaLoginResetMenu(mi, pMenuSa);
                }
            }
            catch
            {
                throw;
            }
        }



        /// <summary>
        /// Example: Tag "1|F|M100" reaches subscribers as ["1","F","M100"]. A click on an item with
        /// no Tag, or with no subscribers, does nothing.
        /// </summary>
        private void menu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mItem = sender as MenuItem;

                if (mItem != null && mItem.Tag != null)
                {
                    string[] Parms = mItem.Tag.ToString().Split('|');
                    if (_menuClickDelegEvent != null)
                        _menuClickDelegEvent(Parms);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 菜单语言选择
        /// </summary>
        /// <param name="mRoot"></param>
        public void MenuSetLanguage(ref Menu mRoot)
        {
            // Walks every top-level item so that headers and language checks in the whole tree are
            // refreshed.
            foreach (MenuItem mi in mRoot.Items)
            {
                MenuSetLan(mi);
            }
        }

        private void MenuSetLan(MenuItem mi)
        {
            // A resource keyed by the item's Name (its MenuNo) replaces the header when it exists;
            // otherwise the text loaded from the menu table stays.
            mi.Header = Application.Current.TryFindResource(mi.Name) == null ? mi.Header : Application.Current.TryFindResource(mi.Name).ToString();

            foreach (MenuItem mi1 in mi.Items)
            {
                MenuSetLan(mi1);
            }

            if (mi.Tag != null)
            {
                string[] Parms = mi.Tag.ToString().Split('|');
                if (Parms != null && Parms.Length > 1)
                {
                    // For type 3 items Parms[1] is ClickEventParameter. The entry matching
                    // Mtd.Language (case-insensitive) becomes the only checked item among its
                    // siblings.
                    if (Parms[0].Trim() == "3")
                    {
                        if (Parms[1].Trim().ToLower() == Mtd.Language.Trim().ToLower())
                        {
                            // For a top-level item the parent is the Menu, so the cast gives null
                            // and no siblings are cleared.
                            MenuItem miParent = mi.Parent as MenuItem;
                            if (miParent != null)
                            {
                                foreach (MenuItem miP1 in miParent.Items)
                                {
                                    miP1.IsChecked = false;
                                }
                            }
                            mi.IsChecked = true;
                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 获取菜单
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <returns></returns>
        public MenuItem GetMenu(string pMenuNo)
        {
            // Depth-first search by Name across the stored tree; the first match in tree order is
            // returned, and null comes back when no menu is stored or nothing matches.
            try
            {
                MenuItem result = null;
                if (Mtd.mRootWPF == null)
                {
                    return result;
                }
                MenuItem miTarget = null;
                foreach (MenuItem mie in Mtd.mRootWPF.Items)
                {
                    miTarget = GetMenuRecursion(pMenuNo, mie);
                    if (miTarget != null)
                    {
                        return miTarget;
                    }
                }
                return result;
            }
            catch
            {
                throw;
            }
        }

        private MenuItem GetMenuRecursion(string pMenuNo, MenuItem pMi)
        {
            try
            {
                if (pMi.Name == pMenuNo)
                {
                    return pMi;
                }
                else
                {
                    MenuItem result = null;
                    MenuItem miTarget = null;
                    foreach (MenuItem mie in pMi.Items)
                    {
                        miTarget = GetMenuRecursion(pMenuNo, mie);
                        if (miTarget != null)
                        {
                            return miTarget;
                        }
                    }
                    return result;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 刷新菜单权限
        /// </summary>
        public void SetAuthorityWPFMenu()
        {
            // Enables each item whose MenuNo appears in D_Auth.GetAuthorityMenu's table and
            // disables the rest, walking the tree stored by GenerateMenu.
            try
            {
                D_Auth d_Auth = new D_Auth();
                DataTable dtAuth = d_Auth.GetAuthorityMenu();

                foreach (MenuItem mie in Mtd.mRootWPF.Items)
                {
                    _SetMenuAuthDefaultRecursion(mie, dtAuth);
                }
            }
            catch
            {
                throw;
            }  
        }

        /// <summary>
        /// 门禁验证菜单
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <param name="pAuthNo"></param>
        /// <returns></returns>
        public bool CheckAuth(string pMenuNo, string pAuthNo)
        {
            try
            {
                // Logout sets UserGroupNo to empty, so after logout every check returns false
                // without a query.
                if (string.IsNullOrWhiteSpace(Mtd.UserGroupNo))
                {
                    return false;
                }
                StringBuilder strB = new StringBuilder();

                // The query needs two grants among the user's valid groups: a row for (MenuNo,
                // AuthNo) and a menu-level row with the same MenuNo and AuthNo null, possibly in
                // different groups. Example: M100/A1 passes only if both (M100, A1) and (M100,
                // null) exist. Null inputs become empty strings and single quotes are doubled
                // before formatting.
                strB.AppendFormat(@"
/*
select id from t_SYS_UserGroupAuthority 
where UserGroupNo in (
    select t1.UserGroupNo from t_SYS_UserGroupMapping t1
        left join t_SYS_UserGroup t2
        on t1.UserGroupNo = t2.UserGroupNo
        where t1.UserName='{0}' and t2.IsValid=1
) and MenuNo='{1}' and AuthNo='{2}'
*/
select id from t_SYS_UserGroupAuthority 
where UserGroupNo in (
    select t1.UserGroupNo from t_SYS_UserGroupMapping t1
        left join t_SYS_UserGroup t2
        on t1.UserGroupNo = t2.UserGroupNo
        where t1.UserName='{0}' and t2.IsValid=1
) and MenuNo='{1}' and AuthNo='{2}' and MenuNo in (
select MenuNo from t_SYS_UserGroupAuthority where UserGroupNo in (
	select t1.UserGroupNo from t_SYS_UserGroupMapping t1
        left join t_SYS_UserGroup t2
        on t1.UserGroupNo = t2.UserGroupNo
        where t1.UserName='{0}' and t2.IsValid=1
) and MenuNo='{1}' and AuthNo is null )
", (Mtd.UserName ?? string.Empty).Replace("'", "''"), (pMenuNo ?? string.Empty).Replace("'", "''"), (pAuthNo ?? string.Empty).Replace("'", "''"));
                DB db = new DB();
                DataTable dt = db.ExecuteDataTable(strB.ToString());
                // Any returned row counts as granted.
                if (dt != null && dt.Rows.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 重制菜单
        /// </summary>
        public void Logout()
        {
            try
            {
                // Identity is cleared first, so SaLoginResetMenu below sees an empty user name and
                // collapses the 'sa'-only items.
                Mtd.UserNo = String.Empty;
                Mtd.UserName = String.Empty;
                Mtd.UserNickName = String.Empty;
                Mtd.UserGroupNo = String.Empty;
                // Default permissions come from D_Management.GetGroupAuthDefault; when that table
                // is empty, enabled states stay as they were.
                _SetMenuAuthDefault(Mtd.mRootWPF);
                SaLoginResetMenu();
                // Runs last, so handlers see the menu already in its logged-out state.
                if (_formAuthInit != null)
                {
                    _formAuthInit(null);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 验证菜单权限 MenuNo存在
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <param name="pDtAuth"></param>
        /// <returns></returns>
        private  bool _CheckMenuAuthExists(string pMenuNo, DataTable pDtAuth)
        {
            try
            {
                // Stored MenuNo values are trimmed before comparing, but pMenuNo is not.
                if (string.IsNullOrWhiteSpace(pMenuNo))
                {
                    return false;
                }
                if (pDtAuth == null || pDtAuth.Rows.Count < 1)
                {
                    return false;
                }
                foreach (DataRow dr in pDtAuth.Rows)
                {
                    if (dr["MenuNo"].ToString().Trim() == pMenuNo)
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
        /// 系统的菜单设置递归
        /// </summary>
        /// <param name="mi"></param>
        private  void _SetMenuAuthDefaultRecursion(MenuItem mi, DataTable _dt)
        {
            // Enabled only when the MenuNo is in the table. With the NoAuthForceExit setting "Y",
            // M031 is then forced off and M032 on. Children are judged on their own, so a child
            // can be enabled under a disabled parent.
            mi.IsEnabled = _CheckMenuAuthExists(mi.Name, _dt);
            if (ConfigurationManager.AppSettings["NoAuthForceExit"]!=null && ConfigurationManager.AppSettings["NoAuthForceExit"].ToString().Trim() == "Y")
            {
                if (mi.Name.Trim() == "M031")
                {
                    mi.IsEnabled = false;
                }
                else if(mi.Name.Trim() == "M032")
                {
                    mi.IsEnabled = true;
                }
            }
            
            foreach (MenuItem mie in mi.Items)
            {
                _SetMenuAuthDefaultRecursion(mie, _dt);

            }
        }

        /// <summary>
        /// 刷新菜单权限
        /// </summary>
        private void _SetMenuAuthDefault(Menu mRoot)
        {
            try
            {
                D_Management dsm = new D_Management();
                DataTable dtAuth = dsm.GetGroupAuthDefault();
                if (mRoot == null || dtAuth == null || dtAuth.Rows.Count < 1)
                {
                    return;
                }
                foreach (MenuItem mie in mRoot.Items)
                {
                    _SetMenuAuthDefaultRecursion(mie, dtAuth);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 用户登录，切换菜单权限
        /// </summary>
        public void Login()
        {
            try
            {
                // A modal Windows Forms dialog; its DialogResult is still read after Dispose.
                UserAuthority.FormsStyle2.frm_LoginComboBox frm_login = new UserAuthority.FormsStyle2.frm_LoginComboBox();
                frm_login.ShowDialog();
                frm_login.Dispose();
                // On OK, permissions and 'sa' visibility are refreshed before FormAuthCheck
                // handlers run.
                if (frm_login.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    SetAuthorityWPFMenu();
                    SaLoginResetMenu();
                    if (_formAuthCheck != null)
                    {
                        _formAuthCheck(null);
                    }
                }
                else
                {
                    // With NoAuthForceExit "Y", cancelling while no user is logged in ends the
                    // process with exit code 0; cancelling during an existing session keeps it.
                    if (ConfigurationManager.AppSettings["NoAuthForceExit"] != null && ConfigurationManager.AppSettings["NoAuthForceExit"].ToString().Trim() == "Y")
                    {
                        if (Mtd.UserName.Trim() == "")
                        {
                            Environment.Exit(0);
                        }
                    }
                }

            }
            catch
            {
                throw;
            }
        }

        public void GenerateMenuNew()
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

    }
}
