/*
 * An Outlook form region that shows the signature status of an opened mail of message class
 * IPM.Note. It adjoins the mail's normal view and is not shown when composing. The nested factory
 * fills its manifest once. Before each display it raises FormRegionInitializing, and its own
 * handler cancels the region unless the item is a MailItem that SignatureHandler can handle. When
 * the region is shown, SignatureHandler handles the mail through Executor, and the text box takes
 * the resulting status text and colour.
 */
namespace ExGPG
{
    using Microsoft.Office.Interop.Outlook;
    using Microsoft.Office.Tools.Outlook;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    [ToolboxItem(false)]
    internal class GpgStatusDisplay : FormRegionControl
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label StatusLabel;
        public System.Windows.Forms.TextBox StatusTextbox;

        public GpgStatusDisplay(Microsoft.Office.Interop.Outlook.FormRegion formRegion)
            : base(formRegion)
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void GpgStatusDisplay_FormRegionShowing(object sender, EventArgs e)
        {
            // Items that are not mails leave the text box empty on its white background.
            if (this.OutlookItem is MailItem)
            {
                var mail = (MailItem)this.OutlookItem;
                // The check runs again each time the region is shown, on the mail captured by the
                // lambda.
                var output = Executor.Execute(() => SignatureHandler.Instance.Handle(mail));
                StatusTextbox.Text = output.Status;
                StatusTextbox.BackColor = output.ResultColor;
            }
        }

        private void GpgStatusDisplay_FormRegionClosed(object sender, EventArgs e)
        {
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.StatusLabel = new System.Windows.Forms.Label();
            this.StatusTextbox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // StatusLabel
            // 
            this.StatusLabel.AutoSize = true;
            this.StatusLabel.Location = new System.Drawing.Point(3, 8);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(40, 13);
            this.StatusLabel.TabIndex = 1;
            this.StatusLabel.Text = "Status:";
            // 
            // StatusTextbox
            // 
            this.StatusTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.StatusTextbox.BackColor = System.Drawing.Color.White;
            this.StatusTextbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.StatusTextbox.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StatusTextbox.Location = new System.Drawing.Point(65, 3);
            this.StatusTextbox.Multiline = true;
            this.StatusTextbox.Name = "StatusTextbox";
            this.StatusTextbox.ReadOnly = true;
            this.StatusTextbox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.StatusTextbox.Size = new System.Drawing.Size(1071, 95);
            this.StatusTextbox.TabIndex = 0;
            // 
            // GpgStatusDisplay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.StatusLabel);
            this.Controls.Add(this.StatusTextbox);
            this.ForeColor = System.Drawing.Color.Black;
            this.Name = "GpgStatusDisplay";
            this.Size = new System.Drawing.Size(1139, 101);
            this.FormRegionShowing += new System.EventHandler(this.GpgStatusDisplay_FormRegionShowing);
            this.FormRegionClosed += new System.EventHandler(this.GpgStatusDisplay_FormRegionClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private static void InitializeManifest(Microsoft.Office.Tools.Outlook.FormRegionManifest manifest)
        {
            manifest.FormRegionName = "GpgStatusDisplay";
            // Adjoining places the region under the item's normal view instead of replacing it;
            // ShowInspectorCompose false keeps it out of compose windows.
            manifest.FormRegionType = Microsoft.Office.Tools.Outlook.FormRegionType.Adjoining;
            manifest.ShowInspectorCompose = false;
            manifest.Title = "ExGPG Signature";
        }

        #endregion

        #region Factory Class

        /// <summary>
        /// These attributes register the region by name for IPM.Note items; for each such item
        /// Outlook asks IsDisplayedForItem whether to show it.
        /// </summary>
        [FormRegionName("ExGPG.GpgStatusDisplay")]
        [FormRegionMessageClass("IPM.Note")]
        public class GpgStatusDisplayFactory : IFormRegionFactory
        {
            public event EventHandler<FormRegionInitializingEventArgs> FormRegionInitializing;

            private Microsoft.Office.Tools.Outlook.FormRegionManifest _Manifest;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public GpgStatusDisplayFactory()
            {
                // The static InitializeManifest fills the manifest once per factory, and the
                // factory subscribes its own initializing handler so that IsDisplayedForItem
                // consults it.
                this._Manifest = new Microsoft.Office.Tools.Outlook.FormRegionManifest();
                GpgStatusDisplay.InitializeManifest(this._Manifest);
                this.FormRegionInitializing += new System.EventHandler<Microsoft.Office.Tools.Outlook.FormRegionInitializingEventArgs>(this.GpgStatusDisplayFactory_FormRegionInitializing);
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Microsoft.Office.Tools.Outlook.FormRegionManifest Manifest
            {
                get
                {
                    return this._Manifest;
                }
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            Microsoft.Office.Tools.Outlook.IFormRegion Microsoft.Office.Tools.Outlook.IFormRegionFactory.CreateFormRegion(Microsoft.Office.Interop.Outlook.FormRegion formRegion)
            {
                GpgStatusDisplay form = new GpgStatusDisplay(formRegion);
                form.Factory = this;
                return form;
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            byte[] Microsoft.Office.Tools.Outlook.IFormRegionFactory.GetFormRegionStorage(object outlookItem, Microsoft.Office.Interop.Outlook.OlFormRegionMode formRegionMode, Microsoft.Office.Interop.Outlook.OlFormRegionSize formRegionSize)
            {
                // Throws on any call; this region is built in code by CreateFormRegion, not from a
                // stored layout.
                throw new System.NotSupportedException();
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            bool Microsoft.Office.Tools.Outlook.IFormRegionFactory.IsDisplayedForItem(object outlookItem, Microsoft.Office.Interop.Outlook.OlFormRegionMode formRegionMode, Microsoft.Office.Interop.Outlook.OlFormRegionSize formRegionSize)
            {
                // The args start with Cancel false, so the region is shown unless a handler sets
                // Cancel; with no subscriber it is shown.
                if ((this.FormRegionInitializing != null))
                {
                    Microsoft.Office.Tools.Outlook.FormRegionInitializingEventArgs cancelArgs = new Microsoft.Office.Tools.Outlook.FormRegionInitializingEventArgs(outlookItem, formRegionMode, formRegionSize, false);
                    this.FormRegionInitializing(this, cancelArgs);
                    return !(cancelArgs.Cancel);
                }
                else
                {
                    return true;
                }
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            string Microsoft.Office.Tools.Outlook.IFormRegionFactory.Kind
            {
                get
                {
                    return "FormRegion.WindowsForms";
                }
            }

            private void GpgStatusDisplayFactory_FormRegionInitializing(object sender, FormRegionInitializingEventArgs e)
            {
                MailItem mail = e.OutlookItem as MailItem;
                // Cancel becomes true for items that are not mails and for mails that
                // SignatureHandler cannot handle.
                e.Cancel = mail == null || !SignatureHandler.Instance.CanHandle(mail);
            }
        }

        #endregion
    }
}
