/*
 * Defines a fixed set of server kinds, each pairing a display name with an image id.
 * FromServerString maps a server description string to one of these kinds by substring match.
 */
using Welravo.JalreTec.ManagementConsole.ScopeNodes;

namespace Welravo.JalreTec.ManagementConsole
{
    internal class ServerType
    {
        public string Name { get; private set; }
        public int ImageId { get; private set; }

        /// <summary>
        /// The private constructor limits instances to the five static values, so kinds can be
        /// compared by reference.
        /// </summary>
        private ServerType() { }

        public static readonly ServerType Unknown = new ServerType
        {
            Name = "Unknown",
            ImageId = (int)ImageType.SERVER_UNKNOWN
        };

        public static readonly ServerType Gui = new ServerType()
        {
            Name = "JalreTec GUI Engine",
            ImageId = (int)ImageType.SERVER_GUI
        };

        public static readonly ServerType Gateway = new ServerType()
        {
            Name = "JalreTec Integration Gateway",
            ImageId = (int)ImageType.SERVER_GATEWAY
        };

        public static readonly ServerType Mobile = new ServerType()
        {
            Name = "JalreTec Mobile Engine",
            ImageId = (int)ImageType.SERVER_MOBILE
        };

        public static readonly ServerType WebUi = new ServerType()
        {
            Name = "JalreTec Web UI Engine",
            ImageId = (int)ImageType.SERVER_WEBUI
        };

        /// <summary>
        /// The checks run in the order GUI, Mobile, Web, Gateway, so a string containing both "Web"
        /// and "Gateway" maps to WebUi. Matching is case-sensitive, and any other string gives
        /// Unknown.
        /// </summary>
        public static ServerType FromServerString(string s)
        {
            if (s.Contains("GUI")) return Gui;
            if (s.Contains("Mobile")) return Mobile;
            if (s.Contains("Web")) return WebUi;
            if (s.Contains("Gateway")) return Gateway;
            return Unknown;
        }
    }
}
