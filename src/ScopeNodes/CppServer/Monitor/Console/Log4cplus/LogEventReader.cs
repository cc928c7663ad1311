using System.IO;
using System.Reflection;
using System.Text;
using log4net;
using Newtonsoft.Json;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Console.Log4cplus
{
    /// <summary>
    /// Reads the log events an engine sends to a log viewer: each is one frame, a 4-byte
    /// big-endian length and then that many bytes of UTF-8 JSON.
    /// </summary>
    internal static class LogEventReader
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Json event struct
#pragma warning disable

        /// <summary>
        /// One event; level is in the numbering of LogLevelValuesGet.DefaultValues, time in
        /// milliseconds since the Unix epoch (UTC).
        /// </summary>
        public class JsonLogEvent
        {
            public int level;
            public string logger = string.Empty;
            public string thread = string.Empty;
            public string message = string.Empty;
            public long time;
            public string file = string.Empty;
            public int line;
        }

#pragma warning restore
        #endregion Json event struct

        /// <summary>
        /// Reads the next event; null when the stream ends between two frames. A stream that ends
        /// inside a frame throws EndOfStreamException.
        /// </summary>
        public static JsonLogEvent Read(Stream stream)
        {
            log.Trace();
            byte[] header = new byte[4];
            if (!ReadFully(stream, header, true))
            {
                return null;
            }
            int length = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
            byte[] payload = new byte[length];
            ReadFully(stream, payload, false);
            return JsonConvert.DeserializeObject<JsonLogEvent>(Encoding.UTF8.GetString(payload));
        }

        /// <summary>
        /// Fills the buffer; false when the stream ended before its first byte and that is allowed.
        /// </summary>
        private static bool ReadFully(Stream stream, byte[] buffer, bool endAllowed)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int count = stream.Read(buffer, offset, buffer.Length - offset);
                if (count == 0)
                {
                    if (offset == 0 && endAllowed)
                    {
                        return false;
                    }
                    throw new EndOfStreamException("The log event frame was cut short");
                }
                offset += count;
            }
            return true;
        }
    }
}
