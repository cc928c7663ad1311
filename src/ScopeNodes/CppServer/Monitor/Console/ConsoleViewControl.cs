using System;
using System.Drawing;
using System.Windows.Forms;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Console
{
    // SKELETON: to be filled.
    internal class ConsoleViewControl : UserControl
    {
        public ServerData ServerData { get; set; }

        public event EventHandler ServerDataChanged;

        public void InitContextMenu()
        {
        }

        public void Clear()
        {
        }

        public void Log(string message, Color color)
        {
        }
    }
}
