using System.Diagnostics;
using System.Runtime.CompilerServices;
using log4net;
using log4net.Core;

namespace Welravo.JalreTec.ManagementConsole
{
    /// <summary>
    /// Adds the TRACE level to log4net's ILog, which only offers DEBUG and above.
    /// </summary>
    internal static class LogExtensions
    {
        /// <summary>
        /// Logs the calling method's name at TRACE level; used as the first line of a method.
        /// </summary>
        public static void Trace(this ILog log, [CallerMemberName] string memberName = "")
        {
            if (log.Logger.IsEnabledFor(Level.Trace))
            {
                log.Logger.Log(typeof(LogExtensions), Level.Trace, memberName, null);
            }
        }
    }
}
