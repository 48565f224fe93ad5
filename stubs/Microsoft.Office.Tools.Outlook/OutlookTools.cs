// Stand-in for Microsoft.Office.Tools.Outlook.dll (the VSTO runtime's Outlook add-in and form-region types): what the
// add-in (015) builds on. The VSTO runtime's own part (creating the add-in, asking it for its ribbon, raising
// Startup/Shutdown, raising a form region's FormRegionShowing when Outlook shows it) is reduced to the public On...
// methods, called by whoever plays Outlook's part.
using System;
using System.Collections;
using System.Collections.Generic;
using OL = Microsoft.Office.Interop.Outlook;

namespace Microsoft.Office.Tools.Outlook
{
    /// <summary>An Outlook add-in: the host application and its Startup/Shutdown events.</summary>
    public abstract class OutlookAddInBase
    {
        protected OutlookAddInBase(OL.Application application) { Application = application; }

        public OL.Application Application { get; private set; }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        public void OnStartup() { Startup?.Invoke(this, EventArgs.Empty); }
        public void OnShutdown() { Shutdown?.Invoke(this, EventArgs.Empty); }

        /// <summary>The add-in's ribbon; the runtime asks for it when Office loads the add-in, before Startup.</summary>
        protected virtual Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject() { return null; }

        public Microsoft.Office.Core.IRibbonExtensibility OnRequestRibbon() { return CreateRibbonExtensibilityObject(); }
    }

    /// <summary>A form region shown in an Outlook inspector.</summary>
    public interface IFormRegion
    {
        OL.Inspector Inspector { get; }
        object OutlookItem { get; }
    }

    /// <summary>A form region control: FormRegionShowing when Outlook shows it, FormRegionClosed when its inspector closes.</summary>
    public abstract class FormRegionBase : System.Windows.Forms.UserControl, IFormRegion
    {
        protected FormRegionBase(OL.Inspector inspector)
        {
            Inspector = inspector;
            OutlookItem = inspector.CurrentItem;
            ((OL.InspectorEvents_10_Event)inspector).Close += () => FormRegionClosed?.Invoke(this, EventArgs.Empty);
        }

        public OL.Inspector Inspector { get; private set; }
        public object OutlookItem { get; private set; }

        public event EventHandler FormRegionShowing;
        public event EventHandler FormRegionClosed;

        public void OnFormRegionShowing() { FormRegionShowing?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>The form regions of one Outlook window.</summary>
    public abstract class FormRegionCollectionBase : IEnumerable<IFormRegion>
    {
        readonly IList<IFormRegion> list;

        protected FormRegionCollectionBase(IList<IFormRegion> list) { this.list = list; }

        public IEnumerator<IFormRegion> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
