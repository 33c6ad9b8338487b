/*
 * Holds one user group as plain settable properties: group number, name, display text of the name,
 * notes and a validity value.
 */
namespace UserAuthority.Model
{
    public class UserGroupModel
    {
        private string groupNo;
        public string GroupNo
        {
            get
            {
                return groupNo;
            }
            set
            {
                groupNo = value;
            }
        }

        private string groupName;
        public string GroupName
        {
            get
            {
                return groupName;
            }
            set
            {
                groupName = value;
            }
        }

        private string groupNameText;
        public string GroupNameText
        {
            get
            {
                return groupNameText;
            }
            set
            {
                groupNameText = value;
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
        /// IsValid is an int rather than a bool, so a new instance reads 0 and any integer can be
        /// stored; no range is enforced here.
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
    }
}
