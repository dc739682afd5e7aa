/*
 * Shows a mail item that EncryptionHandler accepts, as an Outlook replacement form region. When
 * the region is shown, the handler's output is decoded as MIME and fills the header fields, the
 * body, the status and an attachment list. Each attachment list item carries a Model.Attached tag,
 * and the open, save and "decrypt and save" paths all read their data from it. Reply buttons quote
 * the displayed text into a new mail, and "decrypt and save" writes the displayed body and
 * attachments back into the mail. The nested factory cancels the region for any item that is not a
 * MailItem the handler accepts.
 */
namespace ExGPG
{
    using Microsoft.Office.Interop.Outlook;
    using Microsoft.Office.Tools.Outlook;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Security;
    using System.Security.Permissions;
    using System.Windows.Forms;

    /// <summary>
    /// Keeps this control out of the designer toolbox.
    /// </summary>
    [ToolboxItem(false)]
    internal class GpgMessageDisplay : FormRegionControl
    {
        /// <summary>
        /// Set only in FormRegionShowing when the item is a MailItem; every other handler reads it
        /// and relies on that branch having run.
        /// </summary>
        public MailItem _mail;
        /// <summary>
        /// Extensions are compared against the lower-cased result of Path.GetExtension, so
        /// "setup.EXE" matches ".exe" and triggers the warning prompt in OpenAttachment.
        /// </summary>
        private static readonly string[] _programExtensions = new[] { ".exe", ".com", ".bat", ".cmd", ".pif", ".scr", ".msi", ".cpl", ".hta", ".jar", ".js", ".jse", ".vbs", ".vbe", ".wsf", ".wsh", ".ps1", ".lnk", ".reg" };
        /// <summary>
        /// Static, so all regions share it. Keys are temp batch file paths built only from the
        /// attachment's file name, so same-named attachments from different messages map to one
        /// entry. Entries are overwritten, never removed.
        /// </summary>
        private static readonly Dictionary<string, Process> _openedAttachments = new Dictionary<string, Process>();

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label AttachementLabel;
        private System.Windows.Forms.Label MessageLabel;
        private System.Windows.Forms.Label StatusLabel;
        private System.Windows.Forms.ListView AttachementListView;
        public System.Windows.Forms.TextBox MessageTextbox;
        public System.Windows.Forms.TextBox StatusTextbox;
        private System.Windows.Forms.ImageList attachementImageList;
        private System.Windows.Forms.ContextMenuStrip AttachmentsContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.Label SubjectLabel;
        private System.Windows.Forms.Label CarbonCopyLabel;
        private System.Windows.Forms.Label RecipientsLabel;
        private System.Windows.Forms.Label SenderLabel;
        public System.Windows.Forms.TextBox CarbonCopyTextbox;
        public System.Windows.Forms.TextBox RecipientsTextbox;
        public System.Windows.Forms.TextBox SubjectTextbox;
        public System.Windows.Forms.TextBox SenderTextbox;
        public System.Windows.Forms.Button SaveButton;
        public System.Windows.Forms.Button ReplyButton;
        public System.Windows.Forms.Button ReplyAll;

        public GpgMessageDisplay(Microsoft.Office.Interop.Outlook.FormRegion formRegion)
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

        /// <summary>
        /// Zoom handlers are attached before decoding, so they work even when the handler declines
        /// the item and the fields stay empty.
        /// </summary>
        private void GpgMessageDisplay_FormRegionShowing(object sender, EventArgs e)
        {
            this.MessageTextbox.MouseWheel += Textbox_MouseWheel;
            this.StatusTextbox.MouseWheel += Textbox_MouseWheel;
            this.MessageTextbox.KeyDown += Textbox_KeyDown;
            this.StatusTextbox.KeyDown += Textbox_KeyDown;

            if (this.OutlookItem is MailItem)
            {
                this._mail = (MailItem)this.OutlookItem;

                // When the handler declines the item, Display is not called and all text boxes and
                // the attachment list stay blank.
                if (EncryptionHandler.Instance.CanHandle(this._mail))
                {
                    // The output's Data, Status, ResultColor and Result drive everything Display
                    // shows.
                    var output = Executor.Execute(() => EncryptionHandler.Instance.Handle(this._mail));
                    Display(output);
                }
            }
        }

