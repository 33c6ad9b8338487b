/*
 * Wraps one D_Interface instance with forwarding methods for menu building, language refresh, menu
 * lookup, authority checks and login or logout, and rethrows every exception unchanged. Menu click
 * handlers bind to that instance's event, while form init and form check handlers bind to static
 * events shared by all instances.
 */
using System;
using UserAuthority.DAL;
using UserAuthority.Model;
using System.Windows.Controls;

namespace UserAuthority.BLL
{
    public class B_Interface
    {
        D_Interface du = new D_Interface();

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

        public void GenerateMenu(ref Menu mRoot)
        {
            try
            {
                // The Menu is passed by reference, so the DAL may replace the caller's Menu
                // variable rather than only filling it.
                du.GenerateMenu(ref mRoot);
            }
            catch
            {
                throw;
            }
        }

        public void SetMenuClickDelegentEvent(D_Interface.DelegEvent pDelegEvent)
        {
            try
            {
                // Adds to an event on du, so each call stacks another handler on the same
                // delegate. Nothing in this class removes one.
                du.menu_click_deleg_event += new D_Interface.DelegEvent(pDelegEvent);
            }
            catch
            {

                throw;
            }
        }

        public void SetFormAuthInitDelegentEvent(D_Interface.DelegEvent pDe)
        {
            try
            {
                // FormAuthInit is static, so the handler stays attached after this B_Interface
                // object is gone and is shared with every other instance.
                D_Interface.FormAuthInit += new D_Interface.DelegEvent(pDe);
            }
            catch
            {

                throw;
            }
        }

        public void SetFormAuthCheckDelegentEvent(D_Interface.DelegEvent pDe)
        {
            try
            {
                // Same static-event rule as FormAuthInit: one subscription serves every
                // D_Interface instance.
                D_Interface.FormAuthCheck += new D_Interface.DelegEvent(pDe);
            }
            catch
            {

                throw;
            }
        }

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

        public bool CheckAuth(string pMenuNo, string pAuthNo)
        {
            try
            {
                // The bool is the DAL's verdict for this menu number and authority number pair,
                // returned without change.
                return du.CheckAuth(pMenuNo, pAuthNo);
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
    }
}
