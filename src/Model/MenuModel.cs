/*
 * Carries one menu item entirely as strings: a parent id, name, display text, sort number, target
 * form and its parameter, a click-event parameter and a menu type. Every member is a plain
 * settable property with no validation, so a new instance has all values null.
 */
using System.Windows;

namespace UserAuthority.Model
{
    public class MenuModel
    {
        
        /// <summary>
        /// The parent is held only as an identifier string; no link to a parent object is kept.
        /// </summary>
        private string fatherID;
        public string FatherID
        {
            get
            {
                return fatherID;
            }
            set
            {
                fatherID = value;
            }
        }

        private string menuName;
        public string MenuName
        {
            get
            {
                return menuName;
            }
            set
            {
                menuName = value;
            }
        }

        private string menuText;
        public string MenuText
        {
            get
            {
                return menuText;
            }
            set
            {
                menuText = value;
            }
        }

        /// <summary>
        /// SortNo is text, so an ordinal string comparison places "10" before "2"; it has to be
        /// parsed to sort numerically.
        /// </summary>
        private string sortNo;
        public string SortNo
        {
            get
            {
                return sortNo;
            }
            set
            {
                sortNo = value;
            }
        }

        /// <summary>
        /// The target form and its parameter are stored as text only; this class neither resolves
        /// nor opens any form.
        /// </summary>
        private string targetForm;
        public string TargetForm
        {
            get
            {
                return targetForm;
            }
            set
            {
                targetForm = value;
            }
        }

        private string targetFormParameter;
        public string TargetFormParameter
        {
            get
            {
                return targetFormParameter;
            }
            set
            {
                targetFormParameter = value;
            }
        }

        private string clickEventParameter;
        public string ClickEventParameter
        {
            get
            {
                return clickEventParameter;
            }
            set
            {
                clickEventParameter = value;
            }
        }

        /// <summary>
        /// This MenuType is a string property sharing its name with the MenuType enum in the same
        /// namespace; nothing here converts between the two.
        /// </summary>
        private string menuType;
        public string MenuType
        {
            get
            {
                return menuType;
            }
            set
            {
                menuType = value;
            }
        }
    }
}
