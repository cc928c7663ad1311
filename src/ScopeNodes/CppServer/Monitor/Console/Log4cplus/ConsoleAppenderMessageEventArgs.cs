using System;
using System.Drawing;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Console.Log4cplus
{
    /// <summary>
    /// Carries one console line and the colour to draw it in.
    /// </summary>
    internal class ConsoleAppenderMessageEventArgs : EventArgs
    {
        public string Message { get; set; }
        public Color Color { get; set; }
    }
}
