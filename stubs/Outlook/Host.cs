// The host stand-in: plays Outlook's part for the add-in. It starts the add-in through its lifecycle,
// then composes and sends, receives and opens, or clicks a Tools menu item (see the README).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace OutlookHost
{
    public static class Host
    {
        public static readonly Microsoft.Office.Interop.Outlook.Application Application = new Microsoft.Office.Interop.Outlook.Application();
        public static readonly List<IFormRegion> Regions = new List<IFormRegion>();
        public static readonly List<OfficeRibbon> Ribbons = new List<OfficeRibbon>();

        private static Assembly _addInAssembly;
        private static OutlookAddIn _addIn;

        public static void Start(Assembly addInAssembly)
        {
            _addInAssembly = addInAssembly;
            var type = addInAssembly.GetTypes().First(t => t.IsDefined(typeof(StartupObjectAttribute), false));
            _addIn = (OutlookAddIn)Activator.CreateInstance(type);
            _addIn.Start();
            MailItem.Displayed = mail =>
            {
                mail.Path = Path.Combine("Drafts", DateTime.Now.Ticks.ToString(), "mail.txt");
                mail.Save();
                Console.WriteLine(MailFile.Format(mail));
                foreach (var property in mail.UserProperties)
                    Console.WriteLine(property.Name + ": " + property.Value);
                Console.WriteLine(mail.Path);
            };
        }

        /// <summary>Composes and sends the mail; returns the path of the sent mail, or null when the send was cancelled.</summary>
        public static string Send(MailItem mail, bool sign, bool encrypt)
        {
            Application.RaiseItemLoad(mail);
            Application.Inspector.CurrentItem = mail;
            Ribbons.Clear();
            foreach (var type in AddInTypes(typeof(OfficeRibbon)))
            {
                var ribbon = (OfficeRibbon)Activator.CreateInstance(type);
                if (ribbon.RibbonType != "Microsoft.Outlook.Mail.Compose")
                    continue;
                Ribbons.Add(ribbon);
                ribbon.RaiseLoad();
                if (sign) ribbon.Toggle("Sign").PerformClick();
                if (encrypt) ribbon.Toggle("Encrypt").PerformClick();
            }
            if (Application.RaiseItemSend(mail))
                return null;
            var path = Path.Combine("Outbox", DateTime.Now.Ticks.ToString(), "mail.txt");
            MailFile.Write(mail, path);
            return path;
        }

        /// <summary>Receives the mail and builds its window with the add-in's form regions, shown for it.</summary>
        public static Form Open(MailItem mail)
        {
            Application.RaiseItemLoad(mail);
            mail.RaiseRead();
            Regions.Clear();
            var window = new Form { Text = mail.Subject, Size = new Size(1180, 760) };
            var view = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = MailFile.Format(mail) };
            window.Controls.Add(view);
            foreach (var type in AddInTypes(typeof(IFormRegionFactory)))
            {
                var classes = type.GetCustomAttributes(typeof(FormRegionMessageClassAttribute), false).Cast<FormRegionMessageClassAttribute>();
                if (!classes.Any(c => mail.MessageClass == c.MessageClass || mail.MessageClass.StartsWith(c.MessageClass + ".")))
                    continue;
                var factory = (IFormRegionFactory)Activator.CreateInstance(type);
                // Here the mode is always Read and the size always Adjoining, whatever the
                // manifest says; Outlook passes the mode and size in which it is about to show the
                // region.
                if (!factory.IsDisplayedForItem(mail, OlFormRegionMode.olFormRegionRead, OlFormRegionSize.olFormRegionTypeAdjoining))
                    continue;
                var region = (FormRegionControl)factory.CreateFormRegion(new FormRegion());
                Regions.Add(region);
                if (factory.Manifest.FormRegionType == FormRegionType.Replacement)
                {
                    window.Controls.Remove(view);
                    region.Dock = DockStyle.Fill;
                    window.Controls.Add(region);
                    window.Controls.SetChildIndex(region, 0);
                }
                else
                {
                    region.Dock = DockStyle.Bottom;
                    window.Controls.Add(region);
                }
                region.RaiseShowing(mail);
                window.FormClosed += (sender, e) => region.RaiseClosed();
            }
            return window;
        }

        public static void Menu(string caption)
        {
            var tools = (CommandBarPopup)Application.ActiveExplorer().CommandBars["Menu Bar"].Controls["Tools"];
            var button = tools.Controls[caption] as CommandBarButton;
            if (button == null)
                throw new ArgumentException("The Tools menu has no item \"" + caption + "\".");
            button.Execute();
        }

        private static IEnumerable<Type> AddInTypes(Type baseType)
        {
            return _addInAssembly.GetTypes().Where(t => baseType.IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface);
        }

        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: outlook ADDIN.dll send [--sign] [--encrypt] MAIL | open MAIL | menu CAPTION");
                return 2;
            }
            Start(Assembly.LoadFrom(args[0]));
            try
            {
                switch (args[1])
                {
                    case "send":
                        var path = Send(MailFile.Read(args[args.Length - 1]), args.Contains("--sign"), args.Contains("--encrypt"));
                        Console.WriteLine(path ?? "Cancelled: the mail was not sent.");
                        return path == null ? 1 : 0;
                    case "open":
                        // As Windows Forms does on Windows: an exception in an event handler is shown, and the window stays.
                        System.Windows.Forms.Application.ThreadException += (sender, e) => new ThreadExceptionDialog(e.Exception).ShowDialog();
                        System.Windows.Forms.Application.Run(Open(MailFile.Read(args[2])));
                        return 0;
                    case "menu":
                        Menu(args[2]);
                        return 0;
                    default:
                        Console.Error.WriteLine("unknown command: " + args[1]);
                        return 2;
                }
            }
            finally
            {
                _addIn.Stop();
            }
        }
    }
}
