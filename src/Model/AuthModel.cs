/*
 * Holds one authority entry as plain settable properties: its number, default text, word code and
 * the number of its parent entry. ListChildAuth lets entries nest into a tree, but nothing in this
 * class fills that list or checks it against ParentNo, so a caller that builds the tree must keep
 * the two consistent itself.
 */
using System.Collections.Generic;

namespace UserAuthority.Model
{
    public class AuthModel
    {
        private string authNo;
        public string AuthNo
        {
            get
            {
                return authNo;
            }
            set
            {
                authNo = value;
            }
        }

        private string defaultText;
        public string DefaultText
        {
            get
            {
                return defaultText;
            }
            set
            {
                defaultText = value;
            }
        }

        private string wordCode;
        public string WordCode
        {
            get
            {
                return wordCode;
            }
            set
            {
                wordCode = value;
            }
        }

        private string parentNo;
        public string ParentNo
        {
            get
            {
                return parentNo;
            }
            set
            {
                parentNo = value;
            }
        }

        /// <summary>
        /// The child list is null until a caller assigns one, so callers must check for null before
        /// iterating or adding to it.
        /// </summary>
        private List<AuthModel> listChildAuth;
        public List<AuthModel> ListChildAuth
        {
            get
            {
                return listChildAuth;
            }
            set
            {
                listChildAuth = value;
            }
        }
    }
}
