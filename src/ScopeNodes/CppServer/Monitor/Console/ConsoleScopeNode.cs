using System;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Console.Log4cplus;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Console
{
    // SKELETON: to be filled.
    internal sealed class ConsoleScopeNode : ScopeNodeBase
    {
        public event EventHandler<ConsoleAppenderMessageEventArgs> MessageAppended;
        public event EventHandler ClearClicked;

        public ConsoleScopeNode(ServerData serverData) : base(serverData)
        {
            DisplayName = "Console";
        }
    }
}
