/*
 * Holds one user's record as plain settable properties: number, login name, password, nickname,
 * notes, a validity int, a card number, and group membership in two forms. UserGroupNo carries a
 * single group number while ListUserGroupNo carries a list of them. Nothing here keeps the two in
 * step, so a caller that sets one must update or ignore the other itself.
 */
using System.Collections.Generic;

namespace UserAuthority.Model
{
    public class UserModel
    {
        private string userNo;
        public string UserNo
        {
            get
            {
                return userNo;
            }
            set
            {
                userNo = value;
            }
        }

        private string userName;
        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;
            }
        }

        /// <summary>
        /// The password is stored and returned exactly as assigned; this class applies no
        /// transformation to it.
        /// </summary>
        private string password;
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
            }
        }

        private string userNickName;
        public string UserNickName
        {
            get
            {
                return userNickName;
            }
            set
            {
                userNickName = value;
            }
        }

        private string notes;
        public string Notes
        {
            get
            {
                return notes;
            }
            set
            {
                notes = value;
            }
        }

        /// <summary>
        /// IsValid is an int, like UserGroupModel.IsValid, and starts at 0.
        /// </summary>
        private int isValid;
        public int IsValid
        {
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;
            }
        }

        /// <summary>
        /// userGroupNo and listUserGroupNo are independent fields, and the list stays null until
        /// assigned, so callers must check it before iterating.
        /// </summary>
        private string userGroupNo;
        private List<string> listUserGroupNo;
        public string UserGroupNo
        {
            get
            {
                return userGroupNo;
            }
            set
            {
                userGroupNo = value;
            }
        }

        public List<string> ListUserGroupNo
        {
            get
            {
                return listUserGroupNo;
            }
            set
            {
                listUserGroupNo = value;
            }
        }

        private string cardNo;
        public string CardNo
        {
            get
            {
                return cardNo;
            }
            set
            {
                cardNo = value;
            }
        }
    }
}
