/*
 * Turns one row of a TCP connection table, given as an IpHelperApi.ITCPROW, into read-only .NET
 * values: the connection state, the local and remote endpoints, and the owning process.
 */
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.Root.Discover
{
    public class TcpRow
    {
        public IPEndPoint LocalEndPoint { get; private set; }
        public IPEndPoint RemoteEndPoint { get; private set; }
        public TcpState State { get; private set; }
        public Process Process { get; private set; }

        public TcpRow(IpHelperApi.ITCPROW tcpRow)
        {
            State = tcpRow.getState();
            // GetProcessById throws ArgumentException when no process with that ID is running, so
            // the constructor fails for such rows.
            Process = Process.GetProcessById(tcpRow.getPid());
            LocalEndPoint = tcpRow.getLocal();
            RemoteEndPoint = tcpRow.getRemote();
        }
    }
}
