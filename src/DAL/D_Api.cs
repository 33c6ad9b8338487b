/*
 * Builds a WPF menu tree from the shared menu table in Mtd, then sets each item's enabled and
 * visible state from authority rows in the database, and passes clicks, logins and logouts on to
 * delegate subscribers. GenerateMenu must run first, because it stores the root Menu in
 * Mtd.mRootWPF, which GetMenu, SetAuthorityWPFMenu, Logout and the sa-only pass walk recursively
 * later. Login shows a dialog and, on OK, applies the user's menu grants, then the sa-only
 * visibility rule, then raises FormAuthCheck. Logout clears the user fields in Mtd, applies
 * default group grants, re-runs the sa-only rule and raises FormAuthInit. A click on a non-top
 * item loads that menu's authority tree for the user's group and hands it to MenuClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Windows.Controls;
using System.Windows;
using UserAuthority.dbHelper;
using System.Configuration;
using UserAuthority;
using UserAuthority.Model;
using UserAuthority.FormsStyle2;
using UserAuthority.Common;

namespace UserAuthority.DAL
{
    /// <summary>
    /// The menu root, menu table, language and user fields are read from and written to Mtd through
    /// its type name, so every instance works on the same menu; an instance holds only its DB
    /// helper and its delegates.
    /// </summary>
    public class D_Api : D_Common
    {
        /// <summary>
        /// Runs the SQL text built in GetMenuSa, CheckMenuAuth and GetAuthByMenuNo, each returning
        /// a DataTable.
        /// </summary>
        DB db = new DB();

        /// <summary>
        /// 点击菜单项
        /// </summary>
        public DelegEventMenuClick MenuClick;

        /// <summary>
        /// 菜单点击 用于对象实例化后接收事件
        /// </summary>
        public event DelegEvent menu_click_deleg_event;

        /// <summary>
        /// 窗体权限初始化 静态成员不可以声明为 virtual，
        /// </summary>
        public static event DelegEvent FormAuthInit;

        /// <summary>
        /// 窗体权限校验
        /// </summary>
        public static event DelegEvent FormAuthCheck;

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="pValue"></param>
        /// <returns></returns>
        private static string SqlEscape(string pValue)
        {
            // Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. a'b
            // becomes a''b; null stays null, which String.Format later writes as empty text.
            return pValue == null ? null : pValue.Replace("'", "''");
        }

        /// <summary>
        /// 获取菜单表
        /// </summary>
        /// <returns></returns>
        private DataTable GetAllMenu()
        {
            try
            {
                // A new view over the shared table is used, so the filter and sort below leave
                // Mtd.dtMenu unchanged; ToTable copies the rows in Sort order, and LoadSubMenu
                // keeps that order for siblings.
                DataView dv = new DataView(UserAuthority.Common.Mtd.dtMenu);
                dv.RowFilter = "IsValid = 1 and Type = 1";
                dv.Sort = "Sort";
                return dv.ToTable();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取user sa 菜单
        /// </summary>
        /// <returns></returns>
        private DataTable GetMenuSa()
        {
            StringBuilder sbSql = new StringBuilder();
            // Returns menus that group sa holds at menu level (AuthNo null) and that no other
            // group holds at menu level; e.g. if sa and another group both hold M010 and only sa
            // holds M040, the result is M040 alone.
            sbSql.AppendLine(@"
            select MenuNo from t_SYS_UserGroupAuthority where UserGroupNo='sa' and AuthNo is null and MenuNo not in (
select MenuNo from t_SYS_UserGroupAuthority where UserGroupNo != 'sa' and AuthNo is null group by MenuNo) 
");
            return db.ExecuteDataTable(sbSql.ToString());
        }

        /// <summary>
        /// sa菜单list格式
        /// </summary>
        /// <returns></returns>
        private List<string> GetMenuSaList()
        {
            DataTable dt = GetMenuSa();
            List<string> list = new List<string>();
            // When the query yields no table, an empty list comes back rather than null, so
            // callers can test Count directly.
            if (dt != null)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(dr["MenuNo"].ToString());
                }
            }
            return list;
        }

        /// <summary>
        /// 生成菜单
        /// </summary>
        /// <param name="mRoot">菜单根部</param>
        public void GenerateMenu(ref System.Windows.Controls.Menu mRoot)
        {
            try
            {
                // With no root, a message is shown and nothing is built, and Mtd.mRootWPF keeps
                // its old value.
                if (mRoot == null)
                {
                    System.Windows.MessageBox.Show("mroot is null");
                    return;
                }
                // Stored before the build so that later passes (GetMenu, SetAuthorityWPFMenu,
                // Logout, the sa reset) walk this same root.
                UserAuthority.Common.Mtd.mRootWPF = mRoot;
                DataTable dt = GetAllMenu();
                // If no valid Type 1 rows remain after filtering, the root is left empty.
                if (dt == null || dt.Rows.Count < 1)
                {
                    System.Windows.MessageBox.Show("dtmenu is null");
                    return;
                }
                var lstSa = GetMenuSaList();
                MenuItem topMenu = null;
                // Recursion starts at parent number "0", which marks top-level rows; topMenu
                // starts null because top-level items go onto mRoot rather than onto a parent
                // item.
                LoadSubMenu(ref mRoot, ref topMenu, "0", dt, lstSa);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 递归生成菜单
        /// </summary>
        /// <param name="mRoot">菜单根部</param>
        /// <param name="topMenu">按当前生成的菜单</param>
        /// <param name="inFatherId">在哪个菜单下</param>
        /// <param name="pDtMenu">菜单表</param>
        /// <param name="pMenuSa">sa菜单</param>
        private void LoadSubMenu(ref System.Windows.Controls.Menu mRoot, ref MenuItem topMenu, string inFatherId, DataTable pDtMenu, List<string> pMenuSa)
        {
            try
            {
                DataView dv = new DataView(pDtMenu);
                // Each call handles one level, the rows whose ParentMenuNo equals inFatherId, and
                // the recursive call at the end of the loop builds each child's subtree depth
                // first.
                dv.RowFilter = "ParentMenuNo='" + inFatherId + "'";

                foreach (DataRowView dr in dv)
                {
                    MenuItem newMenu = new MenuItem();
                    // Name holds the menu number, which GetMenu, the authority passes and the
                    // resource lookup in MenuSetLan all match on; Tag packs MenuNo and WordCode,
                    // e.g. MenuNo M024 with WordCode X gives "M024|X".
                    newMenu.Name = dr["MenuNo"].ToString();
                    newMenu.Header = dr["MenuText"].ToString();
                    newMenu.Tag = dr["MenuNo"].ToString() + "|" + dr["WordCode"].ToString();
                    // Visibility starts from IsDefaultDisplay, where only "1" shows the item; any
                    // name listed in Mtd.ArrHideMenu is then collapsed whatever that flag says.
                    if (dr["IsDefaultDisplay"].ToString().Trim() == "1")
                    {
                        newMenu.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        newMenu.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    if (UserAuthority.Common.Mtd.ArrHideMenu != null && UserAuthority.Common.Mtd.ArrHideMenu.Count > 0)
                    {
                        var idx = UserAuthority.Common.Mtd.ArrHideMenu.IndexOf(newMenu.Name);
                        if (idx > -1)
                        {
                            newMenu.Visibility = System.Windows.Visibility.Collapsed;
                        }
                    }
                    // This is only the starting state; SetAuthorityWPFMenu and Logout later
                    // overwrite IsEnabled from authority rows.
                    newMenu.IsEnabled = dr["IsDefaultEnable"].ToString().Trim() == "1";
                    // Top-level rows go straight onto the Menu and get no click handler; deeper
                    // rows are attached to the item built one level up and do get menu_Click.
                    if (inFatherId == "0")
                    {
                        mRoot.Items.Add(newMenu);
                    }
                    else
                    {
                        // Children of M023 are language items: each is mapped to a culture name,
                        // and the one equal to Mtd.Language starts checked; numbers outside the
                        // switch map to empty text.
                        if (dr["ParentMenuNo"].ToString().Trim() == "M023")
                        {
                            string Language = "";
                            switch (dr["MenuNo"].ToString().Trim())
                            {
                                case "M024":
                                    Language="zh-CN";
                                   break;
                                case "M025":
                                   Language="zh-TW";
                                   break;
                                case "M026":
                                    Language="en-US";
                                    break;
                                case "M027":
                                     Language = "id-ID";
                                    break;
                                case "M028":
                                     Language = "vi-VN";
                                    break;
                               case "M053":
                                     Language = "th-TH";
                                    break;
                            }
                            if (Language == UserAuthority.Common.Mtd.Language)
                            {
                                newMenu.IsChecked=true;
                            }
                        }

                        // The handler is attached to every non-top item, including items that have
                        // children of their own.
                        newMenu.Click += menu_Click;
                        topMenu.Items.Add(newMenu);
                    }
                    // newMenu is passed as topMenu for the next level, so rows whose parent is
                    // this item are added under it.
                    LoadSubMenu(ref mRoot, ref newMenu, dr["MenuNo"].ToString(), pDtMenu, pMenuSa);
                }
            }
            catch (Exception ex)
            {
                // An error is shown in a message box and swallowed, which ends only the current
                // level; the caller's loop goes on with its next row, and items already added stay
                // in the menu.
                System.Windows.MessageBox.Show(ex.ToString());
            }
        }
        /// <summary>
        /// 菜单点击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menu_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                MenuItem menuItem = sender as MenuItem;
                if (menuItem != null)
                {
                    if (menuItem.Tag != null)
                    {
                        string[] menuInfo = menuItem.Tag.ToString().Split('|');
                        // The authority query runs only when MenuClick has a subscriber, and only
                        // for the clicked item's number; items without a Tag are ignored.
                        if (MenuClick != null)
                        {
                            List<UserAuthority.Model.AuthModel> ListAu = GetAuthByMenuNo(menuItem.Name);
                            MenuClick(menuItem.Name, ListAu);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 获取子权限
        /// </summary>
        /// <param name="pAuth">当前权限</param>
        /// <param name="pDtAuth">DataTable权限</param>
        private void GetChildAuth(ref UserAuthority.Model.AuthModel pAuth, DataTable pDtAuth)
        {
            try
            {
                DataView dv = new DataView(pDtAuth);
                // Rows whose ParentAuthNo equals this node's AuthNo become its children, and each
                // child's own subtree is filled before it is added; e.g. rows A2 (parent A1) and
                // A3 (parent A2), called on A1, give A1 → A2 → A3. The rows must form a tree for
                // the recursion to end.
                dv.RowFilter = "ParentAuthNo='" + pAuth.AuthNo + "'";
                foreach (DataRowView dr in dv)
                {
                    UserAuthority.Model.AuthModel am = new UserAuthority.Model.AuthModel();
                    am.AuthNo = dr["AuthNo"].ToString();
                    am.ParentNo = dr["ParentAuthNo"].ToString();

                    // The list is created here only if it is still null when a first child is
                    // found, so this method gives leaf nodes no list.
                    if (pAuth.ListChildAuth == null) { pAuth.ListChildAuth = new List<UserAuthority.Model.AuthModel>(); }
                    GetChildAuth(ref am, pDtAuth);//嵌套
                    pAuth.ListChildAuth.Add(am);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 菜单设置语言
        /// </summary>
        /// <param name="mRoot">根菜单</param>
        public void MenuSetLanguage(ref System.Windows.Controls.Menu mRoot)
        {
            // Re-applies translated headers and the language check mark to every top-level item
            // and, through MenuSetLan, to all its descendants.
            foreach (MenuItem mi in mRoot.Items)
            {
                MenuSetLan(mi);
            }
        }
        /// <summary>
        /// 菜单设置具体语言
        /// </summary>
        /// <param name="mi"></param>
        private void MenuSetLan(System.Windows.Controls.MenuItem mi)
        {
            // Header becomes the application resource keyed by the item's Name when one exists;
            // otherwise it keeps its current text.
            mi.Header = System.Windows.Application.Current.TryFindResource(mi.Name) != null ? System.Windows.Application.Current.TryFindResource(mi.Name).ToString() : mi.Header;
            foreach (MenuItem item2 in mi.Items)
            {
                MenuSetLan(item2);
            }
            // Only the six language items map to a culture; when an item's culture equals
            // Mtd.Language, all items under its parent are unchecked and then this one alone is
            // checked, so switching language moves the single check mark.
            string newLanguage = "";
            switch (mi.Name.Trim())
            {
                case "M024":
                    newLanguage = "zh-CN";
                    break;
                case "M025":
                    newLanguage = "zh-TW";
                    break;
                case "M026":
                    newLanguage = "en-US";
                    break;
                case "M027":
                    newLanguage = "id-ID";
                    break;
                case "M028":
                    newLanguage = "vi-VN";
                    break;
                case "M053":
                    newLanguage = "th-TH";
                    break;
            }

            if (newLanguage == UserAuthority.Common.Mtd.Language)
            {
                var par = mi.Parent as MenuItem;
                if (par != null)
                {
                    foreach (MenuItem mx in par.Items)
                    {
                        mx.IsChecked = false;
                    }
                }
                mi.IsChecked = true;
            }
        }

        /// <summary>
        /// 获取WPF菜单
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <returns></returns>
        public System.Windows.Controls.MenuItem GetMenu(string pMenuNo)
        {
            try
            {
                System.Windows.Controls.MenuItem retVal = null;
                // Returns null until GenerateMenu has stored a root.
                if (UserAuthority.Common.Mtd.mRootWPF == null) { return retVal; }
                foreach (MenuItem mi in UserAuthority.Common.Mtd.mRootWPF.Items)
                {
                    // Searches each top-level item's subtree depth first and returns the first
                    // item whose Name equals pMenuNo, or null when none matches.
                    retVal = GetMenuRecursion(pMenuNo, mi);
                    if (retVal != null) { return retVal; }
                }
                return retVal;
            }
            catch
            {
                throw;
            }
        }
        private System.Windows.Controls.MenuItem GetMenuRecursion(string pMenuNo, System.Windows.Controls.MenuItem pMi)
        {
            try
            {
                // A match returns at once, without looking at that item's children.
                if (pMi.Name == pMenuNo)
                {
                    return pMi;
                }
                System.Windows.Controls.MenuItem retVal = null;
                foreach (MenuItem mi in pMi.Items)
                {
                    retVal = GetMenuRecursion(pMenuNo, mi);
                    if (retVal != null) { return retVal; }
                }
                return retVal;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// sa登录重置按钮菜单
        /// </summary>
        private void SaLoginResetMenu()
        {
            try
            {
                if (UserAuthority.Common.Mtd.mRootWPF == null) { return; }
                var lstSa = GetMenuSaList();
                // When no menu is held by sa alone, no visibility changes.
                if (lstSa.Count < 1) { return; }
                foreach (MenuItem mi in UserAuthority.Common.Mtd.mRootWPF.Items)
                {
                    _SaLoginResetMenu(mi, lstSa);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 根部菜单递归
        /// </summary>
        /// <param name="pMi"></param>
        /// <param name="pMenuSa"></param>
        private void _SaLoginResetMenu(System.Windows.Controls.MenuItem pMi, List<string> pMenuSa)
        {
            try
            {
                if (pMenuSa.IndexOf(pMi.Name) >= 0)
                {
                    // Menus held only by sa are visible only when the user name, trimmed and
                    // lowercased, equals "devadmin" (e.g. "DevAdmin " qualifies); for any other
                    // user, including the empty name left after Logout, they are collapsed. Items
                    // not in the list keep their visibility.
                    pMi.Visibility=(UserAuthority.Common.Mtd.UserName.ToLower().Trim() == "devadmin") ? System.Windows.Visibility.Visible:System.Windows.Visibility.Collapsed;
                }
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
        /// 校验是否拥有菜单权限
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <returns></returns>
        private bool CheckMenuAuth(string pMenuNo)
        {
            try
            {
                StringBuilder sbSql = new StringBuilder();
                sbSql.AppendLine(@"select id from t_SYS_UserGroupAuthority where UserGroupNo in ( ");
                sbSql.AppendLine("	select distinct t1.UserGroupNo from t_SYS_UserGroupMapping t1 ");
                // Because the where clause tests t2.IsValid = 1, mappings whose group row is
                // missing or not valid are dropped, so the result is true only when some valid
                // group of the current user holds pMenuNo at menu level (AuthNo null).
                sbSql.AppendLine("left join t_SYS_UserGroup t2 on t1.UserGroupNo = t2.UserGroupNo ");
                sbSql.AppendFormat("where t2.IsValid = 1 and t1.UserName='{0}' ", SqlEscape(UserAuthority.Common.Mtd.UserName));
                sbSql.AppendFormat(") and MenuNo='{0}' and AuthNo is null ", SqlEscape(pMenuNo));
                DataTable dt_Menu = db.ExecuteDataTable(sbSql.ToString());
                if (dt_Menu != null && dt_Menu.Rows.Count > 0)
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
        /// 菜单权限设置
        /// </summary>
        public void SetAuthorityWPFMenu()
        {
            try
            {
                D_Auth d = new D_Auth();
                // Menu numbers allowed for the current user, or for default groups when the user
                // name is empty.
                DataTable dt = d.GetAuthorityMenu();
                // Relies on GenerateMenu having stored Mtd.mRootWPF first.
                foreach (MenuItem mi in UserAuthority.Common.Mtd.mRootWPF.Items)
                {
                    _SetMenuAuthDefaultRecursion(mi, dt);
                }
            }
            catch
            {
                throw;
            }
        }

        public void Logout()
        {
            try
            {
                // The user fields are cleared before the menu passes, so SaLoginResetMenu sees an
                // empty user name and collapses the sa-only menus.
                UserAuthority.Common.Mtd.UserNo = string.Empty;
                UserAuthority.Common.Mtd.UserName = string.Empty;
                UserAuthority.Common.Mtd.UserNickName = string.Empty;
                UserAuthority.Common.Mtd.UserGroupNo = string.Empty;
                // Enabled state is rebuilt from D_Management's default group grants; if that
                // returns no rows, items keep their current state.
                _SetMenuAuthDefault(UserAuthority.Common.Mtd.mRootWPF);
                SaLoginResetMenu();
                // FormAuthInit subscribers run last, after the menu reflects the logged-out state.
                if (FormAuthInit != null)
                {
                    FormAuthInit(null);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 判断当前权限是不是在权限列表
        /// </summary>
        /// <param name="pMenuNo"></param>
        /// <param name="pDtAuth"></param>
        /// <returns></returns>
        private bool _CheckMenuAuthExists(string pMenuNo, DataTable pDtAuth)
        {
            try
            {
                // A blank number, a null table or an empty table all count as not allowed.
                if (string.IsNullOrWhiteSpace(pMenuNo) || pDtAuth == null || pDtAuth.Rows.Count < 1) { return false; }
                foreach (DataRow dr in pDtAuth.Rows)
                {
                    // Linear scan comparing each trimmed MenuNo with pMenuNo exactly; pMenuNo
                    // itself is not trimmed.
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
        /// 默认设置权限
        /// </summary>
        /// <param name="mi"></param>
        private void _SetMenuAuthDefaultRecursion(MenuItem mi, DataTable _dt)
        {
            //1多选执行遍历系统菜单，
            //2，逐个匹配是否拥有，若拥有则置Enabled为TRUE，若无则为false
            //3，遍历完成
            mi.IsEnabled = _CheckMenuAuthExists(mi.Name, _dt);
            // With NoAuthForceExit set to "Y", M031 is always disabled and M032 always enabled,
            // overriding the grant check above; a missing key or any other value keeps the check's
            // result.
            if (ConfigurationManager.AppSettings["NoAuthForceExit"] != null && ConfigurationManager.AppSettings["NoAuthForceExit"].ToString().Trim() == "Y")
            {
                if (mi.Name.Trim() == "M031")
                {
                    mi.IsEnabled = false;
                }
                else if (mi.Name.Trim() == "M032")
                {
                    mi.IsEnabled = true;
                }
            }
            // Every descendant is processed on its own grant, so a disabled parent can still hold
            // enabled children.
            foreach (MenuItem m1 in mi.Items)
            {
                _SetMenuAuthDefaultRecursion(m1, _dt);
            }
        }

        private void _SetMenuAuthDefault(System.Windows.Controls.Menu mRoot)
        {
            try
            {
                D_Management d = new D_Management();
                DataTable dt = d.GetGroupAuthDefault();
                // When the root is missing or there are no default rows, no item is changed.
                if (mRoot == null || dt == null || dt.Rows.Count < 1) { return; }
                foreach (MenuItem mi in mRoot.Items)
                {
                    _SetMenuAuthDefaultRecursion(mi, dt);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 显示对应窗体 登陆窗口
        /// </summary>
        public void Login()
        {
            try
            {
                frm_LoginComboBox frm = new frm_LoginComboBox();

                frm.ShowDialog();
                frm.Dispose();

                // On OK, IsEnabled is set from the user's grants first and Visibility from the
                // sa-only rule second, since each pass sets a different property; FormAuthCheck
                // runs only after both are done.
                if (frm.DialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    //重置菜单权限
                    SetAuthorityWPFMenu();
                    SaLoginResetMenu();

                    //菜单权限设置之后
                    if (FormAuthCheck != null)
                    {
                        FormAuthCheck(null);
                    }
                }
                else
                {
                    // When the dialog does not return OK and NoAuthForceExit is "Y", the process
                    // exits if no user is logged in; a user still set from before keeps the app
                    // running, and only the sa-only visibility is refreshed.
                    if (ConfigurationManager.AppSettings["NoAuthForceExit"] != null && ConfigurationManager.AppSettings["NoAuthForceExit"].ToString().Trim() == "Y")
                    {
                        if (UserAuthority.Common.Mtd.UserName.Trim() == "")
                        {
                            System.Environment.Exit(0);
                        }
                    }
                    SaLoginResetMenu();
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 返回目标菜单的权限信息
        /// </summary>
        /// <param name="MenuNo"></param>
        /// <returns></returns>
        public List<UserAuthority.Model.AuthModel> GetAuthByMenuNo(string MenuNo)
        {
            try
            {
                List<UserAuthority.Model.AuthModel> ListAuth = new List<UserAuthority.Model.AuthModel>();
                // With no user group, an empty list is returned, never null.
                if (!string.IsNullOrWhiteSpace(UserAuthority.Common.Mtd.UserGroupNo))
                {
                    StringBuilder sbSql = new StringBuilder();
                    sbSql.Append("SELECT [UserGroupNo] ,[MenuNo] ,[AuthNo] ,[ParentAuthNo] ,[AuthType]  FROM [t_SYS_UserGroupAuthority] ");
                    // Reads only rows below menu level (AuthNo not null) for the current group and
                    // this menu.
                    sbSql.AppendFormat("where UserGroupNo='{0}' and MenuNo='{1}' and AuthNo is not null", SqlEscape(Mtd.UserGroupNo), SqlEscape(MenuNo));
                    DataTable dt = db.ExecuteDataTable(sbSql.ToString());

                    DataView dv = new DataView(dt);
                    // Rows with ParentAuthNo "0" are the roots, and each root's subtree is filled
                    // from the same table by GetChildAuth.
                    dv.RowFilter = "ParentAuthNo='0'";

                    foreach (DataRowView dr in dv)
                    {
                        UserAuthority.Model.AuthModel am = new UserAuthority.Model.AuthModel();
                        am.AuthNo = dr["AuthNo"].ToString();
                        am.ParentNo = dr["ParentAuthNo"].ToString();

                        GetChildAuth(ref am, dt);//执行递归

                        ListAuth.Add(am);
                    }
                }
                return ListAuth;
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// The shown callers raise these events with a null argument.
        /// </summary>
        public delegate void DelegEvent(string[] Parameter);
        /// <summary>
        /// Receives the clicked item's Name and the list of root authority nodes built by
        /// GetAuthByMenuNo.
        /// </summary>
        public delegate void DelegEventMenuClick(string MenuNo, List<UserAuthority.Model.AuthModel> ListAuthModel);
    }
}
