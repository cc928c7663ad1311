namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server
{
    /// <summary>
    /// The ImageIds of the server kinds (ServerType): Gui, Gateway, Mobile and WebUi.
    /// </summary>
    internal static class ServerImageIndex
    {
        public const int Cics = 3;
        public const int Ims = 4;
        public const int Mfds = 5;
        public const int ES = 6;
    }
}
