using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.Root.Discover
{
    public static class IPHlpWrapper
    {
        // Gets the current TCP connections.
        public static IList<TcpRow> GetAllTCPConnections()
        {
            List<TcpRow> tTable = GetTCPConnections<IpHelperApi.MIB_TCPROW_OWNER_PID, IpHelperApi.MIB_TCPTABLE_OWNER_PID>(IpHelperApi.AF_INET);      // Retrieve IPv4 connections
            // The IPv6 rows are appended after the IPv4 ones in the same list.
            tTable.AddRange(GetTCPConnections<IpHelperApi.MIB_TCP6ROW_OWNER_PID, IpHelperApi.MIB_TCP6TABLE_OWNER_PID>(IpHelperApi.AF_INET6));           // Retrieve IPv6 connections
            return tTable;
        }

        /// <summary>
        /// IPT must expose a public field named dwNumEntries, because the entry count is read from
        /// it by reflection.
        /// </summary>
        private static List<TcpRow> GetTCPConnections<IPR, IPT>(int ipVersion) where IPR : IpHelperApi.ITCPROW
        // IPR = Row Type, IPT = Table Type
        {
            List<TcpRow> tTcpRows = new List<TcpRow>();
            int buffSize = 0;

            Type tableType = typeof(IPT);
            FieldInfo fieldInfo = tableType.GetField("dwNumEntries");

            // how much memory do we need?
            uint ret = IpHelperApi.GetExtendedTcpTable(IntPtr.Zero, ref buffSize, true, ipVersion, IpHelperApi.TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL, 0);
            // buffSize now holds the size reported by the first, sizing call; the second call
            // fills this buffer.
            IntPtr tcpTablePtr = Marshal.AllocHGlobal(buffSize);

            try
            {
                ret = IpHelperApi.GetExtendedTcpTable(tcpTablePtr, ref buffSize, true, ipVersion, IpHelperApi.TCP_TABLE_CLASS.TCP_TABLE_OWNER_PID_ALL, 0);
                // On any nonzero result the method returns an empty list rather than throwing.
                if (ret == 0)
                {
                    // Get the table
                    IPT table = (IPT)Marshal.PtrToStructure(tcpTablePtr, typeof(IPT));

                    // Row size  
                    int rowSize = Marshal.SizeOf(typeof(IPR));

                    // Get number of entries in table
                    uint tableEntries = (uint)fieldInfo.GetValue(table);

                    // Init pointer to first row
                    IntPtr tRowPtr = (IntPtr)((long)tcpTablePtr + 4);
                    // Rows start 4 bytes in, right after the DWORD entry count, and are read back
                    // to back at rowSize spacing.
                    for (int i = 0; i < tableEntries; i++)
                    {
                        // get the row
                        IPR tcpRow = (IPR)Marshal.PtrToStructure(tRowPtr, typeof(IPR));
                        // A row that TcpRow cannot convert is dropped so the remaining rows are
                        // still returned.
                        try
                        {
                            // Add row to list
                            tTcpRows.Add(new TcpRow(tcpRow));
                        }
                        catch (Exception)
                        {
                            // Skip
                        }
                        tRowPtr = (IntPtr)((long)tRowPtr + rowSize);   // next entry
                    }
                }
            }
            finally
            {
                // Freed in finally so the unmanaged buffer is released even when marshalling
                // throws.
                Marshal.FreeHGlobal(tcpTablePtr);
            }
            return tTcpRows;
        }
    }
}
