using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using Welravo.JalreTec.ManagementConsole.JsonData;

namespace Welravo.JalreTec.ManagementConsole
{
    /// <summary>
    /// One server the console manages: its saved JSON data and the state of this session.
    /// </summary>
    internal class ServerData
    {
        private JsonServerData jsonData = new JsonServerData();

        public ServerData()
        {
            LogColors = new ServerLogColors(this);
        }

        /// <summary>
        /// The saved part; backends of a load balancer share their balancer's instance.
        /// </summary>
        public JsonServerData JsonData
        {
            get { return jsonData; }
            set { jsonData = value; }
        }

        public string Name
        {
            get { return jsonData.Name; }
            set { jsonData.Name = value; }
        }

        public string Hostname
        {
            get { return jsonData.Hostname; }
            set { jsonData.Hostname = value; }
        }

        public string Port
        {
            get { return jsonData.Port; }
            set { jsonData.Port = value; }
        }

        public bool Secure
        {
            get { return jsonData.Secure; }
            set { jsonData.Secure = value; }
        }

        public string Username
        {
            get { return jsonData.Username; }
            set { jsonData.Username = value; }
        }

        public string Password
        {
            get { return jsonData.Password; }
            set { jsonData.Password = value; }
        }

        public string LogPattern
        {
            get { return jsonData.LogPattern; }
            set { jsonData.LogPattern = value; }
        }

        public ServerLogColors LogColors { get; private set; }

        /// <summary>
        /// Set for a load balancer's backend: its requests carry this id so that the balancer hands
        /// them to that backend.
        /// </summary>
        public long? BackendId { get; set; }

        /// <summary>
        /// The user accepted the server's untrusted certificate.
        /// </summary>
        public bool IsCertVerified { get; set; }

        /// <summary>
        /// The user has been warned about the server's untrusted certificate.
        /// </summary>
        public bool IsCertWarned { get; set; }

        /// <summary>
        /// The untrusted certificate the server presented last.
        /// </summary>
        public X509Certificate Certificate { get; set; }

        /// <summary>
        /// Raised when the server stops answering.
        /// </summary>
        public event EventHandler Offline;

        public void OnOffline()
        {
            var handler = Offline;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The log level colours, kept in the saved JSON data.
        /// </summary>
        internal class ServerLogColors
        {
            private readonly ServerData owner;

            public ServerLogColors(ServerData owner)
            {
                this.owner = owner;
            }

            private JsonLogColors Colors
            {
                get { return owner.JsonData.LogColors; }
            }

            public Color Fatal
            {
                get { return (Color)Colors.Fatal; }
                set { Colors.Fatal = new JsonRgbColor(value); }
            }

            public Color Error
            {
                get { return (Color)Colors.Error; }
                set { Colors.Error = new JsonRgbColor(value); }
            }

            public Color Warn
            {
                get { return (Color)Colors.Warn; }
                set { Colors.Warn = new JsonRgbColor(value); }
            }

            public Color Info
            {
                get { return (Color)Colors.Info; }
                set { Colors.Info = new JsonRgbColor(value); }
            }

            public Color Debug
            {
                get { return (Color)Colors.Debug; }
                set { Colors.Debug = new JsonRgbColor(value); }
            }

            public Color Trace
            {
                get { return (Color)Colors.Trace; }
                set { Colors.Trace = new JsonRgbColor(value); }
            }
        }
    }
}
