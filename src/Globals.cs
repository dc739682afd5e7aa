using System;
using System.Collections.Generic;
using Office = Microsoft.Office.Core;

namespace ExGPG
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Office.Tools.Outlook;
    using Outlook = Microsoft.Office.Interop.Outlook;
    using Microsoft.VisualStudio.Tools.Applications.Runtime;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode()]
    internal sealed class Globals
    {
        #region Private Fields

        private static global::ExGPG.ThisAddIn _ThisAddIn;
        private static global::ExGPG.ThisRibbonCollection _ThisRibbonCollection;
        private static ThisFormRegionCollection _ThisFormRegionCollection;

        #endregion

        private Globals()
        {
        }

        #region All Instance-specific Properties

        internal static global::ExGPG.ThisAddIn ThisAddIn
        {
            get
            {
                return _ThisAddIn;
            }

            set
            {
                if (_ThisAddIn == null)
                {
                    _ThisAddIn = value;
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
        }

        internal static global::ExGPG.ThisRibbonCollection Ribbons
        {
            get
            {
                if (_ThisRibbonCollection == null)
                {
                    _ThisRibbonCollection = new global::ExGPG.ThisRibbonCollection();
                }

                return _ThisRibbonCollection;
            }
        }

        internal static ThisFormRegionCollection FormRegions
        {
            get
            {
                if ((_ThisFormRegionCollection == null))
                {
                    _ThisFormRegionCollection = new ThisFormRegionCollection(ThisAddIn.GetFormRegions());
                }

                return _ThisFormRegionCollection;
            }
        }

        #endregion

    }

    [System.Diagnostics.DebuggerNonUserCode()]
    internal sealed class ThisFormRegionCollection : FormRegionReadOnlyCollection
    {
        public ThisFormRegionCollection(System.Collections.Generic.IList<IFormRegion> list) :
            base(list)
        {
        }

        internal WindowFormRegionCollection this[Outlook.Explorer explorer]
        {
            get
            {
                return Globals.ThisAddIn.GetFormRegions<WindowFormRegionCollection>((Microsoft.Office.Interop.Outlook.Explorer)explorer);
            }
        }

        internal WindowFormRegionCollection this[Outlook.Inspector inspector]
        {
            get
            {
                return Globals.ThisAddIn.GetFormRegions<WindowFormRegionCollection>((Microsoft.Office.Interop.Outlook.Inspector)inspector);
            }
        }
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    internal sealed class WindowFormRegionCollection :FormRegionReadOnlyCollection
    {
        #region Public Properties

        internal GpgStatusDisplay GpgStatusDisplay
        {
            get
            {
                return this.FindFirst<GpgStatusDisplay>();
            }
        }

        internal GpgMessageDisplay GpgMessageDisplay
        {
            get
            {
                return this.FindFirst<GpgMessageDisplay>();
            }
        }
        #endregion
    }
}
