/*
 * Reads the dialog name and an optional key from the arguments, shows the login dialog, then
 * builds the chosen form, preloading it with a user or role row when a key is given. The two
 * lookup helpers read the whole table through B_User and copy the first matching row into a model.
 * The exit code is 2 for an unknown dialog name and 1 for a cancelled login or a key that matches
 * no row. It is 0 once the chosen form has been closed, whatever that form returned.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using UserAuthority.BLL;
using UserAuthority.Common;
using UserAuthority.FormsStyle2;
using UserAuthority.Model;

namespace UserAuthority.Example
{
    /// <summary>
    /// The host program's part and no more: the settings come from App.config, the login dialog comes first,
    /// then the dialog that the first argument names: user [NAME], group [NO], auth or init.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            string dialog = args.Length > 0 ? args[0] : string.Empty;
            string key = args.Length > 1 ? args[1] : null;
            // The match is exact and case-sensitive, so "User" or "users" prints the usage and
            // exits with 2 before any login is asked for.
            if (!new[] { "user", "group", "auth", "init" }.Contains(dialog))
            {
                Console.WriteLine("usage: UserAuthority.Example.exe user [NAME] | group [NO] | auth | init");
                return 2;
            }

            frm_LoginComboBox login = new frm_LoginComboBox();
            if (login.ShowDialog() != DialogResult.OK)
            {
                Console.WriteLine("login cancelled");
                return 1;
            }
            Console.WriteLine("logged in: " + Mtd.UserName + ", role " + Mtd.UserGroupNo);

            Form frm;
            switch (dialog)
            {
                case "user":
                    UserModel user = key == null ? null : GetUserModel(key);
                    // A key that finds no row stops here rather than opening an empty form; with
                    // no key the parameterless constructor is used.
                    if (key != null && user == null)
                    {
                        Console.WriteLine("no user named " + key);
                        return 1;
                    }
                    frm = user == null ? new frm_UserAUser() : new frm_UserAUser(user);
                    break;
                case "group":
                    UserGroupModel role = key == null ? null : GetUserGroupModel(key);
                    if (key != null && role == null)
                    {
                        Console.WriteLine("no role numbered " + key);
                        return 1;
                    }
                    frm_UserAGroup group = role == null ? new frm_UserAGroup() : new frm_UserAGroup(role);
                    // Only the group form gets an AddComplete handler, and it prints the number it
                    // is passed.
                    group.AddComplete += pGroupNo => Console.WriteLine("saved role: " + pGroupNo);
                    frm = group;
                    break;
                case "auth":
                    frm = new frm_GroupAuthUserWinform();
                    break;
                default:
                    frm = new frm_Init();
                    break;
            }
            // Only forms that are frm_template get this handler; its argument's items are joined
            // with ", ", so two items "a" and "b" print "saved: a, b".
            if (frm is frm_template)
            {
                ((frm_template)frm).delegEventCommon += p => Console.WriteLine("saved: " + string.Join(", ", p));
            }
            // The dialog's result is not read, so a form closed with Cancel still exits with 0.
            frm.ShowDialog();
            return 0;
        }

        static UserModel GetUserModel(string pUserName)
        {
            // Every user row is loaded and compared with == on the text, so the lookup is
            // case-sensitive and the first of any duplicate names wins; null means no match.
            DataRow dr = new B_User().GetUser().Rows.Cast<DataRow>().FirstOrDefault(r => r["UserName"].ToString() == pUserName);
            if (dr == null)
            {
                return null;
            }
            UserModel mdl = new UserModel();
            mdl.UserNo = dr["UserNo"].ToString();
            mdl.UserName = dr["UserName"].ToString();
            mdl.UserNickName = dr["UserNickName"].ToString();
            mdl.Notes = dr["Notes"].ToString();
            // A DBNull or false IsValid gives 0, true gives 1; the cast to bool throws if the
            // column holds another type.
            mdl.IsValid = dr["IsValid"] != DBNull.Value && (bool)dr["IsValid"] ? 1 : 0;
            mdl.UserGroupNo = dr["UserGroupNo"].ToString();
            mdl.CardNo = dr["CardNo"].ToString();
            return mdl;
        }

        static UserGroupModel GetUserGroupModel(string pGroupNo)
        {
            // The key is compared with the UserGroupNo text, which is copied into GroupNo.
            DataRow dr = new B_User().GetUserGroup().Rows.Cast<DataRow>().FirstOrDefault(r => r["UserGroupNo"].ToString() == pGroupNo);
            if (dr == null)
            {
                return null;
            }
            UserGroupModel mdl = new UserGroupModel();
            mdl.GroupNo = dr["UserGroupNo"].ToString();
            mdl.GroupName = dr["UserGroupName"].ToString();
            mdl.GroupNameText = dr["UserGroupNameText"].ToString();
            mdl.Notes = dr["Notes"].ToString();
            mdl.IsValid = dr["IsValid"] != DBNull.Value && (bool)dr["IsValid"] ? 1 : 0;
            return mdl;
        }
    }
}
