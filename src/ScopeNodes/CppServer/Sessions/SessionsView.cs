using System;
using System.Reflection;
using log4net;
using Microsoft.ManagementConsole;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions
{
    /// <summary>
    /// Lists the sessions under the session table's column titles, and their TIP recording state.
    /// </summary>
    internal sealed class SessionsView : MmcListView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private SessionsScopeNode parentScopeNode;

        protected override void OnInitialize(AsyncStatus status)
        {
            log.Trace();
            base.OnInitialize(status);
            parentScopeNode = ScopeNode as SessionsScopeNode;
            if (parentScopeNode != null)
            {
                parentScopeNode.ColumnsChanged += OnColumnsChanged;
                SetColumns();
            }
        }

        protected override void OnShutdown(SyncStatus status)
        {
            log.Trace();
            if (parentScopeNode != null)
            {
                parentScopeNode.ColumnsChanged -= OnColumnsChanged;
            }
            base.OnShutdown(status);
        }

        private void OnColumnsChanged(object sender, EventArgs e)
        {
            log.Trace();
            SetColumns();
        }

        /// <summary>
        /// Column 0 shows the node's name, the table's first value; the other table columns
        /// follow, then the recording state, in the order of the session nodes' sub-items.
        /// </summary>
        private void SetColumns()
        {
            log.Trace();

            string[] titles = parentScopeNode.Columns;
            if (titles.Length == 0)
            {
                return;
            }

            Columns.Clear();
            foreach (string title in titles)
            {
                Columns.Add(new MmcListViewColumn(title));
            }
            Columns.Add(new MmcListViewColumn("TIP recording"));
        }
    }
}
