/*
 * Defines the MMC list view for load balancer backends; on initialization it keeps a typed link to
 * its owning scope node and lays out seven columns.
 */
using log4net;
using Microsoft.ManagementConsole;
using System.Reflection;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Backends
{
    sealed class BackendsView : MmcListView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private BackendsScopeNode parentScopeNode;

        protected override void OnInitialize(AsyncStatus status)
        {
            log.Trace();
            base.OnInitialize(status);
            // Null when the owner is not a BackendsScopeNode, because as does not throw.
            parentScopeNode = ScopeNode as BackendsScopeNode;
            // The existing first column is renamed, not added, so Name stays leftmost.
            Columns[0].Title = "Name";
            Columns[0].SetWidth(150);
            Columns.Add(new MmcListViewColumn("ID"));
            Columns.Add(new MmcListViewColumn("EID"));
            Columns.Add(new MmcListViewColumn("Address"));
            Columns.Add(new MmcListViewColumn("Clients connected"));
            Columns.Add(new MmcListViewColumn("Bytes received"));
            Columns.Add(new MmcListViewColumn("Bytes sent"));
        }
    }
}
