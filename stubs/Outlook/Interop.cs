// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): the members that the add-in
// calls, kept in memory. The host (Host.cs) fills and raises them as Outlook would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    public delegate void ApplicationEvents_11_ItemLoadEventHandler(object Item);
    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
    public delegate void ItemEvents_10_ReadEventHandler();

    public enum OlAttachmentType { olByValue = 1 }
    public enum OlUserPropertyType { olYesNo = 6 }
    public enum OlAddressEntryUserType { olExchangeUserAddressEntry = 0, olSmtpAddressEntry = 30 }
    public enum OlFormRegionMode { olFormRegionRead = 0, olFormRegionCompose = 1 }
    public enum OlFormRegionSize { olFormRegionTypeSeparate = 0, olFormRegionTypeAdjoining = 1 }

    public class Application
    {
        public event ApplicationEvents_11_ItemLoadEventHandler ItemLoad;
        public event ApplicationEvents_11_ItemSendEventHandler ItemSend;

        internal readonly Inspector Inspector = new Inspector();
        internal readonly Explorer Explorer = new Explorer();

        /// <summary>
        /// Always gives the same Inspector, even with no mail open, where Outlook's ActiveInspector
        /// gives null when no inspector is open.
        /// </summary>
        public Inspector ActiveInspector() { return Inspector; }
        public Explorer ActiveExplorer() { return Explorer; }

        internal void RaiseItemLoad(object item)
        {
            if (ItemLoad != null) ItemLoad(item);
        }

        internal bool RaiseItemSend(object item)
        {
            bool cancel = false;
            if (ItemSend != null) ItemSend(item, ref cancel);
            return cancel;
        }
    }

    public class Inspector
    {
        public object CurrentItem { get; internal set; }
    }

    public class Explorer
    {
        public readonly Core.CommandBars CommandBars = new Core.CommandBars();
    }

    public class FormRegion
    {
    }

    public class MailItem
    {
        public event ItemEvents_10_ReadEventHandler Read;

        public string Subject = string.Empty;
        public string Body = string.Empty;
        public string SenderName = string.Empty;
        public string SenderEmailAddress = string.Empty;
        public string To = string.Empty;
        public string CC = string.Empty;
        public string MessageClass = "IPM.Note";
        public readonly Attachments Attachments = new Attachments();
        public readonly UserProperties UserProperties = new UserProperties();

        /// <summary>Where Save() writes the mail; null for a new mail.</summary>
        internal string Path;
        internal static Action<MailItem> Displayed = delegate { };

        public Recipients Recipients
        {
            get { return new Recipients(Addresses(To).Concat(Addresses(CC))); }
        }

        public MailItem Reply()
        {
            // The reply gets no body, where Outlook's Reply puts the original message into the new
            // body.
            return new MailItem { To = SenderEmailAddress, Subject = "RE: " + Subject };
        }

        public MailItem ReplyAll()
        {
            var others = Addresses(To).Where(a => a != SenderEmailAddress);
            return new MailItem { To = string.Join(";", new[] { SenderEmailAddress }.Concat(others)), CC = CC, Subject = "RE: " + Subject };
        }

        public void Display() { Displayed(this); }

        public void Save() { OutlookHost.MailFile.Write(this, Path); }

        internal void RaiseRead()
        {
            if (Read != null) Read();
        }

        internal static IEnumerable<string> Addresses(string list)
        {
            return list.Split(';').Select(a => a.Trim()).Where(a => a.Length > 0);
        }
    }

    /// <summary>
    /// Indexing is zero-based here, as a List, where Outlook's Recipients collection starts at 1.
    /// </summary>
    public class Recipients : List<Recipient>
    {
        internal Recipients(IEnumerable<string> addresses)
            : base(addresses.Select(a => new Recipient { AddressEntry = new AddressEntry { Address = a } }))
        {
        }
    }

    public class Recipient
    {
        public AddressEntry AddressEntry { get; internal set; }
    }

    public class AddressEntry
    {
        public string Address { get; internal set; }
        /// <summary>
        /// Every entry reports an SMTP address and GetExchangeUser always gives null, where Outlook
        /// reports each entry's real type.
        /// </summary>
        public OlAddressEntryUserType AddressEntryUserType { get { return OlAddressEntryUserType.olSmtpAddressEntry; } }
        public ExchangeUser GetExchangeUser() { return null; }
    }

    public class ExchangeUser
    {
        public string PrimarySmtpAddress { get; internal set; }
    }

    public class Attachments : IEnumerable
    {
        internal readonly List<Attachment> Items = new List<Attachment>();

        public int Count { get { return Items.Count; } }

        public Attachment Add(object Source, object Type, object Position, object DisplayName)
        {
            // FileName comes from DisplayName and the file is read at once, where Outlook names a
            // file attachment after its source file.
            var attachment = new Attachment(this, (string)DisplayName, File.ReadAllBytes((string)Source));
            Items.Add(attachment);
            return attachment;
        }

        public void Remove(int Index) { Items.RemoveAt(Index - 1); }

        public IEnumerator GetEnumerator() { return Items.ToArray().GetEnumerator(); }
    }

    public class Attachment
    {
        private readonly Attachments _parent;
        internal readonly byte[] Data;

        internal Attachment(Attachments parent, string fileName, byte[] data)
        {
            _parent = parent;
            FileName = fileName;
            Data = data;
        }

        public string FileName { get; private set; }
        public int Index { get { return _parent.Items.IndexOf(this) + 1; } }
        public void SaveAsFile(string Path) { File.WriteAllBytes(Path, Data); }
        public void Delete() { _parent.Items.Remove(this); }
    }

    public class UserProperties : List<UserProperty>
    {
        public UserProperty this[string name]
        {
            get { return this.FirstOrDefault(p => p.Name == name); }
        }

        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
        {
            var property = new UserProperty { Name = Name };
            Add(property);
            return property;
        }
    }

    public class UserProperty
    {
        public string Name { get; internal set; }
        public object Value { get; set; }
    }
}
