// Stand-in for Office's command bars (Microsoft.Office.Core): the Tools menu of Outlook's menu bar,
// whose buttons the add-in adds, and the ribbon control size.
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Core
{
    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10 }
    public enum RibbonControlSize { RibbonControlSizeRegular = 0, RibbonControlSizeLarge = 1 }

    public class CommandBars
    {
        private readonly CommandBar _menuBar = new CommandBar();

        public CommandBars()
        {
            _menuBar.Controls.Items.Add(new CommandBarPopup { Caption = "Tools" });
        }

        public CommandBar this[object index]
        {
            get { return (string)index == "Menu Bar" ? _menuBar : null; }
        }
    }

    public class CommandBar
    {
        public readonly CommandBarControls Controls = new CommandBarControls();
    }

    public class CommandBarControls
    {
        internal readonly List<CommandBarControl> Items = new List<CommandBarControl>();

        public CommandBarControl this[object index]
        {
            get { return Items.FirstOrDefault(c => c.Caption == (string)index); }
        }

        /// <summary>
        /// Only Type is read in this stub: a popup for msoControlPopup, otherwise a button, always
        /// appended. Office also positions the control by Before and deletes it on close when
        /// Temporary is true.
        /// </summary>
        public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
        {
            CommandBarControl control = (MsoControlType)Type == MsoControlType.msoControlPopup ? (CommandBarControl)new CommandBarPopup() : new CommandBarButton();
            Items.Add(control);
            return control;
        }
    }

    public class CommandBarControl
    {
        public string Caption { get; set; }
    }

    public class CommandBarPopup : CommandBarControl
    {
        public readonly CommandBarControls Controls = new CommandBarControls();
    }

    public class CommandBarButton : CommandBarControl
    {
        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public void Execute()
        {
            bool cancelDefault = false;
            if (Click != null) Click(this, ref cancelDefault);
        }
    }
}
