// Stand-in for MMC 3.0's Microsoft.ManagementConsole, written for running the snap-in on this machine.

using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
    /// <summary>
    /// Describes a view the console can show for a scope node.
    /// </summary>
    public abstract class ViewDescription
    {
        internal ViewDescription()
        {
        }

        public string DisplayName { get; set; }

        public Type ViewType { get; set; }

        public object Tag { get; set; }

        public string LanguageIndependentName { get; set; }
    }

    /// <summary>
    /// Describes a view that shows a Windows Forms control.
    /// </summary>
    public class FormViewDescription : ViewDescription
    {
        public FormViewDescription()
        {
        }

        public FormViewDescription(Type controlType)
        {
            ControlType = controlType;
        }

        public Type ControlType { get; set; }
    }

    [Flags]
    public enum MmcListViewOptions
    {
        Default = 0,
        ExcludeScopeNodes = 1,
        SingleSelect = 2
    }

    /// <summary>
    /// Describes a list view of the node's children.
    /// </summary>
    public class MmcListViewDescription : ViewDescription
    {
        public MmcListViewDescription()
        {
        }

        public MmcListViewOptions Options { get; set; }
    }

    /// <summary>
    /// The view descriptions of a scope node; the console shows the one at DefaultIndex.
    /// </summary>
    public class ViewDescriptionCollection
    {
        private readonly List<ViewDescription> items = new List<ViewDescription>();

        internal ViewDescriptionCollection()
        {
        }

        public int Count
        {
            get { return items.Count; }
        }

        public ViewDescription this[int index]
        {
            get { return items[index]; }
        }

        public int DefaultIndex { get; set; }

        /// <summary>Tells the owning node that its views changed.</summary>
        internal System.Action Changed;

        public void Add(ViewDescription viewDescription)
        {
            if (viewDescription == null)
            {
                throw new ArgumentNullException("viewDescription");
            }

            items.Add(viewDescription);
            if (Changed != null)
            {
                Changed();
            }
        }

        public void Clear()
        {
            items.Clear();
            if (Changed != null)
            {
                Changed();
            }
        }
    }

    /// <summary>
    /// A view the console shows in its result pane for a scope node.
    /// </summary>
    public abstract class View
    {
        internal View()
        {
        }

        public ScopeNode ScopeNode { get; internal set; }

        public SnapInBase SnapIn
        {
            get { return ScopeNode != null ? ScopeNode.SnapIn : null; }
        }

        internal ViewDescription Description { get; set; }

        protected virtual void OnInitialize(AsyncStatus status)
        {
        }

        protected virtual void OnShow()
        {
        }

        protected virtual void OnHide()
        {
        }

        protected virtual void OnShutdown(SyncStatus status)
        {
        }

        internal void DoInitialize(AsyncStatus status)
        {
            OnInitialize(status);
        }

        internal void DoShow()
        {
            OnShow();
        }

        internal void DoHide()
        {
            OnHide();
        }

        internal void DoShutdown(SyncStatus status)
        {
            OnShutdown(status);
        }
    }

    /// <summary>
    /// Implemented by a form view's control to get its view before the view is initialized.
    /// </summary>
    public interface IFormViewControl
    {
        void Initialize(FormView view);
    }

    /// <summary>
    /// A view that shows a Windows Forms control.
    /// </summary>
    public class FormView : View
    {
        public FormView()
        {
        }

        public Control Control { get; internal set; }
    }

    /// <summary>
    /// A view that lists the node's children, one column per MmcListViewColumn.
    /// </summary>
    public class MmcListView : View
    {
        public MmcListView()
        {
            Columns = new MmcListViewColumnCollection();
            Columns.Add(new MmcListViewColumn("Name"));
        }

        public MmcListViewColumnCollection Columns { get; private set; }
    }

    /// <summary>
    /// A column of an MmcListView.
    /// </summary>
    public class MmcListViewColumn
    {
        public MmcListViewColumn()
            : this(string.Empty, -1)
        {
        }

        public MmcListViewColumn(string title)
            : this(title, -1)
        {
        }

        public MmcListViewColumn(string title, int width)
        {
            Title = title;
            Width = width;
        }

        public string Title { get; set; }

        /// <summary>Width in pixels; -1 lets the console choose.</summary>
        internal int Width { get; private set; }

        public void SetWidth(int width)
        {
            Width = width;
        }
    }

    /// <summary>
    /// The columns of an MmcListView.
    /// </summary>
    public class MmcListViewColumnCollection
    {
        private readonly List<MmcListViewColumn> items = new List<MmcListViewColumn>();

        internal MmcListViewColumnCollection()
        {
        }

        public int Count
        {
            get { return items.Count; }
        }

        public MmcListViewColumn this[int index]
        {
            get { return items[index]; }
        }

        public void Add(MmcListViewColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            items.Add(column);
        }

        public void AddRange(MmcListViewColumn[] columns)
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }

            foreach (MmcListViewColumn column in columns)
            {
                Add(column);
            }
        }

        public void Clear()
        {
            items.Clear();
        }
    }
}
