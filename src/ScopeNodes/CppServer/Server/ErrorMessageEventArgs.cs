/*
 * Carries one error message text in an event argument.
 */
using System;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server
{
    class ErrorMessageEventArgs : EventArgs
    {
        public string ErrorMessage { get; set; }
    }
}
