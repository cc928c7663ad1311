using System.Reflection;
using log4net;
using Microsoft.ManagementConsole;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Packages
{
    /// <summary>
    /// Lists the packages: the node's name is the file name, its sub-items the id and description.
    /// </summary>
    internal sealed class PackagesView : MmcListView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected override void OnInitialize(AsyncStatus status)
        {
            log.Trace();
            base.OnInitialize(status);
            Columns[0].Title = "File name";
            Columns[0].SetWidth(200);
            Columns.Add(new MmcListViewColumn("ID"));
            Columns.Add(new MmcListViewColumn("Description", 250));
        }
    }
}
