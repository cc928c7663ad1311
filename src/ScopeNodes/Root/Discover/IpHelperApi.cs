/*
 * Declares the native structures and entry point for reading the Windows TCP connection table with
 * owning process ids, for both IPv4 and IPv6. GetExtendedTcpTable fills a caller-allocated buffer
 * shaped like one of the table structs. When the buffer is too small, it returns an error and
 * writes the required size into tcpTableLength. Rows of either address family are read through
 * ITCPROW, which gives the state, the pid and IPEndPoint values for both ends. Ports are decoded
 * by ByteToPort.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.Root.Discover
{
    public class IpHelperApi
    {
        /// <summary>
        /// A common view over IPv4 and IPv6 rows lets callers handle both families with the same
        /// code.
        /// </summary>
        public interface ITCPROW
        {
            TcpState getState();
            int getPid();
            IPEndPoint getLocal();
            IPEndPoint getRemote();
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MIB_TCPROW_OWNER_PID : ITCPROW
        {
            public TcpState state;
            /// <summary>
            /// The address is read as a raw uint and handed to IPEndPoint as a long, which takes
            /// its bytes in memory order as the address bytes.
            /// </summary>
            public uint localAddr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] localPort;
            public uint remoteAddr;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] remotePort;
            public uint owningPid;

            public TcpState getState()
            {
                return state;
            }

            public int getPid()
            {
                // A pid above int.MaxValue would wrap to a negative number in this cast.
                return (int)owningPid;
            }

            public IPEndPoint getLocal()
            {
                // Nested types may call the private ByteToPort of their enclosing class.
                return new IPEndPoint(localAddr, IpHelperApi.ByteToPort(localPort));
            }

            public IPEndPoint getRemote()
            {
                return new IPEndPoint(remoteAddr, IpHelperApi.ByteToPort(remotePort));
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MIB_TCP6ROW_OWNER_PID : ITCPROW
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] localAddr;
            public uint localScopeId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] localPort;

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] remoteAddr;
            public uint remoteScopeId;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] remotePort;

            public TcpState state;
            public uint owningPid;

            public TcpState getState()
            {
                return state;
            }

            public int getPid()
            {
                return (int)owningPid;
            }

            public IPEndPoint getLocal()
            {
                // The 16 address bytes plus the scope id build a scoped IPv6 address.
                return new IPEndPoint(new IPAddress(localAddr, localScopeId), IpHelperApi.ByteToPort(localPort));
            }

            public IPEndPoint getRemote()
            {
                return new IPEndPoint(new IPAddress(remoteAddr, remoteScopeId), IpHelperApi.ByteToPort(remotePort));
            }
        }

        /// <summary>
        /// SizeConst = 1 maps only the first row. The dwNumEntries rows sit back to back in the
        /// native buffer, so later rows must be read from the buffer memory after the count.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MIB_TCPTABLE_OWNER_PID
        {
            public uint dwNumEntries;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1, ArraySubType = UnmanagedType.Struct)]
            public MIB_TCPROW_OWNER_PID[] table;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MIB_TCP6TABLE_OWNER_PID
        {
            public uint dwNumEntries;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1, ArraySubType = UnmanagedType.Struct)]
            public MIB_TCP6ROW_OWNER_PID[] table;
        }

        /// <summary>
        /// Members number from 0 in declaration order, matching the native values; for example,
        /// TCP_TABLE_OWNER_PID_ALL is 5.
        /// </summary>
        public enum TCP_TABLE_CLASS : int
        {
            TCP_TABLE_BASIC_LISTENER,
            TCP_TABLE_BASIC_CONNECTIONS,
            TCP_TABLE_BASIC_ALL,
            TCP_TABLE_OWNER_PID_LISTENER,
            TCP_TABLE_OWNER_PID_CONNECTIONS,
            TCP_TABLE_OWNER_PID_ALL,
            TCP_TABLE_OWNER_MODULE_LISTENER,
            TCP_TABLE_OWNER_MODULE_CONNECTIONS,
            TCP_TABLE_OWNER_MODULE_ALL
        }

        /// <summary>
        /// These are the Windows address family values passed as ipVersion: 2 for IPv4 and 23 for
        /// IPv6.
        /// </summary>
        public const int AF_INET = 2;
        public const int AF_INET6 = 23;

        [DllImport("iphlpapi.dll", SetLastError = true)]
        internal static extern uint GetExtendedTcpTable(IntPtr tcpTable, ref int tcpTableLength, bool sort, int ipVersion, TCP_TABLE_CLASS tcpTableType, int reserved = 0);

        /// <summary>
        /// Convert bytes to port number
        /// </summary>
        /// <param name="bytes">Byte array</param>
        /// <returns>Port number</returns>
        private static int ByteToPort(byte[] bytes)
        {
            // Bytes 0 and 1 hold the port high byte first, so {0x1F, 0x90, 0, 0} gives 31*256 +
            // 144 = 8080. Bytes 2 and 3 are shifted into the upper bits, so the result is a valid
            // port only when they are zero.
            return (int)((bytes[0] << 8) + bytes[1] + (bytes[2] << 24) + (bytes[3] << 16));
        }
    }
}
