namespace ExGPG {
    [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "10.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal sealed class ThisRibbonCollection : Microsoft.Office.Tools.Ribbon.RibbonReadOnlyCollection {
        internal SendRibbon SendRibbon {
            get { return this.GetRibbon<SendRibbon>(); }
        }

        internal ThisRibbonCollection this[Microsoft.Office.Interop.Outlook.Inspector inspector] {
            get { return this.GetRibbonContextCollection<ThisRibbonCollection>(inspector); }
        }

        internal ThisRibbonCollection this[Microsoft.Office.Interop.Outlook.Explorer explorer] {
            get { return this.GetRibbonContextCollection<ThisRibbonCollection>(explorer); }
        }

        public ThisRibbonCollection() {
        }
    }
}
