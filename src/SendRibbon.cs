/*
 * Adds Sign and Encrypt toggle buttons to the new-mail compose tab, after the built-in Send group,
 * and keeps them in sync with per-item flags. On load, the flags come from the item's user
 * properties when present and otherwise from the settings defaults, and they are written back.
 * Each click stores the button's new state on the item. Current items that are not a MailItem are
 * ignored.
 */
using System;

using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Drawing;

namespace ExGPG {
    public class SendRibbon : OfficeRibbon {
        private System.ComponentModel.IContainer components;
        internal RibbonTab tab1;
        internal RibbonGroup sendGroup;
        internal RibbonToggleButton signButton;
        internal RibbonToggleButton encryptButton;

        public SendRibbon() {
            InitializeComponent();
        }

        #region Component Designer generated code
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.tab1 = new Microsoft.Office.Tools.Ribbon.RibbonTab();
            this.sendGroup = new Microsoft.Office.Tools.Ribbon.RibbonGroup();
            this.signButton = new Microsoft.Office.Tools.Ribbon.RibbonToggleButton();
            this.encryptButton = new Microsoft.Office.Tools.Ribbon.RibbonToggleButton();
            this.tab1.SuspendLayout();
            this.sendGroup.SuspendLayout();
            this.SuspendLayout();

            this.tab1.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.tab1.ControlId.OfficeId = "TabNewMailMessage";
            this.tab1.Groups.Add(this.sendGroup);
            this.tab1.Label = "TabNewMailMessage";
            this.tab1.Name = "tab1";

            this.sendGroup.Items.Add(this.signButton);
            this.sendGroup.Items.Add(this.encryptButton);
            this.sendGroup.Label = "ExGPG";
            this.sendGroup.Name = "sendGroup";
            this.sendGroup.Position = Microsoft.Office.Tools.Ribbon.RibbonPosition.AfterOfficeId("GroupSend");

            this.signButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.signButton.Image = global::ExGPG.Properties.Resources.Sign;
            this.signButton.Label = "Sign";
            this.signButton.Name = "signButton";
            this.signButton.ShowImage = true;
            this.signButton.Click += new System.EventHandler<Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs>(this.signButton_Click);

            this.encryptButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.encryptButton.Image = global::ExGPG.Properties.Resources.Encrypt;
            this.encryptButton.Label = "Encrypt";
            this.encryptButton.Name = "encryptButton";
            this.encryptButton.ShowImage = true;
            this.encryptButton.Click += new System.EventHandler<Microsoft.Office.Tools.Ribbon.RibbonControlEventArgs>(this.encryptButton_Click);

            this.Name = "SendRibbon";
            this.RibbonType = "Microsoft.Outlook.Mail.Compose";
            this.Tabs.Add(this.tab1);
            this.Load += new System.EventHandler<Microsoft.Office.Tools.Ribbon.RibbonUIEventArgs>(this.SendRibbon_Load);
            this.tab1.ResumeLayout(false);
            this.tab1.PerformLayout();
            this.sendGroup.ResumeLayout(false);
            this.sendGroup.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        private void SendRibbon_Load(object sender, RibbonUIEventArgs e) {
            Outlook.MailItem item = Globals.ThisAddIn.Application.ActiveInspector().CurrentItem as Outlook.MailItem;

            if (item != null) {
                // A missing user property means the item was never flagged, so the setting default
                // applies. Writing it back below makes later loads read the stored value.
                bool sign = item.UserProperties[MailItemExtension.SignProperty] != null ? item.GetSign() :
                            Context.Instance.Settings.SignDefault;
                bool encrypt = item.UserProperties[MailItemExtension.EncryptProperty] != null ? item.GetEncrypt() :
                               Context.Instance.Settings.EncryptDefault;

                item.SetSign(sign);
                item.SetEncrypt(encrypt);

                signButton.Checked = sign;
                encryptButton.Checked = encrypt;
            }
        }

        /// <summary>
        /// Checked already reflects the toggled state when Click fires, so it is copied straight to
        /// the item.
        /// </summary>
        private void signButton_Click(object sender, RibbonControlEventArgs e) {
            Outlook.MailItem item = Globals.ThisAddIn.Application.ActiveInspector().CurrentItem as Outlook.MailItem;

            if (item != null) {
                item.SetSign(signButton.Checked);
            }
        }

        private void encryptButton_Click(object sender, RibbonControlEventArgs e) {
            Outlook.MailItem item = Globals.ThisAddIn.Application.ActiveInspector().CurrentItem as Outlook.MailItem;

            if (item != null) {
                item.SetEncrypt(encryptButton.Checked);
            }
        }
    }   
}
