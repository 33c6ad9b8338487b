/*
 * Exposes user group and user management as thin forwarding methods over one D_User instance. It
 * covers listing, existence checks, and adding, updating and deleting groups and users, plus
 * password reset and change and user-to-group mappings. Every method returns the DAL's DataTable
 * or bool untouched and rethrows exceptions unchanged. A false result and an exception are
 * therefore two separate failure signals the caller must handle.
 */
using UserAuthority.DAL;
using UserAuthority.Model;
using System.Data;

namespace UserAuthority.BLL
{
    public class B_User
    {
        D_User du = new D_User();

        #region group

        public DataTable GetUserGroup()
        {
            try
            {
                return du.GetUserGroup();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The NotSa variants call separate DAL queries rather than filtering GetUserGroup's result
        /// here.
        /// </summary>
        public DataTable GetUserGroupNotSa()
        {
            try
            {
                return du.GetUserGroupNotSa();
            }
            catch
            {
                throw;
            }
        }
       
        public DataTable GetUserGroupByAuth(string pMenuNo)
        {
            try
            {
                return du.GetUserGroupByAuth(pMenuNo);
            }
            catch
            {
                throw;
            }
        }

        public DataTable GetUserGroupByUserName(string pUserName)
        {
            try
            {
                return du.GetUserGroupByUserName(pUserName);
            }
            catch
            {

                throw;
            }
        }

        /// <summary>
        /// Nothing here ties this check to a later AddGroup call, so the two run as independent DAL
        /// operations.
        /// </summary>
        public bool CheckGroupNoIfExists(string pGroupNo)
        {
            try
            {
                return du.CheckGroupNoIfExists(pGroupNo);
            }
            catch
            {
                throw;
            }
        }

        public bool AddGroup(UserGroupModel pUgm)
        {
            try
            {
                return du.AddGroup(pUgm);

            }
            catch
            {

                throw;
            }
        }

        /// <summary>
        /// Groups are deleted by group number, while users below are deleted by user name.
        /// </summary>
        public bool DeleteGroup(string pGroupNo)
        {
            try
            {
                return du.DeleteGroup(pGroupNo);

            }
            catch
            {

                throw;
            }
        }

        public bool UpdateGroup(UserGroupModel pUgm)
        {
            try
            {
                return du.UpdateGroup(pUgm);

            }
            catch
            {

                throw;
            }
        }
        #endregion

        #region user
        /// <summary>
        /// An omitted group number is forwarded as an empty string.
        /// </summary>
        public DataTable GetUser(string pGroupNo = "")
        {
            try
            {
                return du.GetUser(pGroupNo);
            }
            catch
            {

                throw;
            }
        }

        public DataTable GetUserNotSa()
        {
            try
            {
                return du.GetUserNotSa();
            }
            catch
            {

                throw;
            }
        }

        public DataTable GetUserByAuth(string pMenuNo)
        {
            try
            {
                return du.GetUserByAuth(pMenuNo);
            }
            catch
            {

                throw;
            }
        }


        /// <summary>
        /// Users can be checked by number or by name, and the two checks are separate DAL calls.
        /// </summary>
        public bool CheckUserNoIfExists(string pUserNo)
        {
            try
            {
                return du.CheckUserNoIfExists(pUserNo);
            }
            catch
            {

                throw;
            }
        }

        public bool CheckUserNameIfExists(string pUserName)
        {
            try
            {
                return du.CheckUserNameIfExists(pUserName);
            }
            catch
            {

                throw;
            }
        }

        public bool AddUser(UserModel pUm)
        {
            try
            {
                return du.AddUser(pUm);

            }
            catch
            {

                throw;
            }
        }

        public bool DeleteUser(string pUserName)
        {
            try
            {
                return du.DeleteUser(pUserName);

            }
            catch
            {

                throw;
            }
        }

        /// <summary>
        /// AddUser and UpdateUser take the whole UserModel, so every field set on it reaches the
        /// DAL.
        /// </summary>
        public bool UpdateUser( UserModel pUm)
        {
            try
            {
                return du.UpdateUser(pUm);

            }
            catch
            {

                throw;
            }
        }

        /// <summary>
        /// ResetPassword sends only the new password, while ChangePassword also sends the old one
        /// for the DAL to use.
        /// </summary>
        public bool ResetPassword(string pUserName, string pNewPassword)
        {
            try
            {
                return du.ResetPassword(pUserName, pNewPassword);

            }
            catch
            {

                throw;
            }
        }

        public bool ChangePassword(string pUserName, string pNewPassword, string pOldPassword)
        {
            try
            {
                return du.ChangePassword(pUserName, pNewPassword, pOldPassword);

            }
            catch
            {

                throw;
            }
        }

        /// <summary>
        /// Mappings are keyed by user name and group number, and DeleteGroupMapping takes the same
        /// pair.
        /// </summary>
        public bool AddUserGroupMapping(string pUserName, string pGroupNo)
        {
            try
            {
                return du.AddUserGroupMapping(pUserName, pGroupNo);

            }
            catch
            {

                throw;
            }
        }

        public bool DeleteGroupMapping(string pUserName, string pGroupNo)
        {
            try
            {
                return du.DeleteGroupMapping(pUserName, pGroupNo);

            }
            catch
            {

                throw;
            }
        }
        #endregion
    }
}
