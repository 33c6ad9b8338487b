/*
 * Describes one menu entry: its own number and its parent's number, display text, a word code,
 * three boolean flags, an integer sort value and a MenuType that marks it as a navigation menu or
 * not. Every member is a plain get/set property over a private field with no checks. A new
 * instance therefore has null strings, false flags, Sort 0 and Type NotNavMenu, the enum member
 * whose value is 0.
 */
using System;

namespace UserAuthority.Model
{
    public class MenuMode
    {
        private string menuNo;
        public string MenuNo
        {
            get
            {
                return menuNo;
            }
            set
            {
                menuNo = value;
            }
        }

        /// <summary>
        /// The parent is referenced only by its number as a string; no parent object is kept, so
        /// the tree is rebuilt by matching ParentMenuNo against other entries' MenuNo.
        /// </summary>
        private string parentMenuNo;
        public string ParentMenuNo
        {
            get
            {
                return parentMenuNo;
            }
            set
            {
                parentMenuNo = value;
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

        private bool isValid;
        public bool IsValid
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

        private bool isDefaultDisplay;
        public bool IsDefaultDisplay
        {
            get
            {
                return isDefaultDisplay;
            }
            set
            {
                isDefaultDisplay = value;
            }
        }

        private bool isDefaultEnable;
        public bool IsDefaultEnable
        {
            get
            {
                return isDefaultEnable;
            }
            set
            {
                isDefaultEnable = value;
            }
        }

        /// <summary>
        /// Sort is an int, unlike MenuModel.SortNo, which is a string; comparing these values
        /// orders 2 before 10.
        /// </summary>
        private int sort;
        public int Sort
        {
            get
            {
                return sort;
            }
            set
            {
                sort = value;
            }
        }

        private MenuType type;
        public MenuType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }
    }
    /// <summary>
    /// The explicit values 0 and 1 keep the numbers stable when stored as integers; casting any
    /// other int to MenuType still compiles and yields an unnamed value.
    /// </summary>
    public enum MenuType
    {
        NotNavMenu = 0,
        NavMenu = 1
    }
}
