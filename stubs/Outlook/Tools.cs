// Stand-in for the VSTO runtime (Microsoft.Office.Tools, Microsoft.Office.Tools.Outlook,
// Microsoft.VisualStudio.Tools.Applications.Runtime): the add-in's base class with the lifecycle that
// ThisAddIn.Designer.cs overrides, and the form region types. The host (Host.cs) drives them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using OutlookInterop = Microsoft.Office.Interop.Outlook;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int index) { }
    }

    public interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }
}

namespace Microsoft.Office.Tools
{
    public class CustomTaskPaneCollection : IDisposable
    {
        public CustomTaskPaneCollection(object itemProvider, object hostContext, string primaryCookie, object hostItem, string identifier) { }
        public void BeginInit() { }
        public void EndInit() { }
        public void Dispose() { }
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    public abstract class OutlookAddIn
    {
        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected OutlookAddIn(string primaryCookie, string identifier) { }

        /// <summary>
        /// These are always null here, where the VSTO runtime supplies live data-host,
        /// item-provider and host-context objects.
        /// </summary>
        protected Microsoft.VisualStudio.Tools.Applications.Runtime.ICachedDataProvider DataHost { get { return null; } }
        protected object ItemProvider { get { return null; } }
        protected object HostContext { get { return null; } }

        protected virtual void Initialize() { }
        protected virtual void FinishInitialization() { }
        protected virtual void InitializeDataBindings() { }
        protected virtual void OnStartup() { if (Startup != null) Startup(this, EventArgs.Empty); }
        protected virtual void OnShutdown() { if (Shutdown != null) Shutdown(this, EventArgs.Empty); }
        protected void BeginInit() { }
        protected void EndInit() { }

        /// <summary>
        /// Ignores both arguments and always gives the host's Application, where VSTO looks the
        /// host item up by type and cookie.
        /// </summary>
        protected T GetHostItem<T>(Type type, string primaryCookie)
        {
            return (T)(object)OutlookHost.Host.Application;
        }

        public IList<IFormRegion> GetFormRegions()
        {
            return OutlookHost.Host.Regions;
        }

        public T GetFormRegions<T>(object window) where T : FormRegionReadOnlyCollection, new()
        {
            var regions = new T();
            regions.Items.AddRange(OutlookHost.Host.Regions);
            return regions;
        }

        internal void Start()
        {
            Initialize();
            FinishInitialization();
        }

        internal void Stop()
        {
            OnShutdown();
        }
    }

    public interface IFormRegion
    {
    }

    public interface IFormRegionFactory
    {
        event EventHandler<FormRegionInitializingEventArgs> FormRegionInitializing;
        FormRegionManifest Manifest { get; }
        string Kind { get; }
        IFormRegion CreateFormRegion(OutlookInterop.FormRegion formRegion);
        byte[] GetFormRegionStorage(object outlookItem, OutlookInterop.OlFormRegionMode formRegionMode, OutlookInterop.OlFormRegionSize formRegionSize);
        bool IsDisplayedForItem(object outlookItem, OutlookInterop.OlFormRegionMode formRegionMode, OutlookInterop.OlFormRegionSize formRegionSize);
    }

    public enum FormRegionType { Adjoining, Replacement, ReplaceAll, Separate }

    public class FormRegionManifest
    {
        public string FormRegionName { get; set; }
        public FormRegionType FormRegionType { get; set; }
        public bool ShowInspectorCompose { get; set; }
        public string Title { get; set; }
    }

    public class FormRegionInitializingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Mode and size are dropped and only the item is kept, where VSTO exposes them as
        /// FormRegionMode and FormRegionSize.
        /// </summary>
        public FormRegionInitializingEventArgs(object outlookItem, OutlookInterop.OlFormRegionMode formRegionMode, OutlookInterop.OlFormRegionSize formRegionSize, bool cancel)
            : base(cancel)
        {
            OutlookItem = outlookItem;
        }

        public object OutlookItem { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class FormRegionNameAttribute : Attribute
    {
        public FormRegionNameAttribute(string name) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class FormRegionMessageClassAttribute : Attribute
    {
        public FormRegionMessageClassAttribute(string messageClass) { MessageClass = messageClass; }
        public string MessageClass { get; private set; }
    }

    public class FormRegionControl : UserControl, IFormRegion
    {
        public event EventHandler FormRegionShowing;
        public event EventHandler FormRegionClosed;

        /// <summary>
        /// The Outlook form region is ignored, where VSTO keeps it as OutlookFormRegion.
        /// </summary>
        public FormRegionControl(OutlookInterop.FormRegion formRegion) { }

        public object OutlookItem { get; internal set; }
        public IFormRegionFactory Factory { get; set; }

        internal void RaiseShowing(object item)
        {
            OutlookItem = item;
            if (FormRegionShowing != null) FormRegionShowing(this, EventArgs.Empty);
        }

        internal void RaiseClosed()
        {
            if (FormRegionClosed != null) FormRegionClosed(this, EventArgs.Empty);
        }
    }

    public class FormRegionReadOnlyCollection
    {
        internal readonly List<IFormRegion> Items = new List<IFormRegion>();

        protected FormRegionReadOnlyCollection() { }

        public FormRegionReadOnlyCollection(IList<IFormRegion> list) { Items.AddRange(list); }

        public T FindFirst<T>() where T : IFormRegion
        {
            return Items.OfType<T>().FirstOrDefault();
        }
    }
}
