/*
 * Forwards authority, user group and group permission queries and updates to one D_Management
 * instance. DataTables and bool results come back unchanged, and any exception is rethrown as is.
 * The update methods return nothing, so the only sign of success is the absence of an exception.
 */
using UserAuthority.DAL;
using UserAuthority.Model;
using System.Data;

namespace UserAuthority.BLL
{
    public class B_Management
    {
        D_Management dm = new D_Management();

        #region base tables
        public DataTable GetAuthAll()
        {
            try
            {
                return dm.GetAuthAll();
            }
            catch
            {
                throw;
            }
        }

        public bool CheckIfExistAuthNo(string pAuthNo)
        {
            try
            {
                return dm.CheckIfExistAuthNo(pAuthNo);
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region auth

        /// <summary>
        /// An omitted menu number is forwarded as an empty string, and the DAL decides how to treat
        /// it.
        /// </summary>
        public DataTable GetAuthNotMenu(string pMenuNo = "")
        {
            try
            {
                return dm.GetAuthNotMenu(pMenuNo);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetAuthNotMenuByAuth(string pMenuNo)
        {
            try
            {
                return dm.GetAuthNotMenuByAuth(pMenuNo);
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region group
        public DataTable GetUserGroup()
        {
            try
            {
                return dm.GetUserGroup();
            }
            catch
            {

                throw;
            }
        }

        public DataTable GetGroupAuth(string pGroupNo)
        {
            try
            {
                return dm.GetGroupAuth(pGroupNo);
            }
            catch
            {

                throw;
            }
        }
        #endregion

        #region change
        /// <summary>
        /// type defaults to 1 and is passed through untouched. Its effect is decided by
        /// D_Management.
        /// </summary>
        public void UpdateGroupMenu(string pGroupNo, string pMenuNo, int type = 1)
        {
            try
            {
                dm.UpdateGroupMenu(pGroupNo, pMenuNo, type);
            }
            catch
            {

                throw;
            }
        }

        /// <summary>
        /// The two UpdateGroupAuth overloads differ only in parameter order. A string fourth
        /// argument with an int fifth selects this one; an int fourth with a string fifth selects
        /// the next. Each calls a different DAL overload, so swapping argument order changes which
        /// update runs.
        /// </summary>
        public void UpdateGroupAuth(string pGroupNo, string pMenuNo, string pAuthNo, string pAuthType, int type)
        {
            try
            {
                dm.UpdateGroupAuth(pGroupNo, pMenuNo, pAuthNo, pAuthType, type);
            }
            catch
            {

                throw;
            }
        }

        /// <summary>
        /// Here the fifth argument is a parent authority number rather than an authority type.
        /// </summary>
        public void UpdateGroupAuth(string pGroupNo, string pMenuNo, string pAuthNo, int type, string pParentAuthNo)
        {
            try
            {
                dm.UpdateGroupAuth(pGroupNo, pMenuNo, pAuthNo, type, pParentAuthNo);
            }
            catch
            {

                throw;
            }
        }


        #endregion

    }
}
