using System;
using ExGPG.Handlers;

namespace ExGPG {
    public class ItemHandler {
        InlineEncryptedHandler _h1;
        AttachementEncryptedHandler _h2;
      
        Microsoft.Office.Interop.Outlook.MailItem _item;

        public ItemHandler(Microsoft.Office.Interop.Outlook.MailItem item) {
            _item = item;
            _h1 = new InlineEncryptedHandler();
            _h2 = new AttachementEncryptedHandler();
            _item.Read += new Microsoft.Office.Interop.Outlook.ItemEvents_10_ReadEventHandler(Item_Read);
        }

        private void Item_Read() {
            if (!_item.MessageClass.EndsWith(".ExGPG")) {
                if (_h1.CanHandle(_item) || _h2.CanHandle(_item)) {
                    _item.MessageClass += ".ExGPG";
                }
            }
        }

        private void Item_BeforeRead() {
        }
    }
}
