/*
 * Extension helpers on Outlook mail items. They collect recipient addresses for encryption, wrap
 * the body into short lines, and store the sign and encrypt choices as yes/no user properties on
 * the item itself. FixWidth splits the text into lines and calls SplitOffHead to cut pieces off
 * each over-long line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ExGPG
{
    public static class MailItemExtension
    {
        public const string SignProperty = "exGpgSign";
        public const string EncryptProperty = "exGpgEncrypt";

        /// <summary>
        /// Appends the configured user key id after the recipient addresses, so the list has at
        /// least one entry even when there are no recipients.
        /// </summary>
        public static List<string> EncryptFor(this Outlook.MailItem item)
        {
            var result = item.GetRecipients();
            result.Add(Context.Instance.Settings.UserKeyId);
            return result;
        }

        public static string BodyWidthFixed(this Outlook.MailItem item)
        {
            var body = item.BodyNewLine();
            return FixWidth(body);
        }

        public static string FixWidth(string raw)
        {
            // Only lines longer than 78 characters are cut. They are cut repeatedly, each cut
            // piece gets a trailing space, and the final remainder of at most 78 characters
            // becomes its own line.
            var lines = raw.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            var fixedLines = new List<string>();
            foreach (var item in lines)
            {
                var rest = item;
                while (rest.Length > 78)
                {
                    var head = SplitOffHead(rest);
                    fixedLines.Add(head + " ");
                    rest = rest.Substring(head.Length);
                }
                fixedLines.Add(rest);
            }
            return string.Join(Environment.NewLine, fixedLines.ToArray());
        }

        /// <summary>
        /// Gathers space-separated words while the built text plus the next word and one space
        /// stays under 78 characters. Each word is added with a leading space, so the result starts
        /// with a space. If the first word alone is too long, it is cut instead: a 90-character
        /// word returns its first 78 characters.
        /// </summary>
        static string SplitOffHead(string line)
        {
            var parts = line.Split(new[] { " " }, StringSplitOptions.None);
            var build = string.Empty;
            foreach (var item in parts)
            {
                if (build.Length + item.Length + 1 < 78)
                {
                    build += " " + item;
                    continue;
                }

                if (build.Length == 0)
                    return item.Length > 78 ? item.Substring(0, 78) : item;

                return build;
            }
            return string.Empty;
        }

        /// <summary>
        /// Makes the body end in a blank line. "text" gets two newlines, "text" ending in one
        /// newline gets one more, and a body that already ends in two is returned unchanged.
        /// </summary>
        public static string BodyNewLine(this Outlook.MailItem item)
        {
            if (item.Body.EndsWith(Environment.NewLine + Environment.NewLine))
                return item.Body;
            if (item.Body.EndsWith(Environment.NewLine))
                return item.Body + Environment.NewLine;
            else
                return item.Body + Environment.NewLine + Environment.NewLine;
        }

        public static List<string> GetRecipients(this Outlook.MailItem item)
        {
            var result = new List<string>();
            foreach (Outlook.Recipient recipient in item.Recipients)
            {
                var addressEntry = recipient.AddressEntry;
                // An Exchange entry does not carry an SMTP address in Address, so its primary SMTP
                // address is used instead; other entries use Address directly.
                if (addressEntry.AddressEntryUserType == Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry)
                {
                    var exchangeUser = addressEntry.GetExchangeUser();
                    result.Add(exchangeUser.PrimarySmtpAddress);
                }
                else
                    result.Add(addressEntry.Address);
            }
            return result;
        }

        /// <summary>
        /// Same as GetRecipients, but takes Address as it is, without resolving Exchange users.
        /// </summary>
        public static List<string> GetRecipientsSimple(this Outlook.MailItem item)
        {
            var result = new List<string>();
            foreach (Outlook.Recipient recipient in item.Recipients)
            {
                var addressEntry = recipient.AddressEntry;
                result.Add(addressEntry.Address);
            }
            return result;
        }

        public static bool GetEncrypt(this Outlook.MailItem item)
        {
            // A missing property reads as false, so an item that was never marked is neither
            // encrypted nor signed.
            if (item.UserProperties[EncryptProperty] == null)
                return false;

            return (bool)item.UserProperties[EncryptProperty].Value;
        }

        public static bool GetSign(this Outlook.MailItem item)
        {
            if (item.UserProperties[SignProperty] == null)
                return false;

            return (bool)item.UserProperties[SignProperty].Value;
        }

        public static void SetEncrypt(this Outlook.MailItem item, bool value)
        {
            // The property is created on first write as a yes/no property, so later reads through
            // GetEncrypt find it and can cast its value to bool.
            if (item.UserProperties[EncryptProperty] == null)
                item.UserProperties.Add(EncryptProperty, Outlook.OlUserPropertyType.olYesNo, true, 1);

            item.UserProperties[EncryptProperty].Value = value;
        }

        public static void SetSign(this Outlook.MailItem item, bool value)
        {
            // Mirrors SetEncrypt for the sign flag.
            if (item.UserProperties[SignProperty] == null)
                item.UserProperties.Add(SignProperty, Outlook.OlUserPropertyType.olYesNo, true, 1);

            item.UserProperties[SignProperty].Value = value;
        }
    }
}
