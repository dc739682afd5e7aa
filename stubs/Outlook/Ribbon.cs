// Stand-in for VSTO's ribbon designer types (Microsoft.Office.Tools.Ribbon): the tab, group and toggle
// buttons that SendRibbon builds. The host creates the ribbons, raises Load and clicks the toggles.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace Microsoft.Office.Tools.Ribbon
{
    public enum RibbonControlIdType { Custom, Office }

    public class RibbonControlEventArgs : EventArgs { }
    public class RibbonUIEventArgs : EventArgs { }

    public class RibbonControlId
    {
        public RibbonControlIdType ControlIdType { get; set; }
        public string OfficeId { get; set; }
    }

    public class RibbonPosition
    {
        /// <summary>
        /// Ignores officeId and gives an empty position, where VSTO places the group after the
        /// named Office control.
        /// </summary>
        public static RibbonPosition AfterOfficeId(string officeId) { return new RibbonPosition(); }
    }

    public class RibbonComponent : Component
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public void SuspendLayout() { }
        public void ResumeLayout(bool performLayout) { }
        public void PerformLayout() { }
    }

    public class RibbonTab : RibbonComponent
    {
        public readonly RibbonControlId ControlId = new RibbonControlId();
        public readonly List<RibbonGroup> Groups = new List<RibbonGroup>();
    }

    public class RibbonGroup : RibbonComponent
    {
        public readonly List<RibbonComponent> Items = new List<RibbonComponent>();
        public RibbonPosition Position { get; set; }
    }

    public class RibbonToggleButton : RibbonComponent
    {
        public event EventHandler<RibbonControlEventArgs> Click;

        public Core.RibbonControlSize ControlSize { get; set; }
        public Image Image { get; set; }
        public bool ShowImage { get; set; }
        public bool Checked { get; set; }

        internal void PerformClick()
        {
            Checked = !Checked;
            if (Click != null) Click(this, new RibbonControlEventArgs());
        }
    }

    public class OfficeRibbon : RibbonComponent
    {
        public event EventHandler<RibbonUIEventArgs> Load;

        public readonly List<RibbonTab> Tabs = new List<RibbonTab>();
        public string RibbonType { get; set; }

        internal void RaiseLoad()
        {
            if (Load != null) Load(this, new RibbonUIEventArgs());
        }

        internal RibbonToggleButton Toggle(string label)
        {
            return Tabs.SelectMany(t => t.Groups).SelectMany(g => g.Items).OfType<RibbonToggleButton>().First(b => b.Label == label);
        }
    }

    public class RibbonReadOnlyCollection
    {
        public T GetRibbon<T>() where T : OfficeRibbon
        {
            return OutlookHost.Host.Ribbons.OfType<T>().FirstOrDefault();
        }

        public T GetRibbonContextCollection<T>(object window) where T : RibbonReadOnlyCollection, new()
        {
            // Ignores the window and gives a new empty collection, where VSTO gives the ribbons of
            // that window.
            return new T();
        }
    }
}