        /// <summary>
        /// A null items argument is treated as an empty sequence. The mail's own attachments are
        /// listed first, skipping names in Constants.GpgMimeFilenames, then the decoded MIME parts.
        /// ImageIndex is the numeric Type value, which selects one of the six images in
        /// attachementImageList by position.
        /// </summary>
        private void AddAttachments(IEnumerable<Model.MimeItem> items = null)
        {
            ListViewItem listItem = null;
            foreach (Attachment attachment in this._mail.Attachments)
            {
                if (Constants.GpgMimeFilenames.Contains(attachment.FileName))
                    continue;

                var attach = new Model.AttachedFile(attachment);
                listItem = new ListViewItem(attach.PlainFilename);
                listItem.ImageIndex = (int)attach.Type;
                listItem.Tag = attach;
                AttachementListView.Items.Add(listItem);
            }

            foreach (var m in items ?? new Model.MimeItem[0])
            {
                var attach = new Model.AttachedMime(m);
                listItem = new ListViewItem(attach.PlainFilename);
                listItem.ImageIndex = (int)attach.Type;
                listItem.Tag = attach;
                AttachementListView.Items.Add(listItem);
            }
        }

        /// <summary>
        /// The MIME decoder is built before the result is checked, so its attachments are added
        /// even on Error or Canceled, while the body then falls back to the raw mail body.
        /// </summary>
        private void Display(GpgOutput output)
        {
            var message = new Model.MimeDecoder(output.Data);
            StatusTextbox.Text = output.Status;
            StatusTextbox.BackColor = output.ResultColor;

            SubjectTextbox.Text = _mail.Subject;
            SenderTextbox.Text = string.Concat(_mail.SenderName, ": ", _mail.SenderEmailAddress);
            // Recipients are joined with a comma and space, so two names "A" and "B" display as
            // "A, B".
            RecipientsTextbox.Text = string.Join(", ", _mail.GetRecipientsSimple().ToArray());
            CarbonCopyTextbox.Text = _mail.CC;
            
            switch (output.Result)
            {
                case GpgResult.Error:
                case GpgResult.Canceled:
                    MessageTextbox.Text = _mail.Body;
                    break;
                default:
                    MessageTextbox.Text = message.Body;
                    break;
            }

            AddAttachments(message.Attachments);
        }

