/*
 * Names the positions of the snap-in's image list, so nodes and actions set ImageId or an action's
 * image by name. Each value is an image's index, and Count is one past the last.
 */
namespace Welravo.JalreTec.ManagementConsole.ScopeNodes
{
    /// <summary>
    /// Indexes into the snap-in's image list; 2 to 6 are the server kinds' ImageIds (ServerType).
    /// </summary>
    internal enum ImageType
    {
        ROOT = 0,
        SERVER_OFFLINE = 1,
        SERVER_UNKNOWN = 2,
        SERVER_GUI = 3,
        SERVER_GATEWAY = 4,
        SERVER_MOBILE = 5,
        SERVER_WEBUI = 6,
        QUESTIONMARK = 7,
        BACKENDS = 8,
        FIND = 9,
        START_ICON = 10,
        STOP_ICON = 11,
        RESTART_ICON = 12,
        ADD_ICON = 13,
        SAVE_ICON = 14,
        PROPERTIES = 15,
        FOLDER = 16,
        MONITOR = 17,
        SESSION = 18,
        PACKAGE = 19,
        LICENSE = 20,
        DOWNLOAD_ICON = 21,
        UPLOAD_ICON = 22,
        DELETE_ICON = 23,
        CONNECTIONS = 24,
        INFO = 25,
        LOAD_BALANCER = 26,
        /// <summary>
        /// Equal to the number of values above it: 27 images, indexed 0 to 26.
        /// </summary>
        Count = 27
    }
}
