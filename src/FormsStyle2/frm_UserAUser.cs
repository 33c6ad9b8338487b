/*
 * Provides the add/edit dialog for one user account, where passing a UserModel to the constructor
 * switches the form into edit mode. Load copies the model into the controls, always leaving the
 * password box blank. btnOK_Click trims every input, checks for a login name, requires a password
 * when adding and checks that the login name is unique, then builds a new UserModel with the
 * password hashed by Mtd.md5. That model goes to B_User.AddUser or UpdateUser, and each success is
 * reported through the template's DoDelegEventCommon. All messages come from dtLang, and the
 * built-in text is used only when no row matches.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace UserAuthority.FormsStyle2
{
    public partial class frm_UserAUser : UserAuthority.FormsStyle2.frm_template
    {
        UserAuthority.BLL.B_User bu = new UserAuthority.BLL.B_User();
        /// <summary>
        /// A null value means add mode and a non-null value means edit mode.
        /// </summary>
        UserAuthority.Model.UserModel _UserMdl = null;

        /// <summary>
        /// Scratch holder for the last message lookup, overwritten on every use.
        /// </summary>
        System.Data.DataRow[] dr = null;

        public frm_UserAUser()
        {
            InitializeComponent();

        }
        public frm_UserAUser(UserAuthority.Model.UserModel pUm)
        {
            InitializeComponent();
            _UserMdl = pUm;
        }

        private void frm_UserAUser_Load(object sender, EventArgs e)
        {
            try
            {
                if (_UserMdl != null)
                {
                    dr = this.dtLang.Select("ControlName='W0655'");
                    string sTitle = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "编辑用户";
                    this.Text = sTitle;
                    this.txtUserNo.Text = _UserMdl.UserNo;
                    // txtUserNo is hidden, but it still carries the loaded number into the saved
                    // model, where it identifies the record.
                    this.txtUserNo.ReadOnly = true;

                    // The login name is locked in edit mode, which makes the rename branch of the
                    // uniqueness check below unreachable from the UI.
                    this.txtUserName.ReadOnly = true;
                    this.txtUserName.Text = _UserMdl.UserName;
                    this.txtUserNickName.Text = _UserMdl.UserNickName;
                    this.txtNotes.Text = _UserMdl.Notes;

                    // The stored password is never shown, so leaving this blank on edit means the
                    // password is not being changed.
                    this.txtPassword.Text = "";

                    this.txtCardNo.Text = _UserMdl.CardNo;
                    
                    this.chkIsValid.Checked = _UserMdl.IsValid == 1;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                // Every field is trimmed once here, so the empty checks and the hashing all work
                // on the trimmed values.
                string sUserNo = txtUserNo.Text.Trim();
                string sUserName = txtUserName.Text.Trim();
                string sPassword = txtPassword.Text.Trim();
                string sUserNickName = txtUserNickName.Text.Trim();
                string sNotes = txtNotes.Text.Trim();

                #region 检测
                if (string.IsNullOrEmpty(sUserName))
                {
                    dr = this.dtLang.Select("ControlName='W0657'");
                    string sMsg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "请输入登录账号";
                    MessageBox.Show(sMsg);
                    this.txtUserName.Focus();
                    return;
                }

                // A password is required only when adding, because a blank password on edit is
                // allowed.
                if (string.IsNullOrEmpty(sPassword) && _UserMdl == null)
                {
                    dr = this.dtLang.Select("ControlName='W0658'");
                    string sMsg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "请输入密码";
                    MessageBox.Show(sMsg);
                    this.txtPassword.Focus();
                    return;
                }

                // On add, the name is always checked; on edit, it is checked only if it differs
                // from the loaded name, so keeping your own name is not reported as a duplicate.
                if ((_UserMdl == null && bu.CheckUserNameIfExists(sUserName))
                    ||
                    (_UserMdl != null && sUserName != _UserMdl.UserName && bu.CheckUserNameIfExists(sUserName))
                    )
                {
                    dr = this.dtLang.Select("ControlName='W0660'");
                    string sMsg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "登录账号【{0}】已存在，请重新输入";
                    // The {0} in the text is replaced with the name that was entered, and a
                    // localized text without a placeholder simply leaves the name out.
                    MessageBox.Show(string.Format(sMsg, sUserName));
                    this.txtUserName.SelectAll();
                    this.txtUserName.Focus();
                    return;
                }
                #endregion

                UserAuthority.Model.UserModel mdl = new UserAuthority.Model.UserModel();
                // In add mode this is the hidden box's empty text.
                mdl.UserNo = sUserNo;
                mdl.UserName = sUserName;
                mdl.UserNickName = sUserNickName;
                mdl.Notes = sNotes;
                mdl.IsValid = chkIsValid.Checked ? 1 : 0;
                mdl.CardNo = txtCardNo.Text.Trim();

                // When editing with a blank password the field is set to "", and otherwise the
                // trimmed text is hashed; for example, typing " pw " on add stores md5("pw").
                mdl.Password = _UserMdl != null && string.IsNullOrWhiteSpace(sPassword) ? "" : UserAuthority.Common.Mtd.md5(sPassword);

                if (_UserMdl == null)
                {
                    if (bu.AddUser(mdl))
                    {
                        dr = this.dtLang.Select("ControlName='W0651'");
                        string sMsg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "新增成功";
                        MessageBox.Show(sMsg);
                        // The trimmed login name is passed to the template's shared notification,
                        // and this happens after both an add and an edit.
                        DoDelegEventCommon(new string[] { sUserName });
                    }
                    else
                    {
                        dr = this.dtLang.Select("ControlName='W0652'");
                        string sMsg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "新增失败";
                        MessageBox.Show(sMsg);
                    }
                }
                else
                {
                    if (bu.UpdateUser(mdl))
                    {
                        dr = this.dtLang.Select("ControlName='W0653'");
                        string sMsg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "编辑成功";
                        MessageBox.Show(sMsg);
                        DoDelegEventCommon(new string[] { sUserName });
                    }
                    else
                    {
                        dr = this.dtLang.Select("ControlName='W0654'");
                        string sMsg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "编辑失败";
                        MessageBox.Show(sMsg);
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception text is shown, and the dialog stays open.
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
