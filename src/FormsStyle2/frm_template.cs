/*
 * Serves as a base form that translates its own control texts when it loads, and offers a
 * string-array event that subclasses or callers can raise. On Load, SetLanguage fetches word rows
 * keyed by the form's Name into dtLang. It then walks the control tree recursively, including
 * DataGridView column headers, and uses reflection to reach ContextMenuStrip and StatusStrip
 * fields that are not part of the Controls collection. Each row is matched by ControlName against
 * a component's Name, and the first match wins.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Text;
using System.Drawing.Imaging;
using System.Drawing;
using System.Reflection;

using UserAuthority.BLL;


namespace UserAuthority.FormsStyle2
{
    public class frm_template : System.Windows.Forms.Form
    {
        public delegate void DelegEvent(string[] p);
        /// <summary>
        /// Backing field for the explicit add/remove accessors of delegEventCommon.
        /// </summary>
        private DelegEvent _delegEventCommon;

        /// <summary>
        /// Public so that derived forms can read the words loaded for this form.
        /// </summary>
        public DataTable dtLang = new DataTable();//通用表

        private System.ComponentModel.IContainer components = null;

        public event DelegEvent delegEventCommon
        {
            add { _delegEventCommon += value; }
            remove { _delegEventCommon -= value; }
        }

        /// <summary>
        /// Calls the subscribers synchronously with p and does nothing when there are none. An
        /// exception thrown by a subscriber reaches the caller.
        /// </summary>
        public void DoDelegEventCommon(string[] p)
        {
            try
            {
                if (_delegEventCommon != null)
                {
                    _delegEventCommon(p);
                }
            }
            catch
            {
                throw;
            }
        }

        public frm_template()
        {
            InitializeComponent();

            // This is subscribed before a derived constructor runs. As a result, translation
            // happens before any Load handler added by a derived form.
            this.Load += new EventHandler(AfterLoad);
        }



        private void AfterLoad(object sender, EventArgs e)
        {
            SetLanguage();
        }

        /// <summary>
        /// 根据多语言词库翻译窗体控件文本
        /// </summary>
        protected void SetLanguage()
        {
            
            try
            {
                B_WordBank bll = new B_WordBank();
                // Keyed by this.Name, so each form type's translations are looked up under its
                // designer name. If this call throws, dtLang keeps its previous contents.
                dtLang = bll.GetMultiLanguageWords(this.Name);
                if (dtLang != null && dtLang.Rows.Count > 0)
                {
                    ChgLang(this, dtLang);
                    ChgLang2(dtLang);//当是ContextMenuStrip StatusStrip的时候要
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message);
            }
        }

        private void ChgLang(Control ctl, DataTable dt)
        {

            string strCtlID = ctl.Name;
            DataRow[] ctlrows = dt.Select("ControlName='" + strCtlID + "'");

            // A stored literal backslash-r-backslash-n sequence becomes a real line break. For
            // example, the stored text "A\r\nB" shows on two lines.
            if (ctlrows.Length > 0) ctl.Text = ctlrows[0]["ControlText"].ToString().Replace("\\r\\n", "\r\n");

            foreach (Control c in ctl.Controls)
            {
                // The type test is exact, so column headers of a DataGridView subclass are not
                // translated. The recursion below still visits it as a plain control.
                if (c.GetType() == typeof(DataGridView))
                {
                    foreach (DataGridViewColumn Column in ((DataGridView)c).Columns)
                    {
                        strCtlID = Column.Name;
                        ctlrows = dt.Select("ControlName='" + strCtlID + "'");
                        if (ctlrows.Length > 0)
                        {
                            StringBuilder sb = new StringBuilder(ctlrows[0]["ControlText"].ToString());
                            sb.Replace("\\r\\n", "\r\n");
                            Column.HeaderText = sb.ToString();
                        }
                    }
                }

                ChgLang(c, dt);
            }
        }

        private void ChgLang2(DataTable dt)
        {
            Type type = GetType();
            // Uses the runtime type, so this finds the designer's private fields of the derived
            // form. Private fields declared only in base classes are not returned.
            FieldInfo[] fieldInfos = type.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            for (int i = 0; i < fieldInfos.Length; ++i)
            {
                // The match is on the exact type name. Only StatusStrip items whose exact type is
                // ToolStripStatusLabel are translated, and their text gets no line-break
                // conversion.
                switch (fieldInfos[i].FieldType.Name)
                {
                    case "ContextMenuStrip":
                        ContextMenuStrip cms = (ContextMenuStrip)fieldInfos[i].GetValue(this);
                        foreach (ToolStripItem tsmi in cms.Items)
                        {
                            DataRow[] ctlrows = dt.Select("ControlName='" + tsmi.Name + "'");
                            if (ctlrows.Length > 0)
                            {
                                StringBuilder sb = new StringBuilder(ctlrows[0]["ControlText"].ToString());
                                sb.Replace("\\r\\n", "\r\n");
                                tsmi.Text = sb.ToString();
                            }
                        }
                        break;
                    case "StatusStrip":
                        StatusStrip ss = (StatusStrip)fieldInfos[i].GetValue(this);
                        foreach (object item in ss.Items)
                        {
                            if (item.GetType() == typeof(ToolStripStatusLabel))
                            {
                                ToolStripStatusLabel tes = (ToolStripStatusLabel)item;
                                DataRow[] ctlrows = dt.Select("ControlName='" + tes.Name + "'");
                                if (ctlrows.Length > 0) tes.Text = ctlrows[0]["ControlText"].ToString();
                            }
                        }
                        break;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // frm_template
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Name = "frm_template";
            this.ResumeLayout(false);

        }

    }
}