        private void GpgMessageDisplay_FormRegionClosed(object sender, EventArgs e)
        {
        }
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.OpenSelectedAttachment();
        }
        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.SaveSelectedAttachment();
        }

        /// <summary>
        /// Only the first selected item is used; with no selection nothing happens.
        /// </summary>
        private void OpenSelectedAttachment()
        {
            if(this.AttachementListView.SelectedItems.Count > 0)
            {
                var listItem = this.AttachementListView.SelectedItems[0];
                OpenAttachment(listItem);
            }
        }
        
        private void SaveSelectedAttachment()
        {
            if (this.AttachementListView.SelectedItems.Count > 0)
            {
                var listItem = this.AttachementListView.SelectedItems[0];
                SaveAttachment(listItem);
            }
        }

        /// <summary>
        /// Opens an attachment by writing a plain copy to the temp folder and launching it through
        /// a hidden batch script that deletes both files after the viewer exits.
        /// </summary>
        private void OpenAttachment(ListViewItem listItem)
        {
            var attach = (Model.Attached)listItem.Tag;
            // GetFileName drops any directory parts of the stored name, so the copy lands directly
            // in the temp folder; an empty result aborts the open.
            var fileName = Path.GetFileName(attach.PlainFilename);
            if (string.IsNullOrEmpty(fileName))
                return;

            // The prompt appears only for listed extensions. "report.PDF" lowers to ".pdf", which
            // is not listed, so it opens without asking.
            if (_programExtensions.Contains(Path.GetExtension(fileName).ToLower()) &&
                MessageBox.Show("Warning, " + fileName + " can run a program on your computer. Open it only if you trust its sender. Do you wish to open it?", "ExGPG", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return;

            // For "a.txt" the copy is "<temp>\a.txt" and the script is "<temp>\a.txt.bat"; the
            // script path is also the dictionary key.
            var outputFile = Path.Combine(Path.GetTempPath(), fileName);
            var batFile = outputFile + ".bat";

            Process opened;
            // If a process for this script is still running, the same file is already open, so
            // nothing is rewritten or relaunched. TryGetValue leaves opened null when there is no
            // entry.
            if (_openedAttachments.TryGetValue(batFile, out opened) && !opened.HasExited)
                //This attachment is still open, so don't bother doing anything
                return;
            // A finished process from an earlier open is disposed before the entry is replaced.
            if (opened != null)
                opened.Dispose();

            // Any stale copy is removed first, so SavePlain writes a fresh file.
            if (File.Exists(outputFile))
                File.Delete(outputFile);

            Executor.Execute(() => attach.SavePlain(outputFile));

            //The attachment is opened through a batch file that waits for its viewer, then removes the temporary copy.
            var quotedOutputFile = "\"" + outputFile.Replace("%", "%%") + "\"";
            // Inside a batch file a single % starts a variable expansion, so it is doubled;
            // "50%.txt" is written as "50%%.txt". Quotes keep paths with spaces intact.
            var quotedBatFile = "\"" + batFile.Replace("%", "%%") + "\"";
            // start takes the first quoted argument as a window title, so the empty "" title lets
            // the quoted file path be treated as the target. /wait holds the script until the
            // viewer closes, then it deletes the copy and itself.
            File.WriteAllText(batFile, "start \"\" /wait " + quotedOutputFile + Environment.NewLine + "del " + quotedOutputFile + Environment.NewLine + "del " + quotedBatFile);

            var p = new Process();
            // UseShellExecute with a hidden window runs cmd without showing a console.
            p.StartInfo = new ProcessStartInfo("cmd", "/C \"" + batFile + "\"") { UseShellExecute = true, WindowStyle = ProcessWindowStyle.Hidden };
            p.Start();
            // Recorded so a repeated open of the same name is ignored while this process lives.
            _openedAttachments[batFile] = p;
        }

        /// <summary>
        /// The dialog starts with the plain file name; cancelling writes nothing.
        /// </summary>
        private void SaveAttachment(ListViewItem listItem)
        {
            var attach = (Model.Attached)listItem.Tag;

            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Save attachment";
            saveFileDialog.FileName = attach.PlainFilename;
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
                Executor.Execute(() => attach.SavePlain(saveFileDialog.FileName));
        }

        private void AttachementListView_DoubleClick(object sender, EventArgs e)
        {
            this.OpenSelectedAttachment();
        }
        #region Inline Event Handlers
        /// <summary>
        /// Ctrl plus the wheel over either text box zooms both by one point per notch direction.
        /// The Math.Max floor keeps the size at least 1, so 1.5 shrinks to 1, not 0.5.
        /// </summary>
        private void Textbox_MouseWheel(object sender, MouseEventArgs e)
        {
            if(Keyboard.IsKeyDown(Keys.LControlKey) || Keyboard.IsKeyDown(Keys.RControlKey))
            {
                if(e.Delta > 0)
                {
                    this.MessageTextbox.Font = new Font(this.MessageTextbox.Font.FontFamily, this.MessageTextbox.Font.Size + 1, this.MessageTextbox.Font.Style);
                    this.StatusTextbox.Font = this.MessageTextbox.Font;
                }
                else if(e.Delta < 0)
                {
                    this.MessageTextbox.Font = new Font(this.MessageTextbox.Font.FontFamily, Math.Max(1, this.MessageTextbox.Font.Size - 1), this.MessageTextbox.Font.Style);
                    this.StatusTextbox.Font = this.MessageTextbox.Font;
                }
            }
        }
        /// <summary>
        /// Keypad plus and minus zoom both boxes without needing Ctrl.
        /// </summary>
        private void Textbox_KeyDown(object sender, KeyEventArgs e)
        {
            switch(e.KeyCode)
            {
                case Keys.Add:
                    this.MessageTextbox.Font = new Font(this.MessageTextbox.Font.FontFamily, this.MessageTextbox.Font.Size + 1, this.MessageTextbox.Font.Style);
                    this.StatusTextbox.Font = this.MessageTextbox.Font;
                    break;
                case Keys.Subtract:
                    this.MessageTextbox.Font = new Font(this.MessageTextbox.Font.FontFamily, Math.Max(1, this.MessageTextbox.Font.Size - 1), this.MessageTextbox.Font.Style);
                    this.StatusTextbox.Font = this.MessageTextbox.Font;
                    break;
            }
        }
        #endregion

        #region External Button Events
        /// <summary>
        /// The reply body is replaced with the quoted decrypted text from MessageTextbox, then
        /// SetSign(true) and SetEncrypt(true) are applied before the reply is shown.
        /// </summary>
        private void ReplyButton_Click(object sender, EventArgs e)
        {
            var replyMail = this._mail.Reply();
            replyMail.Body = ShapeBodyForReply(this.MessageTextbox.Text);
            replyMail.SetSign(true);
            replyMail.SetEncrypt(true);
            replyMail.Display();
        }
        /// <summary>
        /// Splits on Environment.NewLine only. Non-blank lines get a "&gt; " prefix and
        /// whitespace-only lines become empty. Every line, including the last, ends with a newline,
        /// so "Hi\r\n  \r\nBye" becomes "&gt; Hi\r\n\r\n&gt; Bye\r\n".
        /// </summary>
        private string ShapeBodyForReply(string text)
        {
            string[] splitText = text.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.None);
            string output = string.Empty;

            foreach (string line in splitText)
            {
                if (line.Trim().Length > 0)
                    output += "> " + line + System.Environment.NewLine;
                else
                    output += System.Environment.NewLine;
            }

            return output;
        }
        private void SaveButton_Click(object sender, EventArgs e)
        {
            // Only a Yes answer changes the mail.
            if (MessageBox.Show("Warning, this will permanently decrypt the message and save it in your inbox. Do you wish to continue?", "ExGPG Decrypt", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                // Assigned before the try, so if a later step throws, this body change stays on
                // the in-memory item even though Save is not reached.
                this._mail.Body = MessageTextbox.Text;
                var saveFiles = new Dictionary<string, string>();
                try
                {
                    foreach (ListViewItem listItem in this.AttachementListView.Items)
                    {
                        var attach = (Model.Attached)listItem.Tag;
                        // The list index prefix keeps temp paths unique, so two attachments named
                        // "a.txt" at positions 0 and 1 become "0_a.txt" and "1_a.txt" and
                        // Dictionary.Add does not throw on a duplicate key.
                        var savePath = Path.Combine(Path.GetTempPath(), listItem.Index + "_" + Path.GetFileName(attach.PlainFilename));
                        attach.SavePlain(savePath);
                        saveFiles.Add(savePath, attach.PlainFilename);
                    }

                    // Removing while enumerating shifts the remaining indexes, so one pass can
                    // skip items; the outer loop repeats until the collection is empty.
                    while (this._mail.Attachments.Count > 0)
                    {
                        foreach (Attachment attach in this._mail.Attachments)
                            this._mail.Attachments.Remove(attach.Index);
                    }

                    // Each file is added by value at position 1, with its original plain file name
                    // as the display name, not the prefixed temp name.
                    foreach (var kv in saveFiles)
                        this._mail.Attachments.Add(kv.Key, OlAttachmentType.olByValue, 1, kv.Value);

                    this._mail.Save();
                }
                catch (System.Exception ex)
                {
                    // Any failure is reported with the full exception text, and the mail is not
                    // saved.
                    MessageBox.Show(ex.ToString());
                }
                finally
                {
                    // Runs whether or not saving succeeded, removing every temp copy recorded in
                    // saveFiles.
                    foreach (var kv in saveFiles)
                    {
                        if (File.Exists(kv.Key))
                            File.Delete(kv.Key);
                    }
                }
            }
        }
        /// <summary>
        /// Same as ReplyButton_Click, but starts from ReplyAll so all original recipients are
        /// included.
        /// </summary>
        private void ReplyAll_Click(object sender, EventArgs e)
        {
            var replyAllMail = this._mail.ReplyAll();
            replyAllMail.Body = ShapeBodyForReply(this.MessageTextbox.Text);
            replyAllMail.SetSign(true);
            replyAllMail.SetEncrypt(true);
            replyAllMail.Display();
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Lays out the header rows, attachment list, message and status boxes and buttons, and
        /// wires the menu, list, button and region events. The image list keys at positions 0 to 5
        /// are the images picked by attach.Type in AddAttachments.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GpgMessageDisplay));
            this.AttachementLabel = new System.Windows.Forms.Label();
            this.MessageLabel = new System.Windows.Forms.Label();
            this.StatusLabel = new System.Windows.Forms.Label();
            this.AttachementListView = new System.Windows.Forms.ListView();
            this.AttachmentsContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.attachementImageList = new System.Windows.Forms.ImageList(this.components);
            this.MessageTextbox = new System.Windows.Forms.TextBox();
            this.StatusTextbox = new System.Windows.Forms.TextBox();
            this.SubjectLabel = new System.Windows.Forms.Label();
            this.CarbonCopyLabel = new System.Windows.Forms.Label();
            this.RecipientsLabel = new System.Windows.Forms.Label();
            this.SenderLabel = new System.Windows.Forms.Label();
            this.CarbonCopyTextbox = new System.Windows.Forms.TextBox();
            this.RecipientsTextbox = new System.Windows.Forms.TextBox();
            this.SubjectTextbox = new System.Windows.Forms.TextBox();
            this.SenderTextbox = new System.Windows.Forms.TextBox();
            this.SaveButton = new System.Windows.Forms.Button();
            this.ReplyButton = new System.Windows.Forms.Button();
            this.ReplyAll = new System.Windows.Forms.Button();
            this.AttachmentsContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // AttachementLabel
            // 
            this.AttachementLabel.AutoSize = true;
            this.AttachementLabel.Location = new System.Drawing.Point(3, 164);
            this.AttachementLabel.Name = "AttachementLabel";
            this.AttachementLabel.Size = new System.Drawing.Size(53, 13);
            this.AttachementLabel.TabIndex = 35;
            this.AttachementLabel.Text = "Attached:";
            // 
            // MessageLabel
            // 
            this.MessageLabel.AutoSize = true;
            this.MessageLabel.Location = new System.Drawing.Point(3, 218);
            this.MessageLabel.Name = "MessageLabel";
            this.MessageLabel.Size = new System.Drawing.Size(53, 13);
            this.MessageLabel.TabIndex = 34;
            this.MessageLabel.Text = "Message:";
            // 
            // StatusLabel
            // 
            this.StatusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.StatusLabel.AutoSize = true;
            this.StatusLabel.Location = new System.Drawing.Point(3, 459);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new System.Drawing.Size(40, 13);
            this.StatusLabel.TabIndex = 33;
            this.StatusLabel.Text = "Status:";
            // 
            // AttachementListView
            // 
            this.AttachementListView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.AttachementListView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.AttachementListView.ContextMenuStrip = this.AttachmentsContextMenuStrip;
            this.AttachementListView.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.AttachementListView.Location = new System.Drawing.Point(65, 159);
            this.AttachementListView.Name = "AttachementListView";
            this.AttachementListView.Size = new System.Drawing.Size(1071, 48);
            this.AttachementListView.SmallImageList = this.attachementImageList;
            this.AttachementListView.TabIndex = 7;
            this.AttachementListView.UseCompatibleStateImageBehavior = false;
            this.AttachementListView.View = System.Windows.Forms.View.SmallIcon;
            this.AttachementListView.DoubleClick += new System.EventHandler(this.AttachementListView_DoubleClick);
            // 
            // AttachmentsContextMenuStrip
            // 
            this.AttachmentsContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.saveToolStripMenuItem});
            this.AttachmentsContextMenuStrip.Name = "AttachmentsContextMenuStrip";
            this.AttachmentsContextMenuStrip.Size = new System.Drawing.Size(101, 48);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(100, 22);
            this.openToolStripMenuItem.Text = "&Open";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Size = new System.Drawing.Size(100, 22);
            this.saveToolStripMenuItem.Text = "&Save";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // attachementImageList
            // 
            this.attachementImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("attachementImageList.ImageStream")));
            this.attachementImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.attachementImageList.Images.SetKeyName(0, "file.ico");
            this.attachementImageList.Images.SetKeyName(1, "doc.ico");
            this.attachementImageList.Images.SetKeyName(2, "xls.ico");
            this.attachementImageList.Images.SetKeyName(3, "pdf.ico");
            this.attachementImageList.Images.SetKeyName(4, "img.ico");
            this.attachementImageList.Images.SetKeyName(5, "eml.ico");
            // 
            // MessageTextbox
            // 
            this.MessageTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.MessageTextbox.BackColor = System.Drawing.Color.White;
            this.MessageTextbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.MessageTextbox.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MessageTextbox.ForeColor = System.Drawing.Color.Black;
            this.MessageTextbox.Location = new System.Drawing.Point(65, 213);
            this.MessageTextbox.Multiline = true;
            this.MessageTextbox.Name = "MessageTextbox";
            this.MessageTextbox.ReadOnly = true;
            this.MessageTextbox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.MessageTextbox.Size = new System.Drawing.Size(1071, 235);
            this.MessageTextbox.TabIndex = 8;
            // 
            // StatusTextbox
            // 
            this.StatusTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.StatusTextbox.BackColor = System.Drawing.Color.White;
            this.StatusTextbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.StatusTextbox.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.StatusTextbox.Location = new System.Drawing.Point(65, 454);
            this.StatusTextbox.Multiline = true;
            this.StatusTextbox.Name = "StatusTextbox";
            this.StatusTextbox.ReadOnly = true;
            this.StatusTextbox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.StatusTextbox.Size = new System.Drawing.Size(1071, 101);
            this.StatusTextbox.TabIndex = 9;
            // 
            // SubjectLabel
            // 
            this.SubjectLabel.AutoSize = true;
            this.SubjectLabel.Location = new System.Drawing.Point(3, 132);
            this.SubjectLabel.Name = "SubjectLabel";
            this.SubjectLabel.Size = new System.Drawing.Size(46, 13);
            this.SubjectLabel.TabIndex = 43;
            this.SubjectLabel.Text = "Subject:";
            // 
            // CarbonCopyLabel
            // 
            this.CarbonCopyLabel.AutoSize = true;
            this.CarbonCopyLabel.Location = new System.Drawing.Point(3, 99);
            this.CarbonCopyLabel.Name = "CarbonCopyLabel";
            this.CarbonCopyLabel.Size = new System.Drawing.Size(24, 13);
            this.CarbonCopyLabel.TabIndex = 42;
            this.CarbonCopyLabel.Text = "CC:";
            // 
            // RecipientsLabel
            // 
            this.RecipientsLabel.AutoSize = true;
            this.RecipientsLabel.Location = new System.Drawing.Point(3, 66);
            this.RecipientsLabel.Name = "RecipientsLabel";
            this.RecipientsLabel.Size = new System.Drawing.Size(23, 13);
            this.RecipientsLabel.TabIndex = 41;
            this.RecipientsLabel.Text = "To:";
            // 
            // SenderLabel
            // 
            this.SenderLabel.AutoSize = true;
            this.SenderLabel.Location = new System.Drawing.Point(3, 34);
            this.SenderLabel.Name = "SenderLabel";
            this.SenderLabel.Size = new System.Drawing.Size(33, 13);
            this.SenderLabel.TabIndex = 40;
            this.SenderLabel.Text = "From:";
            // 
            // CarbonCopyTextbox
            // 
            this.CarbonCopyTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.CarbonCopyTextbox.BackColor = System.Drawing.Color.White;
            this.CarbonCopyTextbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.CarbonCopyTextbox.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.CarbonCopyTextbox.Location = new System.Drawing.Point(65, 94);
            this.CarbonCopyTextbox.Name = "CarbonCopyTextbox";
            this.CarbonCopyTextbox.ReadOnly = true;
            this.CarbonCopyTextbox.Size = new System.Drawing.Size(1071, 26);
            this.CarbonCopyTextbox.TabIndex = 5;
            // 
            // RecipientsTextbox
            // 
            this.RecipientsTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.RecipientsTextbox.BackColor = System.Drawing.Color.White;
            this.RecipientsTextbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.RecipientsTextbox.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RecipientsTextbox.Location = new System.Drawing.Point(65, 61);
            this.RecipientsTextbox.Name = "RecipientsTextbox";
            this.RecipientsTextbox.ReadOnly = true;
            this.RecipientsTextbox.Size = new System.Drawing.Size(1071, 26);
            this.RecipientsTextbox.TabIndex = 4;
            // 
            // SubjectTextbox
            // 
            this.SubjectTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.SubjectTextbox.BackColor = System.Drawing.Color.White;
            this.SubjectTextbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.SubjectTextbox.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SubjectTextbox.Location = new System.Drawing.Point(65, 127);
            this.SubjectTextbox.Name = "SubjectTextbox";
            this.SubjectTextbox.ReadOnly = true;
            this.SubjectTextbox.Size = new System.Drawing.Size(1071, 26);
            this.SubjectTextbox.TabIndex = 6;
            // 
            // SenderTextbox
            // 
            this.SenderTextbox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.SenderTextbox.BackColor = System.Drawing.Color.White;
            this.SenderTextbox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.SenderTextbox.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SenderTextbox.Location = new System.Drawing.Point(65, 29);
            this.SenderTextbox.Name = "SenderTextbox";
            this.SenderTextbox.ReadOnly = true;
            this.SenderTextbox.Size = new System.Drawing.Size(1071, 26);
            this.SenderTextbox.TabIndex = 3;
            // 
            // SaveButton
            // 
            this.SaveButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SaveButton.Location = new System.Drawing.Point(311, 0);
            this.SaveButton.Name = "SaveButton";
            this.SaveButton.Size = new System.Drawing.Size(117, 23);
            this.SaveButton.TabIndex = 2;
            this.SaveButton.Text = "Decrypt and save";
            this.SaveButton.UseVisualStyleBackColor = true;
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // ReplyButton
            // 
            this.ReplyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ReplyButton.Location = new System.Drawing.Point(65, 0);
            this.ReplyButton.Name = "ReplyButton";
            this.ReplyButton.Size = new System.Drawing.Size(117, 23);
            this.ReplyButton.TabIndex = 0;
            this.ReplyButton.Text = "Reply";
            this.ReplyButton.UseVisualStyleBackColor = true;
            this.ReplyButton.Click += new System.EventHandler(this.ReplyButton_Click);
            // 
            // ReplyAll
            // 
            this.ReplyAll.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ReplyAll.Location = new System.Drawing.Point(188, 0);
            this.ReplyAll.Name = "ReplyAll";
            this.ReplyAll.Size = new System.Drawing.Size(117, 23);
            this.ReplyAll.TabIndex = 1;
            this.ReplyAll.Text = "Reply All";
            this.ReplyAll.UseVisualStyleBackColor = true;
            this.ReplyAll.Click += new System.EventHandler(this.ReplyAll_Click);
            // 
            // GpgMessageDisplay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.ReplyAll);
            this.Controls.Add(this.ReplyButton);
            this.Controls.Add(this.SaveButton);
            this.Controls.Add(this.StatusLabel);
            this.Controls.Add(this.SubjectLabel);
            this.Controls.Add(this.CarbonCopyLabel);
            this.Controls.Add(this.RecipientsLabel);
            this.Controls.Add(this.SenderLabel);
            this.Controls.Add(this.CarbonCopyTextbox);
            this.Controls.Add(this.RecipientsTextbox);
            this.Controls.Add(this.SubjectTextbox);
            this.Controls.Add(this.SenderTextbox);
            this.Controls.Add(this.MessageLabel);
            this.Controls.Add(this.AttachementLabel);
            this.Controls.Add(this.MessageTextbox);
            this.Controls.Add(this.AttachementListView);
            this.Controls.Add(this.StatusTextbox);
            this.ForeColor = System.Drawing.Color.Black;
            this.Name = "GpgMessageDisplay";
            this.Size = new System.Drawing.Size(1139, 555);
            this.FormRegionShowing += new System.EventHandler(this.GpgMessageDisplay_FormRegionShowing);
            this.FormRegionClosed += new System.EventHandler(this.GpgMessageDisplay_FormRegionClosed);
            this.AttachmentsContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// A Replacement region takes the place of the standard read page and is not shown when
        /// composing.
        /// </summary>
        private static void InitializeManifest(Microsoft.Office.Tools.Outlook.FormRegionManifest manifest)
        {
            manifest.FormRegionName = "GpgMessageDisplay";
            manifest.FormRegionType = Microsoft.Office.Tools.Outlook.FormRegionType.Replacement;
            manifest.ShowInspectorCompose = false;
            manifest.Title = "ExGPG Encrypted Message";
        }

        #endregion

        #region Factory Class

        /// <summary>
        /// Links the factory to the region name and to items whose message class is
        /// "IPM.Note.ExGPG".
        /// </summary>
        [FormRegionName("ExGPG.GpgMessageDisplay")]
        [FormRegionMessageClass("IPM.Note.ExGPG")]
        public class GpgMessageDisplayFactory : IFormRegionFactory
        {
            /// <summary>
            /// Raised from IsDisplayedForItem; a handler sets Cancel to hide the region for that
            /// item.
            /// </summary>
            public event EventHandler<FormRegionInitializingEventArgs> FormRegionInitializing;

            private Microsoft.Office.Tools.Outlook.FormRegionManifest _Manifest;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public GpgMessageDisplayFactory()
            {
                this._Manifest = new Microsoft.Office.Tools.Outlook.FormRegionManifest();
                GpgMessageDisplay.InitializeManifest(this._Manifest);
                // Subscribing here means the event is never null after construction, so
                // IsDisplayedForItem always consults the handler below.
                this.FormRegionInitializing += new System.EventHandler<Microsoft.Office.Tools.Outlook.FormRegionInitializingEventArgs>(this.GpgMessageDisplayFactory_FormRegionInitializing);
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public Microsoft.Office.Tools.Outlook.FormRegionManifest Manifest
            {
                get
                {
                    return this._Manifest;
                }
            }

            /// <summary>
            /// Outlook calls this to build the region; Factory links the control back to this
            /// instance.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            Microsoft.Office.Tools.Outlook.IFormRegion Microsoft.Office.Tools.Outlook.IFormRegionFactory.CreateFormRegion(Microsoft.Office.Interop.Outlook.FormRegion formRegion)
            {
                GpgMessageDisplay form = new GpgMessageDisplay(formRegion);
                form.Factory = this;
                return form;
            }

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            byte[] Microsoft.Office.Tools.Outlook.IFormRegionFactory.GetFormRegionStorage(object outlookItem, Microsoft.Office.Interop.Outlook.OlFormRegionMode formRegionMode, Microsoft.Office.Interop.Outlook.OlFormRegionSize formRegionSize)
            {
                // Throws for every call; this factory provides no stored form region layout.
                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Raises FormRegionInitializing with Cancel initially false and shows the region
            /// unless a handler sets Cancel.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            bool Microsoft.Office.Tools.Outlook.IFormRegionFactory.IsDisplayedForItem(object outlookItem, Microsoft.Office.Interop.Outlook.OlFormRegionMode formRegionMode, Microsoft.Office.Interop.Outlook.OlFormRegionSize formRegionSize)
            {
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
                    // Identifies the region as a Windows Forms control.
                    return "FormRegion.WindowsForms";
                }
            }
            /// <summary>
            /// Cancels for non-mail items and for mail the encryption handler cannot process, using
            /// the same CanHandle check that FormRegionShowing repeats.
            /// </summary>
            private void GpgMessageDisplayFactory_FormRegionInitializing(object sender, FormRegionInitializingEventArgs e)
            {
                if (e.OutlookItem is MailItem)
                {
                    MailItem orig = (MailItem)e.OutlookItem;
                    e.Cancel = !EncryptionHandler.Instance.CanHandle(orig);
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        #endregion
    }
}
