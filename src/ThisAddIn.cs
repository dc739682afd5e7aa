/*
 * Hooks Outlook so that mails marked for signing or encryption pass through GnuPG when sent, and
 * adds Tools menu entries for the add-in's options and for Kleopatra. The Startup handler
 * subscribes to ItemLoad and ItemSend. Each sent MailItem goes through UseGpg, which picks Encrypt
 * or Sign, and a false result cancels the send. Each GnuPG run builds its own GnuPGWrapper from
 * the configured GPG path and reads the outcome from its ErrorString via GpgConst.GetResult.
 * Attachments are staged as tick-prefixed temporary files in the Personal folder, fed to GnuPG,
 * and deleted again.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Office.Tools.Outlook;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using ExGPG.Model;

using Office = Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ExGPG
{
    public partial class ThisAddIn
    {
        private string message;

        #region menu items
        /// <summary>
        /// Kept in fields so the buttons and their Click subscriptions live as long as the add-in.
        /// A COM wrapper held only in a local variable may be collected, after which clicks no
        /// longer arrive.
        /// </summary>
        private Office.CommandBarButton exGpgOptionsMenuItem;
        private Office.CommandBarButton kleopatraMenuItem;

        private void kleopatraMenuItem_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                // Kleopatra is looked for in the same folder that the settings give as the GnuPG
                // path.
                string runFile = Path.Combine(Context.Instance.Settings.GpgPath, "kleopatra.exe");

                if (File.Exists(runFile))
                {
                    Process.Start(runFile);
                }
                else
                {
                    MessageBox.Show("Kleopatra cannot be found.", "ExGPG", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from Process.Start, is shown to the user instead of
                // escaping into Outlook.
                MessageBox.Show(ex.ToString(), "ExGPG", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void exGpgOptionsMenuItem_Click(Office.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                ExGPGOptionsDialog.ShowSettings();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString(), "ExGPG", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        #endregion

        /// <summary>
        /// Each loaded mail item is passed to a new ItemHandler; other item types are ignored.
        /// </summary>
        private void Application_ItemLoad(object Item)
        {
            try
            {
                if (Item is Outlook.MailItem)
                {
                    new ItemHandler((Outlook.MailItem)Item);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "ExGPG", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Cancel is written only for MailItem sends; for other items Outlook's incoming value
        /// stays. Mails with neither the sign nor the encrypt flag go out unchanged. An exception
        /// is shown and then cancels the send, so a failed processing does not let the mail go out.
        /// </summary>
        private void Application_ItemSend(object Item, ref bool Cancel)
        {
            try
            {
                if (Item is Outlook.MailItem)
                {
                    Outlook.MailItem mail = (Outlook.MailItem)Item;
                    message = string.Empty;

                    CryptDialog dialog = new CryptDialog();

                    bool isSigned = mail.GetSign();
                    bool isEncrypted = mail.GetEncrypt();

                    // Sign and encrypt
                    if (isSigned || isEncrypted)
                    {
                        // UseGpg returns true when the mail was processed and may be sent, so its
                        // negation is the cancel flag. An error or a canceled GnuPG run keeps the
                        // mail from being sent.
                        Cancel = !UseGpg(mail, isSigned, isEncrypted);
                    }
                    else
                    {
                        Cancel = false;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "ExGPG", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Cancel = true;
            }
        }

        /// <summary>
        /// Adds a signed .gpg copy next to each existing attachment and keeps the originals. It
        /// stops at the first failure, and returns true for a mail with no attachments.
        /// </summary>
        private bool SignAttachements(Outlook.MailItem item)
        {
            if (item.Attachments.Count < 1)
            {
                return true;
            }

            // Fill attachment list
            List<Outlook.Attachment> attachementList = new List<Outlook.Attachment>();
            // The snapshot is taken first because signing adds attachments to this same
            // collection. Iterating the live collection could also reach the newly added .gpg
            // files.
            foreach (Outlook.Attachment attachment in item.Attachments)
            {
                attachementList.Add(attachment);
            }

            // Sign files
            foreach (Outlook.Attachment attachment in attachementList)
            {
                if (!SignAttachements(item, attachment))
                {
                    return false;
                }
            }

            return true;
        }

        private bool SignAttachements(Outlook.MailItem item, Outlook.Attachment attachment)
        {
            // A tick prefix keeps the temporary names apart from files of the same names already
            // in the Personal folder.
            var sourcePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\" + DateTime.Now.Ticks + "_" + attachment.FileName;
            var destinationPath = sourcePath + ".gpg";

            attachment.SaveAsFile(sourcePath);

            GnuPGWrapper gnuPG = new GnuPGWrapper(string.Empty, Context.Instance.Settings.GpgPath);
            gnuPG.command = Commands.Sign;
            gnuPG.inputFile = sourcePath;
            gnuPG.outputFile = destinationPath;

            gnuPG.ExecuteCommand(string.Empty);

            // Only GpgResult.Error stops here. The saved source copy is deleted, and false makes
            // the caller skip the remaining attachments.
            if (GpgConst.GetResult(gnuPG.ErrorString) == GpgResult.Error)
            {
                MessageBox.Show("Error encrypting attachment" + Environment.NewLine + gnuPG.ErrorString, "ExGPG", MessageBoxButtons.OK, MessageBoxIcon.Error);
                File.Delete(sourcePath);
                return false;
            }

            // For an attachment report.pdf saved as <ticks>_report.pdf, GnuPG writes
            // <ticks>_report.pdf.gpg, and the mail receives it as report.pdf.gpg. olByValue embeds
            // the content, which is why both temporary files can be deleted right after.
            item.Attachments.Add(destinationPath, Outlook.OlAttachmentType.olByValue, 1, attachment.FileName + ".gpg");

            File.Delete(sourcePath);
            File.Delete(destinationPath);
            return true;
        }

        private bool EncryptAttachements(Outlook.MailItem item, bool sign)
        {
            if (item.Attachments.Count < 1)
            {
                return true;
            }

            // Fill attachment list
            List<Outlook.Attachment> attachementList = new List<Outlook.Attachment>();
            foreach (Outlook.Attachment attachment in item.Attachments)
            {
                attachementList.Add(attachment);
            }

            // Encrypt files
            foreach (Outlook.Attachment attachment in attachementList)
            {
                if (!EncryptAttachements(item, attachment, sign))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Unlike signing, the original attachment is deleted and replaced by its .gpg file,
        /// encrypted to the recipients from EncryptFor and also signed when sign is set.
        /// </summary>
        private bool EncryptAttachements(Outlook.MailItem item, Outlook.Attachment attachment, bool sign)
        {
            var sourcePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\" + DateTime.Now.Ticks + "_" + attachment.FileName;
            var destinationPath = sourcePath + ".gpg";

            attachment.SaveAsFile(sourcePath);

            GnuPGWrapper gnuPG = new GnuPGWrapper(string.Empty, Context.Instance.Settings.GpgPath);
            if (sign)
            {
                gnuPG.command = Commands.SignAndEncrypt;
            }
            else
            {
                gnuPG.command = Commands.Encrypt;
            }
            gnuPG.recipients.AddRange(item.EncryptFor());
            gnuPG.inputFile = sourcePath;
            gnuPG.outputFile = destinationPath;

            gnuPG.ExecuteCommand(string.Empty);

            if (GpgConst.GetResult(gnuPG.ErrorString) == GpgResult.Error)
            {
                MessageBox.Show("Error encrypting attachment" + Environment.NewLine + gnuPG.ErrorString, "ExGPG", MessageBoxButtons.OK, MessageBoxIcon.Error);
                File.Delete(sourcePath);
                return false;
            }

            attachment.Delete();
            item.Attachments.Add(destinationPath, Outlook.OlAttachmentType.olByValue, 1, attachment.FileName + ".gpg");

            File.Delete(sourcePath);
            File.Delete(destinationPath);
            return true;
        }

        private bool Encrypt(Outlook.MailItem item, bool sign)
        {
            string body = null;

            if (item.Attachments.Count > 0) // If there are attachements it must be MIMEized.
            {
                // Build mime body list
                List<MimeItem> mimeBodyList = new List<MimeItem>();

                // Add main body
                mimeBodyList.Add(new MimeItem(ContentType.TextPlain, item.Body));

                // Add attachements.
                foreach (Outlook.Attachment attachment in item.Attachments)
                {
                    // Attachment content is obtained by saving it to a tick-prefixed file in the
                    // Personal folder and reading it back. The file is removed as soon as its
                    // bytes are held in memory.
                    string sourcePath = System.IO.Path.Combine(
                        System.Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                        DateTime.Now.Ticks + "_" + attachment.FileName);

                    attachment.SaveAsFile(sourcePath);

                    byte[] fileData = File.ReadAllBytes(sourcePath);
                    File.Delete(sourcePath);

                    // The MIME structure puts the body first as text/plain, then each attachment
                    // as application/octet-stream under its file name. All parts are wrapped in
                    // one multipart/mixed item whose rendering becomes the plaintext that GnuPG
                    // encrypts.
                    mimeBodyList.Add(new MimeItem(ContentType.ApplicationOctetStream, fileData, attachment.FileName));
                }

                // Create mime string.
                body = new MimeItem(ContentType.MultipartMixed, mimeBodyList).Render();
            }
            else
            {
                // Without attachments, the body as given by BodyNewLine is encrypted directly,
                // with no MIME wrapping.
                body = item.BodyNewLine();
            }
            GnuPGWrapper gnuPG = new GnuPGWrapper(string.Empty, Context.Instance.Settings.GpgPath);
            gnuPG.recipients.AddRange(item.EncryptFor());
            if (sign)
            {
                gnuPG.command = Commands.SignAndEncrypt;
            }
            else
            {
                gnuPG.command = Commands.Encrypt;
            }

            string output = gnuPG.ExecuteCommand(body);

            // Success continues. Error shows GnuPG's error text and Canceled returns quietly; both
            // make ItemSend cancel the send before the mail has been modified.
            switch (GpgConst.GetResult(gnuPG.ErrorString))
            {
                case GpgResult.Success:
                    break;
                case GpgResult.Error:
                    MessageBox.Show("Error encrypting message" + Environment.NewLine + gnuPG.ErrorString, "ExGPG", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                case GpgResult.Canceled:
                    return false;
            }

            // 1048576 is 1024 × 1024 characters of output. Above that, the ciphertext goes into an
            // attachment named encrypted.asc instead of the body, and the body is cleared.
            if (output.Length > 1048576)
            {
                string outputPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), "encrypted.asc");
                // The snapshot is taken before encrypted.asc is added, so the deletion loop below
                // removes only the original attachments, whose content is already inside the
                // ciphertext.
                List<Outlook.Attachment> attachmentList = new List<Outlook.Attachment>();
                // Any file already at this fixed path is removed first, so the new output can be
                // written there.
                if (File.Exists(outputPath))
                {
                    File.Delete(outputPath);
                }

                // Fill attachment list.
                foreach (Outlook.Attachment attachment in item.Attachments)
                {
                    attachmentList.Add(attachment);
                }

                // The output's characters are encoded with code page 850 and the bytes are read
                // back with the system default encoding. Sign and the in-body branch below apply
                // the same conversion.
                File.WriteAllText(outputPath, Encoding.Default.GetString(Encoding.GetEncoding(850).GetBytes(output)));
                item.Attachments.Add(outputPath, Outlook.OlAttachmentType.olByValue, 1, "encrypted.asc");
                File.Delete(outputPath);
                item.Body = string.Empty;

                foreach (Outlook.Attachment attachment in attachmentList)
                {
                    attachment.Delete();
                }

                return true;
            }

            // For smaller output the ciphertext replaces the body and every original attachment is
            // removed. When attachments existed, they were packed into the MIME text encrypted
            // above.
            item.Body = Encoding.Default.GetString(Encoding.GetEncoding(850).GetBytes(output));

            // Fill attachment list
            List<Outlook.Attachment> attachements = new List<Outlook.Attachment>();
            foreach (Outlook.Attachment attachment in item.Attachments)
            {
                attachements.Add(attachment);
            }

            // Remove attachments.
            foreach (Outlook.Attachment attachment in attachements)
            {
                attachment.Delete();
            }

            return true;
        }

        /// <summary>
        /// Encryption takes precedence: with encrypt set, Encrypt handles both encrypt-only and
        /// sign-and-encrypt. Signing alone goes to Sign, and with neither flag the result is true.
        /// The decision runs inside an Executor&lt;bool&gt;, and its Execute result is returned.
        /// </summary>
        private bool UseGpg(Outlook.MailItem item, bool sign, bool encrypt)
        {
            Executor<bool> executor = new Executor<bool>(() =>
            {
                if (encrypt)
                {
                    return Encrypt(item, sign);
                }
                else
                {
                    if (!sign)
                    {
                        return true;
                    }
                    return Sign(item);
                }
            });

            return executor.Execute();
        }

        /// <summary>
        /// Signs the body text as given by BodyWidthFixed and replaces the body with GnuPG's
        /// output, then signs the attachments.
        /// </summary>
        private bool Sign(Outlook.MailItem item)
        {
            GnuPGWrapper gnuPG = new GnuPGWrapper(string.Empty, Context.Instance.Settings.GpgPath);
            gnuPG.command = Commands.Sign;

            string output = gnuPG.ExecuteCommand(item.BodyWidthFixed());

            switch (GpgConst.GetResult(gnuPG.ErrorString))
            {
                case GpgResult.Success:
                    break;
                case GpgResult.Error:
                    MessageBox.Show("Error encrypting message" + Environment.NewLine + gnuPG.ErrorString, "ExGPG", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                case GpgResult.Canceled:
                    return false;
            }
            // The original body is kept so that a failed attachment signature can put it back
            // before the send is canceled.
            string body = item.Body;
            item.Body = Encoding.Default.GetString(Encoding.GetEncoding(850).GetBytes(output));

            // Attachments are signed only after the body signature succeeded, and any attachment
            // failure makes the whole send fail with the body as it was.
            if (SignAttachements(item))
            {
                return true;
            }
            item.Body = body;
            return false;
        }

        /// <summary>
        /// This handler is attached in InternalStartup, which FinishInitialization runs after
        /// Initialize has set Application, so Application is available for the event subscriptions.
        /// </summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            this.Application.ItemLoad += new Outlook.ApplicationEvents_11_ItemLoadEventHandler(Application_ItemLoad);
            this.Application.ItemSend += new Outlook.ApplicationEvents_11_ItemSendEventHandler(Application_ItemSend);

            // Both buttons are added to the Tools popup of the active explorer's "Menu Bar"
            // command bar.
            Office.CommandBarPopup toolsMenu = (Office.CommandBarPopup)this.Application.ActiveExplorer().CommandBars["Menu Bar"].Controls["Tools"];

            // The final true is the Temporary argument, so Office drops the buttons when Outlook
            // closes and each startup adds them again. missing leaves the Id, Parameter and Before
            // arguments at their defaults.
            exGpgOptionsMenuItem = (Office.CommandBarButton)toolsMenu.Controls.Add(Office.MsoControlType.msoControlButton, missing, missing, missing, true);
            exGpgOptionsMenuItem.Caption = "ExGPG Options";
            exGpgOptionsMenuItem.Click += new Office._CommandBarButtonEvents_ClickEventHandler(exGpgOptionsMenuItem_Click);

            kleopatraMenuItem = (Office.CommandBarButton)toolsMenu.Controls.Add(Office.MsoControlType.msoControlButton, missing, missing, missing, true);
            kleopatraMenuItem.Caption = "Kleopatra";
            kleopatraMenuItem.Click += new Office._CommandBarButtonEvents_ClickEventHandler(kleopatraMenuItem_Click);
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
        }

        #region Von VSTO generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InternalStartup()
        {
            // Startup and Shutdown are the add-in events raised by the VSTO runtime; wiring them
            // here ties ThisAddIn_Startup to every add-in load.
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #endregion
    }
}
