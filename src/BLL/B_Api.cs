/*
 * Passes menu, login and authority requests from the UI straight to one D_Api instance held by
 * each B_Api object, and rethrows any exception unchanged. Menu building works on a WPF Menu
 * passed by reference. The hidden-menu list lives in the static Mtd.ArrHideMenu, so every B_Api
 * instance shares it. Click handlers attach to this object's own D_Api, while form init and form
 * check handlers attach to static events on D_Api and so reach every instance.
 */
using System;
using System.Collections.Generic;
using UserAuthority.Model;
using UserAuthority.DAL;
using System.Windows.Controls;

namespace UserAuthority.BLL
{
    public class B_Api
    {
        /// <summary>
        /// Created with the object. Every wrapper below forwards to this same instance, so
        /// per-instance DAL state and the MenuClick subscriptions live here.
        /// </summary>
        D_Api du = new D_Api();

        public System.Collections.ArrayList ArrHideMenu
        {
            get
            {
                // A null assigned through the setter is replaced by a new empty list on the next
                // read, so the getter never returns null.
                if (Common.Mtd.ArrHideMenu == null)
                {
                    Common.Mtd.ArrHideMenu = new System.Collections.ArrayList();
                }
                return Common.Mtd.ArrHideMenu;
            }
            set
            {
                UserAuthority.Common.Mtd.ArrHideMenu = value;
            }
        }


        public void SetAuthorityWPFMenu()
        {
            try
            {
                du.SetAuthorityWPFMenu();
            }
            catch (Exception)
            {

                throw;
            }
        }

        

        /// <summary>
        /// generate menu
        /// </summary>
        /// <param name="mRoot">menu control</param>
        public void GenerateMenu(ref Menu mRoot)
        {
            try
            {
                // The Menu is passed by reference, so the DAL may replace the caller's Menu
                // variable, not just fill it.
                du.GenerateMenu(ref mRoot);
            }
            catch
            {
                throw;
            }
        }

        public void SetMenuClickDelegentEvent(D_Api.DelegEventMenuClick pDelegEvent)
        {
            try
            {
                // MenuClick is an instance event, so the handler fires only for menus driven by
                // this object's D_Api. Calling this twice with the same handler adds it twice.
                du.MenuClick += new D_Api.DelegEventMenuClick(pDelegEvent);
            }
            catch
            {

                throw;
            }
        }

        public void SetFormAuthInitDelegentEvent(D_Api.DelegEvent pDe)
        {
            try
            {
                // FormAuthInit is static on D_Api, so the subscription outlives this object and is
                // shared with every other B_Api.
                D_Api.FormAuthInit += new D_Api.DelegEvent(pDe);
            }
            catch
            {

                throw;
            }
        }

        public void SetFormAuthCheckDelegentEvent(D_Api.DelegEvent pDe)
        {
            try
            {
                //CheckAuth方法
                D_Api.FormAuthCheck += new UserAuthority.DAL.D_Api.DelegEvent(pDe);
            }
            catch
            {

                throw;
            }
        }

        /// <summary>
        /// language before refresh menu without update database, if need language database, please call GenerateMenu fun
        /// </summary>
        /// <param name="mRoot">menu control</param>
        public void MenuSetLanguage(ref Menu mRoot)
        {
            try
            {
                du.MenuSetLanguage(ref mRoot);
            }
            catch
            {

                throw;
            }
        }

        /// <summary>
        /// get menu item by menu No
        /// </summary>
        /// <param name="pMenuNo"></param>
        public System.Windows.Controls.MenuItem GetMenu(string pMenuNo)
        {
            try
            {
                return du.GetMenu(pMenuNo);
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
                du.Logout();
            }
            catch
            {

                throw;
            }
        }

        public void Login()
        {
            try
            {
                du.Login();
            }
            catch
            {
                throw;
            }
        }

        public List<AuthModel> GetAuthByMenuNo(string MenuNo)
        {
            try
            {
                // The list from the DAL is returned as is, without filtering here.
                return du.GetAuthByMenuNo(MenuNo);
            }
            catch
            {
                throw;
            }
        }   
    }
}
