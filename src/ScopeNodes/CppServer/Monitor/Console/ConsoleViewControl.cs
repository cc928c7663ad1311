using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Console
{
    /// <summary>
    /// The console's lines, each in the colour of its level; the context menu opens the log
    /// settings of the server.
    /// </summary>
    internal class ConsoleViewControl : UserControl
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly RichTextBox richTextBox;

        public ConsoleViewControl()
        {
            richTextBox = new RichTextBox
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                WordWrap = false,
                BackColor = Color.White,
                Font = new Font(FontFamily.GenericMonospace, 9F)
            };
            Controls.Add(richTextBox);
        }

        public ServerData ServerData { get; set; }

        /// <summary>
        /// Raised when the log settings dialog changed the server's colours or pattern.
        /// </summary>
        public event EventHandler ServerDataChanged;

        public void InitContextMenu()
        {
            log.Trace();
            var menu = new ContextMenuStrip();
            menu.Items.Add("Log Settings...", null, OnLogSettingsClick);
            richTextBox.ContextMenuStrip = menu;
        }

        public void Clear()
        {
            log.Trace();
            richTextBox.Clear();
        }

        /// <summary>
        /// Appends the message, which carries its own line end, in the given colour.
        /// </summary>
        public void Log(string message, Color color)
        {
            log.Trace();
            richTextBox.SelectionStart = richTextBox.TextLength;
            richTextBox.SelectionLength = 0;
            richTextBox.SelectionColor = color;
            richTextBox.AppendText(message);
            richTextBox.ScrollToCaret();
        }

        private void OnLogSettingsClick(object sender, EventArgs e)
        {
            log.Trace();
            using (var dialog = new LogSettingsDialog(ServerData))
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    var handler = ServerDataChanged;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
        }
    }
}
