/*
 * Provides the add/edit dialog for one user group: the parameterless constructor leaves the model
 * field null so the form works in add mode, while the model-taking constructor switches Load and
 * the OK handler to edit mode. Load copies the model into the text boxes, and btnOK_Click
 * validates the input, builds a fresh UserGroupModel and hands it to B_User as either an add or an
 * update. Every message is looked up in dtLang by ControlName, and the hard-coded Chinese text is
 * used only when no row matches. Subscribers to AddComplete hear about each successful save.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace UserAuthority.FormsStyle2
{
    public partial class frm_UserAGroup : UserAuthority.FormsStyle2.frm_template
    {
        /// <summary>
        /// Handlers receive the trimmed group number that was just saved, on both add and edit.
        /// </summary>
        public delegate void DelegAddComplete(string pGroupNo);

        public event DelegAddComplete AddComplete;

        UserAuthority.BLL.B_User bu = new UserAuthority.BLL.B_User();

        /// <summary>
        /// A null value means add mode and a non-null value means edit mode; both Load and
        /// btnOK_Click branch on this.
        /// </summary>
        UserAuthority.Model.UserGroupModel _UserGroupMdl = null;

        /// <summary>
        /// Scratch result of the most recent dtLang lookup; each message lookup overwrites it.
        /// </summary>
        System.Data.DataRow[] dr = null;

        public frm_UserAGroup()
        {
            InitializeComponent();

        }

        public frm_UserAGroup(UserAuthority.Model.UserGroupModel pUgm)
        {
            InitializeComponent();
            // Only the field is stored here, and the controls are filled later in Load.
            _UserGroupMdl = pUgm;
        }

        private void frm_UserAGroup_Load(object sender, EventArgs e)
        {
            try
            {
                if (_UserGroupMdl != null)
                {
                    // A matching row supplies the localized title, and an empty result falls back
                    // to the default text.
                    dr = this.dtLang.Select("ControlName='W0647'");
                    string sTitle = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "编辑角色";
                    this.Text = sTitle;

                    this.txtGroupNo.Text = _UserGroupMdl.GroupNo;
                    // The group number is the key that is updated, so it cannot be changed while
                    // editing.
                    this.txtGroupNo.ReadOnly = true;
                    this.txtGroupName.Focus();
                    this.txtGroupName.Text = _UserGroupMdl.GroupName;
                    this.txtGroupNameText.Text = _UserGroupMdl.GroupNameText;
                    this.txtNotes.Text = _UserGroupMdl.Notes;
                    // IsValid is stored as an int, so 1 ticks the box and any other value leaves
                    // it clear.
                    this.chkIsValid.Checked = _UserGroupMdl.IsValid == 1;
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
                #region 检测
                // Whitespace-only input counts as empty here, just as it does for the name check
                // below.
                if (string.IsNullOrWhiteSpace(txtGroupNo.Text))
                {
                    dr = this.dtLang.Select("ControlName='W0648'");
                    string sMsg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "请输入角色编号";
                    MessageBox.Show(sMsg);
                    txtGroupNo.Focus();
                    return;
                }
                if (string.IsNullOrWhiteSpace(txtGroupNameText.Text))
                {
                    dr = this.dtLang.Select("ControlName='W0649'");
                    string sMsg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "请输入角色名称";
                    MessageBox.Show(sMsg);
                    txtGroupNameText.Focus();
                    return;
                }


                // The duplicate check runs only when adding, because in edit mode the number is
                // read-only and is expected to exist already.
                if (_UserGroupMdl == null)
                {
                    if (bu.CheckGroupNoIfExists(this.txtGroupNo.Text.Trim()))
                    {
                        dr = this.dtLang.Select("ControlName='W0650'");
                        string sMsg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "该角色编号已存在，请重新输入";
                        MessageBox.Show(sMsg);
                        this.txtGroupNo.SelectAll();
                        this.txtGroupNo.Focus();

                        return;
                    }
                }

                #endregion

                UserAuthority.Model.UserGroupModel mdl = new UserAuthority.Model.UserGroupModel();
                mdl.GroupNo = this.txtGroupNo.Text.Trim();
                // txtGroupName is hidden by the designer, so on add this stays empty and on edit
                // it returns the value Load copied in.
                mdl.GroupName = txtGroupName.Text.Trim();
                mdl.GroupNameText = this.txtGroupNameText.Text.Trim();

                mdl.Notes = this.txtNotes.Text.Trim();
                // chkIsValid is hidden and starts checked, so an added group always gets 1, while
                // an edited group keeps its loaded value.
                mdl.IsValid = this.chkIsValid.Checked ? 1 : 0;

                if (_UserGroupMdl == null)
                {
                    if (bu.AddGroup(mdl))
                    {
                        dr = this.dtLang.Select("ControlName='W0651'");
                        string sMsg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "新增成功";
                        MessageBox.Show(sMsg);

                        // The null check avoids calling the event when nobody has subscribed.
                        if (AddComplete != null)
                        {
                            AddComplete(txtGroupNo.Text.Trim());
                        }
                    }
                    else
                    {
                        dr = this.dtLang.Select("ControlName='W0652'");
                        string sMsg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "新增失败";
                        MessageBox.Show(sMsg);
                        // On failure the handler stops without raising AddComplete.
                        return;
                    }
                }
                else
                {
                    if (bu.UpdateGroup(mdl))
                    {
                        dr = this.dtLang.Select("ControlName='W0653'");
                        string sMsg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "编辑成功";
                        MessageBox.Show(sMsg);

                        if (AddComplete != null)
                        {
                            AddComplete(txtGroupNo.Text.Trim());
                        }
                    }
                    else
                    {
                        dr = this.dtLang.Select("ControlName='W0654'");
                        string sMsg = dr.Length > 0 ? dr[0]["ControlText"].ToString() : "编辑失败";
                        MessageBox.Show(sMsg);
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from B_User, is shown in full rather than being
                // passed up.
                MessageBox.Show(ex.ToString());
            }
        }
    }
}
