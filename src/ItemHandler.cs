/*
 * Tags Outlook mail items when they are read. If either encrypted-mail handler accepts the item,
 * ".ExGPG" is appended to its message class.
 */
using System;
using ExGPG.Handlers;

namespace ExGPG {
    public class ItemHandler {
        InlineEncryptedHandler _inlineEncryptedHandler;
        AttachementEncryptedHandler _attachementEncryptedHandler;
      
        Microsoft.Office.Interop.Outlook.MailItem _item;

        public ItemHandler(Microsoft.Office.Interop.Outlook.MailItem item) {
            _item = item;
            _inlineEncryptedHandler = new InlineEncryptedHandler();
            _attachementEncryptedHandler = new AttachementEncryptedHandler();
            _item.Read += new Microsoft.Office.Interop.Outlook.ItemEvents_10_ReadEventHandler(Item_Read);
        }

        private void Item_Read() {
            // The suffix check keeps the class from growing on every later read.
            if (!_item.MessageClass.EndsWith(".ExGPG")) {
                if (_inlineEncryptedHandler.CanHandle(_item) || _attachementEncryptedHandler.CanHandle(_item)) {
                    _item.MessageClass += ".ExGPG";
                }
            }
        }

        private void Item_BeforeRead() {
        }
    }
}
