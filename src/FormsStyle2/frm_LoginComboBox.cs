/*
 * Login dialog: on load it fills the user-name combo box from bl.GetUser() and puts the user name
 * and password from bl.LoadUserAccount into the fields. On OK it passes the trimmed name, the
 * password and both remember flags to bl.ChkLogin. The dialog closes with DialogResult.OK only
 * when that call returns true.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

namespace UserAuthority.FormsStyle2
{
    public partial class frm_LoginComboBox : UserAuthority.FormsStyle2.frm_template
    {
        UserAuthority.BLL.B_Login bl = new UserAuthority.BLL.B_Login();

        public frm_LoginComboBox()
        {
            InitializeComponent();
        }

        private void frm_LoginComboBox_Load(object sender, EventArgs e)
        {
            try
            {
                this.cbUserName.DataSource = bl.GetUser();
                this.cbUserName.DisplayMember = "UserName";
                this.cbUserName.ValueMember = "UserName";

                string sUser = string.Empty;
                string sPwd = string.Empty;
                bl.LoadUserAccount(ref sUser, ref sPwd);
                this.cbUserName.Text = sUser;
                this.txtPassword.Text = sPwd;
                // A null or empty loaded value leaves its box unticked, so each remember box
                // starts out matching what was loaded.
                this.chkRememberUser.Checked = !string.IsNullOrEmpty(sUser);
                this.chkRememberPassword.Checked = !string.IsNullOrEmpty(sPwd);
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
                if (bl.ChkLogin(this.cbUserName.Text.Trim(), this.txtPassword.Text, this.chkRememberUser.Checked, this.chkRememberPassword.Checked, this))
                {
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                // Only an exception from ChkLogin reaches here; a false result just leaves the
                // dialog open. The password is selected and focused so it can be retyped at once.
                MessageBox.Show(ex.Message);
                this.txtPassword.SelectAll();
                this.txtPassword.Focus();
            }
        }
    }
}
