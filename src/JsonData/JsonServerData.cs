/*
 * Holds one saved server's connection settings and log display options in the shape
 * Newtonsoft.Json writes, with JsonProperty fixing each key name. Field initializers supply the
 * defaults, so a key missing from the loaded JSON keeps its initial value; JsonLogColors nests one
 * colour per log level inside each server.
 */
using Newtonsoft.Json;

namespace Welravo.JalreTec.ManagementConsole.JsonData
{
    /// <summary>
    /// The part of a server's data that is saved in the console file.
    /// </summary>
    internal class JsonServerData
    {
        [JsonProperty("name")]
        public string Name = string.Empty;

        [JsonProperty("hostname")]
        public string Hostname = "localhost";

        /// <summary>
        /// The port is kept as text, so an empty string is a possible stored value.
        /// </summary>
        [JsonProperty("port")]
        public string Port = string.Empty;

        [JsonProperty("secure")]
        public bool Secure;

        [JsonProperty("username")]
        public string Username = string.Empty;

        [JsonProperty("password")]
        public string Password = string.Empty;

        /// <summary>
        /// Every JsonServerData gets its own JsonLogColors instance, so changing one server's
        /// colours leaves the others unchanged.
        /// </summary>
        [JsonProperty("logColors")]
        public JsonLogColors LogColors = new JsonLogColors();

        /// <summary>
        /// The default is a log4net conversion pattern: the time with milliseconds, the level
        /// padded to five characters, the thread in brackets, the logger, then the message.
        /// </summary>
        [JsonProperty("logPattern")]
        public string LogPattern = "%date{HH:mm:ss,fff} %-5level [%thread] %logger - %message%newline";
    }

    /// <summary>
    /// The console colours of each log level; the defaults are those of LogSettingsDialog's
    /// designer.
    /// </summary>
    internal class JsonLogColors
    {
        /// <summary>
        /// Fatal and Error share red by default, so these two levels look the same until one is
        /// changed.
        /// </summary>
        [JsonProperty("fatal")]
        public JsonRgbColor Fatal = new JsonRgbColor(System.Drawing.Color.Red);

        [JsonProperty("error")]
        public JsonRgbColor Error = new JsonRgbColor(System.Drawing.Color.Red);

        [JsonProperty("warn")]
        public JsonRgbColor Warn = new JsonRgbColor(System.Drawing.Color.Purple);

        [JsonProperty("info")]
        public JsonRgbColor Info = new JsonRgbColor(System.Drawing.Color.Blue);

        [JsonProperty("debug")]
        public JsonRgbColor Debug = new JsonRgbColor(System.Drawing.Color.Lime);

        [JsonProperty("trace")]
        public JsonRgbColor Trace = new JsonRgbColor(System.Drawing.Color.Black);
    }
}
