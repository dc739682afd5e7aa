/*
 * Small fixed-size dialog that asks whether to sign and whether to encrypt before sending. The
 * caller reads the public chkSign and chkEncrypt boxes after the dialog closes; OK sets
 * DialogResult.OK and Dont Send sets Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Principal;

namespace ExGPG
{
    public class CryptDialog : Form
    {
        private System.ComponentModel.IContainer components;
        private Button butNoSend;
        private Button butOk;
        public CheckBox chkSign;
        public CheckBox chkEncrypt;

        /// <summary>
        /// Builds the controls in code. Sign starts checked and Encrypt unchecked, and ControlBox
        /// is off, so the title bar shows no close button.
        /// </summary>
        private void InitializeComponent()
        {
            this.butNoSend = new System.Windows.Forms.Button();
            this.butOk = new System.Windows.Forms.Button();
            this.chkSign = new System.Windows.Forms.CheckBox();
            this.chkEncrypt = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // butNoSend
            // 
            this.butNoSend.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.butNoSend.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.butNoSend.Location = new System.Drawing.Point(8, 84);
            this.butNoSend.Name = "butNoSend";
            this.butNoSend.Size = new System.Drawing.Size(75, 23);
            this.butNoSend.TabIndex = 3;
            this.butNoSend.Text = "Dont &Send";
            this.butNoSend.UseVisualStyleBackColor = true;
            this.butNoSend.Click += new System.EventHandler(this.butNoSend_Click);
            // 
            // butOk
            // 
            this.butOk.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.butOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.butOk.Location = new System.Drawing.Point(89, 84);
            this.butOk.Name = "butOk";
            this.butOk.Size = new System.Drawing.Size(75, 23);
            this.butOk.TabIndex = 4;
            this.butOk.Text = "&OK";
            this.butOk.UseVisualStyleBackColor = true;
            this.butOk.Click += new System.EventHandler(this.butOk_Click);
            // 
            // chkSign
            // 
            this.chkSign.AutoSize = true;
            this.chkSign.Checked = true;
            this.chkSign.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkSign.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkSign.Location = new System.Drawing.Point(11, 10);
            this.chkSign.Margin = new System.Windows.Forms.Padding(2);
            this.chkSign.Name = "chkSign";
            this.chkSign.Size = new System.Drawing.Size(44, 17);
            this.chkSign.TabIndex = 0;
            this.chkSign.Text = "Sign";
            this.chkSign.UseVisualStyleBackColor = true;
            // 
            // chkEncrypt
            // 
            this.chkEncrypt.AutoSize = true;
            this.chkEncrypt.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.chkEncrypt.Location = new System.Drawing.Point(11, 40);
            this.chkEncrypt.Margin = new System.Windows.Forms.Padding(2);
            this.chkEncrypt.Name = "chkEncrypt";
            this.chkEncrypt.Size = new System.Drawing.Size(59, 17);
            this.chkEncrypt.TabIndex = 1;
            this.chkEncrypt.Text = "Encrypt";
            this.chkEncrypt.UseVisualStyleBackColor = true;
            this.chkEncrypt.CheckedChanged += new System.EventHandler(this.chkEncrypt_CheckedChanged);
            // 
            // CryptDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(176, 117);
            this.ControlBox = false;
            this.Controls.Add(this.chkEncrypt);
            this.Controls.Add(this.chkSign);
            this.Controls.Add(this.butOk);
            this.Controls.Add(this.butNoSend);
            this.ForeColor = System.Drawing.Color.Black;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "CryptDialog";
            this.Text = "ExGPG Action";
            this.Load += new System.EventHandler(this.CryptDialog_Load);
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
 
        public CryptDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Centers the dialog on the screen, not on its owner, each time it loads.
        /// </summary>
        private void CryptDialog_Load(object sender, EventArgs e)
        {
            CenterToScreen();
        }

        private void txtPassphrase_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void chkEncrypt_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void butOk_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            Close();
        }

        private void butNoSend_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
