using System;

namespace ExGPG {
    public class ItemHandler {
        InlineEncryptedHandler _h1;
        AttachementEncryptedHandler _h2;
      
        Microsoft.Office.Interop.Outlook.MailItem _item;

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
