/*
 * A fixed-size options window for the GnuPG folder, the user's own private key and the default
 * sign and encrypt choices. ShowSettings opens it modally and disposes it when it closes. On load
 * it fills its fields from the shared settings, and it lists private keys only when GpgFunctions
 * reports GnuPG as configured. OK writes the fields back, saves the settings and then hands the
 * folder to GpgFunctions; Cancel only closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ExGPG
{
    public class ExGPGOptionsDialog : Form
    {
        private System.ComponentModel.IContainer components;
        private Label lblGpgPath;
        private Label lblKey;
        private Button butCancel;
        private Button butOk;
        public TextBox txtGpgPath;
        public ComboBox cmbKey;
        public CheckBox chkSignDefault;
        public CheckBox chkEncryptDefault;

        private void InitializeComponent()
        {
            this.lblGpgPath = new System.Windows.Forms.Label();
            this.lblKey = new System.Windows.Forms.Label();
            this.txtGpgPath = new System.Windows.Forms.TextBox();
            this.cmbKey = new System.Windows.Forms.ComboBox();
            this.chkSignDefault = new System.Windows.Forms.CheckBox();
            this.chkEncryptDefault = new System.Windows.Forms.CheckBox();
            this.butCancel = new System.Windows.Forms.Button();
            this.butOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblGpgPath
            // 
            this.lblGpgPath.AutoSize = true;
            this.lblGpgPath.Location = new System.Drawing.Point(8, 13);
            this.lblGpgPath.Name = "lblGpgPath";
            this.lblGpgPath.Size = new System.Drawing.Size(72, 13);
            this.lblGpgPath.TabIndex = 6;
            this.lblGpgPath.Text = "GnuPG folder:";
            // 
            // lblKey
            // 
            this.lblKey.AutoSize = true;
            this.lblKey.Location = new System.Drawing.Point(8, 43);
            this.lblKey.Name = "lblKey";
            this.lblKey.Size = new System.Drawing.Size(48, 13);
            this.lblKey.TabIndex = 7;
            this.lblKey.Text = "Own key:";
            // 
            // txtGpgPath
            // 
            this.txtGpgPath.Location = new System.Drawing.Point(92, 10);
            this.txtGpgPath.Name = "txtGpgPath";
            this.txtGpgPath.Size = new System.Drawing.Size(300, 20);
            this.txtGpgPath.TabIndex = 0;
            // 
            // cmbKey
            // 
            this.cmbKey.DisplayMember = "Name";
            this.cmbKey.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbKey.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmbKey.Location = new System.Drawing.Point(92, 40);
            this.cmbKey.Name = "cmbKey";
            this.cmbKey.Size = new System.Drawing.Size(300, 21);
            this.cmbKey.TabIndex = 1;
            // 
            // chkSignDefault
            // 
            this.chkSignDefault.AutoSize = true;
            this.chkSignDefault.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkSignDefault.Location = new System.Drawing.Point(11, 72);
            this.chkSignDefault.Margin = new System.Windows.Forms.Padding(2);
            this.chkSignDefault.Name = "chkSignDefault";
            this.chkSignDefault.Size = new System.Drawing.Size(98, 17);
            this.chkSignDefault.TabIndex = 2;
            this.chkSignDefault.Text = "Sign by default";
            this.chkSignDefault.UseVisualStyleBackColor = true;
            // 
            // chkEncryptDefault
            // 
            this.chkEncryptDefault.AutoSize = true;
            this.chkEncryptDefault.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkEncryptDefault.Location = new System.Drawing.Point(11, 98);
            this.chkEncryptDefault.Margin = new System.Windows.Forms.Padding(2);
            this.chkEncryptDefault.Name = "chkEncryptDefault";
            this.chkEncryptDefault.Size = new System.Drawing.Size(113, 17);
            this.chkEncryptDefault.TabIndex = 3;
            this.chkEncryptDefault.Text = "Encrypt by default";
            this.chkEncryptDefault.UseVisualStyleBackColor = true;
            // 
            // butCancel
            // 
            this.butCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.butCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.butCancel.Location = new System.Drawing.Point(236, 128);
            this.butCancel.Name = "butCancel";
            this.butCancel.Size = new System.Drawing.Size(75, 23);
            this.butCancel.TabIndex = 5;
            this.butCancel.Text = "&Cancel";
            this.butCancel.UseVisualStyleBackColor = true;
            this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
            // 
            // butOk
            // 
            this.butOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.butOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.butOk.Location = new System.Drawing.Point(317, 128);
            this.butOk.Name = "butOk";
            this.butOk.Size = new System.Drawing.Size(75, 23);
            this.butOk.TabIndex = 4;
            this.butOk.Text = "&OK";
            this.butOk.UseVisualStyleBackColor = true;
            this.butOk.Click += new System.EventHandler(this.butOk_Click);
            // 
            // ExGPGOptionsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(402, 161);
            this.Controls.Add(this.lblGpgPath);
            this.Controls.Add(this.lblKey);
            this.Controls.Add(this.txtGpgPath);
            this.Controls.Add(this.cmbKey);
            this.Controls.Add(this.chkSignDefault);
            this.Controls.Add(this.chkEncryptDefault);
            this.Controls.Add(this.butOk);
            this.Controls.Add(this.butCancel);
            this.ForeColor = System.Drawing.Color.Black;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExGPGOptionsDialog";
            this.Text = "ExGPG Options";
            this.Load += new System.EventHandler(this.ExGPGOptionsDialog_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public ExGPGOptionsDialog()
        {
            InitializeComponent();
        }

        public static void ShowSettings()
        {
            using (ExGPGOptionsDialog dialog = new ExGPGOptionsDialog())
            {
                dialog.ShowDialog();
            }
        }

        private void ExGPGOptionsDialog_Load(object sender, EventArgs e)
        {
            CenterToScreen();
            txtGpgPath.Text = Context.Instance.Settings.GpgPath;
            chkSignDefault.Checked = Context.Instance.Settings.SignDefault;
            chkEncryptDefault.Checked = Context.Instance.Settings.EncryptDefault;

            // Without a configured GnuPG the key list stays empty, so OK leaves the stored key id
            // unchanged.
            if (GpgFunctions.IsGpgConfigured)
            {
                foreach (GpgKey key in GpgFunctions.ListPrivateKeys())
                {
                    cmbKey.Items.Add(key);
                    // Selects the key whose Id matches the saved one; if several keys match, the
                    // last one listed stays selected.
                    if (key.Id == Context.Instance.Settings.UserKeyId)
                    {
                        cmbKey.SelectedItem = key;
                    }
                }
            }
        }

        private void butOk_Click(object sender, EventArgs e)
        {
            Context.Instance.Settings.GpgPath = txtGpgPath.Text;
            // With no key selected, the stored key id is kept rather than cleared.
            if (cmbKey.SelectedItem != null)
            {
                Context.Instance.Settings.UserKeyId = ((GpgKey)cmbKey.SelectedItem).Id;
            }
            Context.Instance.Settings.SignDefault = chkSignDefault.Checked;
            Context.Instance.Settings.EncryptDefault = chkEncryptDefault.Checked;
            Context.Instance.Settings.Save();
            // GpgFunctions gets the folder as well, so its path matches the text that was just
            // saved.
            GpgFunctions.GpgPath = txtGpgPath.Text;

            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void butCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
