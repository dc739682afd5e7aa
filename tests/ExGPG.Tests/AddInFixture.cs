/*
 * Gives the test classes of the "AddIn" collection one shared add-in run, with tests run one at a
 * time. The fixture builds three throwaway GnuPG homes under a temporary Work folder and lets
 * Alice and Bob import each other's public keys, with Alice certifying Bob's. It then points
 * GNUPGHOME, PATH and the current directory at this setup and starts the add-in in the host.
 * Dialogs polls the open WinForms forms every 300 ms and hands each newly seen visible modal form,
 * once, to a callback on that form's thread. The fixture keeps one Dialogs for message boxes,
 * logging their text and clicking MessageAnswer or OK.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ExGPG.Utility;
using Microsoft.Office.Interop.Outlook;
using OutlookHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExGPG.Tests
{
    /// <summary>
    /// Classes marked [Collection("AddIn")] share one AddInFixture, so the keyrings and the add-in
    /// are set up once and Dispose runs after the last of them.
    /// </summary>
    [CollectionDefinition("AddIn")]
    public class AddInCollection : ICollectionFixture<AddInFixture>
    {
    }

    /// <summary>
    /// One add-in started in the host for the whole run, with a temporary keyring: Alice's own key,
    /// Bob's public key certified by her, and Carol's key in a keyring of its own.
    /// </summary>
    public class AddInFixture : IDisposable
    {
        public readonly string Root;
        public readonly string Work;
        public readonly string AliceHome;
        public readonly string BobHome;
        public readonly string CarolHome;
        public readonly string AliceKeyId;

        /// <summary>The message boxes shown, each answered with MessageAnswer where it has that button, else OK.</summary>
        public readonly List<string> Messages = new List<string>();
        public string MessageAnswer;
        private readonly Dialogs _messageBoxes;

        public AddInFixture()
        {
            // Walks up from the test binaries' folder to the first ancestor holding a stubs
            // folder; with none, GetDirectoryName reaches null and Path.Combine throws.
            Root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(Root, "stubs")))
                Root = Path.GetDirectoryName(Root);
            // Eight hex digits of a new GUID give each run its own folder, such as exgpg- followed
            // by 8 characters, so keyrings from earlier runs are never reused.
            Work = Path.Combine(Path.GetTempPath(), "exgpg-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            AliceHome = NewHome("alice");
            BobHome = NewHome("bob");
            CarolHome = NewHome("carol");
            // The inner call's armored export is fed as input to the outer import, so after these
            // two lines each of Alice and Bob holds the other's public key, while Carol's key
            // stays only in her own home.
            Gpg(AliceHome, "--import", Gpg(BobHome, "--armor --export bob@example.org", null));
            Gpg(BobHome, "--import", Gpg(AliceHome, "--armor --export alice@example.org", null));
            // In --with-colons output the fpr record's tenth field (index 9) is the fingerprint;
            // Alice then signs Bob's key locally and rebuilds the trust database, so encrypting to
            // Bob needs no trust prompt.
            var bobFingerprint = Gpg(AliceHome, "--with-colons --fingerprint bob@example.org", null).Split('\n').First(l => l.StartsWith("fpr")).Split(':')[9];
            Gpg(AliceHome, "--quick-lsign-key " + bobFingerprint, null);
            Gpg(AliceHome, "--check-trustdb", null);
            // Field five (index 4) of the first sec record is the 16-hex-digit key ID of Alice's
            // secret key, which Reset stores as the add-in's user key.
            AliceKeyId = Gpg(AliceHome, "--with-colons --list-secret-keys", null).Split('\n').First(l => l.StartsWith("sec")).Split(':')[4];

            // Processes started from here on inherit Alice's keyring and find stubs/bin ahead of
            // the system PATH (':' separated), and relative paths resolve inside Work.
            Environment.SetEnvironmentVariable("GNUPGHOME", AliceHome);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Root, "stubs", "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
            Directory.SetCurrentDirectory(Work);
            // Reset runs before Host.Start, so the test settings are already saved when the add-in
            // starts; the message-box watcher is created last.
            Reset();
            Host.Start(typeof(ThisAddIn).Assembly);
            _messageBoxes = new Dialogs(AnswerMessageBox, true);
        }

        /// <summary>
        /// Runs on the message box's own thread while tests read Messages, hence the lock; for
        /// example MessageAnswer "No" on a box with a No button clicks No, and on a box without one
        /// clicks OK.
        /// </summary>
        private void AnswerMessageBox(Form form)
        {
            lock (Messages)
                Messages.Add(Dialogs.MessageText(form));
            var answer = Dialogs.Find<Button>(form, b => b.Text == MessageAnswer) != null ? MessageAnswer : "OK";
            Dialogs.Click(form, answer);
        }

        /// <summary>
        /// Puts the add-in back on Alice's key with signing and encrypting off, points GpgFunctions
        /// at the stub gpg4win folder, and forgets logged messages and the answer; MessageViewTests
        /// calls it before each test.
        /// </summary>
        public void Reset()
        {
            var settings = ExGpgSettings.Default;
            settings.GpgPath = Path.Combine(Root, "stubs", "gpg4win");
            settings.UserKeyId = AliceKeyId;
            settings.SignDefault = false;
            settings.EncryptDefault = false;
            settings.Save();
            GpgFunctions.GpgPath = settings.GpgPath;
            Messages.Clear();
            MessageAnswer = null;
        }

        private string NewHome(string name)
        {
            var home = Path.Combine(Work, name);
            Directory.CreateDirectory(home);
            // gpg expects its home directory to be readable only by its owner, so the folder is
            // set to mode 700 before any key is made.
            Process.Start("chmod", "700 \"" + home + "\"").WaitForExit();
            File.WriteAllText(Path.Combine(home, "gpg.conf"), "keyid-format long\n");
            Gpg(home, "--passphrase \"\" --quick-gen-key \"" + char.ToUpper(name[0]) + name.Substring(1) + " <" + name + "@example.org>\" future-default default never", null);
            return home;
        }

        /// <summary>Runs this machine's gpg in a keyring and returns what it writes to its output.</summary>
        public static string Gpg(string home, string arguments, string input)
        {
            string error;
            return Gpg(home, arguments, input, out error);
        }

        /// <summary>
        /// Runs gpg with --batch --yes so it never prompts and overwrites output files; null input
        /// sends nothing. The exit code is not read, so a failure shows only in error or in the
        /// returned output.
        /// </summary>
        public static string Gpg(string home, string arguments, string input, out string error)
        {
            var info = new ProcessStartInfo("gpg", "--batch --yes --homedir \"" + home + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(info))
            {
                // Both pipes are drained asynchronously before input is written, so gpg cannot
                // stall on a full output or error pipe; closing stdin ends gpg's input.
                var errorTask = process.StandardError.ReadToEndAsync();
                var outputTask = process.StandardOutput.ReadToEndAsync();
                process.StandardInput.Write(input ?? string.Empty);
                process.StandardInput.Close();
                process.WaitForExit();
                error = errorTask.Result;
                return outputTask.Result;
            }
        }

        /// <summary>Writes a mail file, with its attachments (name, content) beside it, and returns its path.</summary>
        public string WriteMail(string to, string body, params string[] attachments)
        {
            var folder = Path.Combine(Work, "in", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var text = "From: Alice <alice@example.org>\nTo: " + to + "\nCC: \nSubject: Test\n";
            // Attachments come in name, content pairs: ("a.txt", "x", "b.txt", "y") gives two
            // files and two Attachment lines, and an odd count throws on the last name.
            for (int i = 0; i < attachments.Length; i += 2)
            {
                File.WriteAllText(Path.Combine(folder, attachments[i]), attachments[i + 1]);
                text += "Attachment: " + attachments[i] + "\n";
            }
            var path = Path.Combine(folder, "mail.txt");
            File.WriteAllText(path, text + "\n" + body);
            return path;
        }

        public static string SentBody(string sentPath)
        {
            var text = File.ReadAllText(sentPath);
            // Skips the header up to the first blank line; MailFile.Format ends lines with
            // AppendLine, so this matches where the newline is "\n". With no blank line, IndexOf
            // gives -1 and the text from index 1 is returned.
            return text.Substring(text.IndexOf("\n\n", StringComparison.Ordinal) + 2);
        }

        /// <summary>
        /// Stops the message-box watcher and kills each home's gpg-agent, so no agent outlives the
        /// run; the Work folder itself stays on disk.
        /// </summary>
        public void Dispose()
        {
            _messageBoxes.Dispose();
            foreach (var home in new[] { AliceHome, BobHome, CarolHome })
                Process.Start("gpgconf", "--homedir \"" + home + "\" --kill gpg-agent").WaitForExit();
        }
    }

    /// <summary>
    /// Answers the dialogs that open while it lives: each new modal form is handed, on its own
    /// thread, to the answer, which clicks or closes it as a user would.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        private readonly Action<Form> _answer;
        /// <summary>
        /// Selects which forms this watcher takes: true for message boxes only, false for every
        /// other modal form, so the fixture's watcher and a test's file-dialog watcher never answer
        /// the same form.
        /// </summary>
        private readonly bool _messageBoxes;
        private readonly System.Threading.Timer _timer;
        /// <summary>
        /// Keeps each form from being answered again on later ticks while it is still open; the
        /// lock is needed because timer callbacks can overlap.
        /// </summary>
        private readonly System.Collections.Generic.HashSet<Form> _seen = new System.Collections.Generic.HashSet<Form>();

        public Dialogs(Action<Form> answer, bool messageBoxes = false)
        {
            _answer = answer;
            _messageBoxes = messageBoxes;
            // The first poll comes after 300 ms and then every 300 ms, on thread-pool threads, not
            // on the UI thread.
            _timer = new System.Threading.Timer(Poll, null, 300, 300);
        }

        private void Poll(object state)
        {
            Form[] forms;
            try
            {
                // OpenForms can change while it is being copied; the copy then throws
                // InvalidOperationException and the form is picked up on the next tick.
                forms = System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray();
            }
            catch (InvalidOperationException)
            {
                return;
            }
            foreach (var form in forms.Where(f => f.Visible && f.Modal && (MessageText(f) != null) == _messageBoxes))
            {
                lock (_seen)
                {
                    if (!_seen.Add(form))
                        continue;
                }
                // BeginInvoke posts the answer into the form's own message loop, which runs while
                // the test thread waits in ShowDialog, and returns without blocking the timer.
                form.BeginInvoke(new System.Action(() => _answer(form)));
            }
        }

        /// <summary>
        /// A form counts as a message box only when its type has a private instance field
        /// msgbox_text; that field's value is the text, and any other form gives null.
        /// </summary>
        public static string MessageText(Form form)
        {
            var field = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            return field == null ? null : (string)field.GetValue(form);
        }

        /// <summary>
        /// Searches depth-first, checking each control before its children, and returns the first
        /// match or null.
        /// </summary>
        public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                var found = control as T;
                if (found != null && match(found))
                    return found;
                found = Find(control, match);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Ignores '&amp;' mnemonic markers, so "&amp;Yes" matches "Yes"; with no such button
        /// PerformClick is called on null and throws.
        /// </summary>
        public static void Click(Form form, string text)
        {
            Find<Button>(form, b => b.Text.Replace("&", string.Empty) == text).PerformClick();
        }

        /// <summary>
        /// Stops further polls; a callback already running may still finish.
        /// </summary>
        public void Dispose()
        {
            _timer.Dispose();
        }
    }

    public static class Private
    {
        /// <summary>
        /// Finds public or non-public instance fields by exact name; a missing name throws on the
        /// null FieldInfo, and a wrong T throws on the cast.
        /// </summary>
        public static T Field<T>(object instance, string name)
        {
            return (T)instance.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(instance);
        }

        /// <summary>
        /// Only non-public instance methods are found, and arguments must match the method's
        /// parameters for Invoke.
        /// </summary>
        public static void Call(object instance, string name, params object[] arguments)
        {
            instance.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(instance, arguments);
        }
    }
}
