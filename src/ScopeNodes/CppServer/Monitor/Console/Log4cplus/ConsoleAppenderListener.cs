using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using log4net;
using log4net.Core;
using log4net.Layout;
using log4net.Util;
using Newtonsoft.Json;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Console.Log4cplus
{
    /// <summary>
    /// The console's end of a log viewer: it listens on a free port, receives the events the
    /// engine sends there, formats each with the server's log pattern and colours it by level.
    /// </summary>
    internal sealed class ConsoleAppenderListener
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly Level[] Levels = { Level.Trace, Level.Debug, Level.Info, Level.Warn, Level.Error, Level.Fatal };

        private readonly ServerData serverData;
        private readonly List<TcpClient> clients = new List<TcpClient>();
        private TcpListener tcpListener;
        private SynchronizationContext context;

        /// <summary>
        /// Raised on the synchronization context that was current when Start was called, or on
        /// the receiving thread when there was none.
        /// </summary>
        public event EventHandler<ConsoleAppenderMessageEventArgs> MessageAppended;

        public ConsoleAppenderListener(ServerData serverData)
        {
            this.serverData = serverData;
        }

        public int Port
        {
            get { return ((IPEndPoint)tcpListener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            log.Trace();
            context = SynchronizationContext.Current;
            tcpListener = new TcpListener(IPAddress.Any, 0);
            tcpListener.Start();
            new Thread(Accept) { IsBackground = true, Name = "Log viewer " + Port }.Start();
        }

        /// <summary>
        /// Stops listening and closes the connections, so the engine sees the viewer gone.
        /// </summary>
        public void Stop()
        {
            log.Trace();
            tcpListener.Stop();
            lock (clients)
            {
                foreach (var client in clients)
                {
                    client.Close();
                }
                clients.Clear();
            }
        }

        private void Accept()
        {
            log.Trace();
            while (true)
            {
                TcpClient client;
                try
                {
                    client = tcpListener.AcceptTcpClient();
                }
                catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
                {
                    // Stopped.
                    return;
                }
                lock (clients)
                {
                    clients.Add(client);
                }
                new Thread(() => Receive(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// Reads one connection until the engine closes it; a frame cut short ends the connection
        /// without a line.
        /// </summary>
        private void Receive(TcpClient client)
        {
            log.Trace();
            try
            {
                var stream = client.GetStream();
                LogEventReader.JsonLogEvent logEvent;
                while ((logEvent = LogEventReader.Read(stream)) != null)
                {
                    Append(logEvent);
                }
            }
            catch (IOException e)
            {
                log.WarnFormat("Log viewer connection ended: {0}", e.Message);
            }
            catch (JsonException e)
            {
                log.ErrorFormat("Log viewer received a malformed event: {0}", e.Message);
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                lock (clients)
                {
                    clients.Remove(client);
                }
                client.Close();
            }
        }

        private void Append(LogEventReader.JsonLogEvent logEvent)
        {
            log.Trace();
            var args = new ConsoleAppenderMessageEventArgs
            {
                Message = new PatternLayout(serverData.LogPattern).Format(ToLoggingEvent(logEvent)),
                Color = ToColor(serverData.LogColors, logEvent.level)
            };
            if (context != null)
            {
                context.Post(s => OnMessageAppended(args), null);
            }
            else
            {
                OnMessageAppended(args);
            }
        }

        private void OnMessageAppended(ConsoleAppenderMessageEventArgs args)
        {
            log.Trace();
            var handler = MessageAppended;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// The engine's event as log4net's, as LogSettingsDialog builds its example.
        /// </summary>
        private static LoggingEvent ToLoggingEvent(LogEventReader.JsonLogEvent logEvent)
        {
            log.Trace();
            var eventData = new LoggingEventData();
            eventData.LoggerName = logEvent.logger;
            eventData.Level = Levels[LevelIndex(logEvent.level)];
            eventData.ThreadName = logEvent.thread;
            eventData.TimeStampUtc = Epoch.AddMilliseconds(logEvent.time);
            eventData.Message = logEvent.message;
            eventData.LocationInfo = new LocationInfo("?", "?", logEvent.file, logEvent.line.ToString());
            eventData.Properties = new PropertiesDictionary();
            return new LoggingEvent(eventData);
        }

        /// <summary>
        /// The index into Levels of an engine level number (numbered as in
        /// LogLevelValuesGet.DefaultValues): the level at or below it; TRACE below TRACE.
        /// </summary>
        private static int LevelIndex(int value)
        {
            return Math.Max(0, Math.Min(Levels.Length - 1, value / 10000));
        }

        private static Color ToColor(ServerData.ServerLogColors colors, int value)
        {
            return new[] { colors.Trace, colors.Debug, colors.Info, colors.Warn, colors.Error, colors.Fatal }[LevelIndex(value)];
        }
    }
}
