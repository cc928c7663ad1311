/*
 * Newtonsoft.Json root object holding a format version, defaulting to CurrentVersion (2), plus the
 * array of server entries.
 */
using Newtonsoft.Json;

namespace Welravo.JalreTec.ManagementConsole.JsonData
{
    internal class JsonCustomData
    {
        [JsonIgnore]
        public const int CurrentVersion = 2;

        [JsonProperty("version")]
        public int Version = CurrentVersion;

        [JsonProperty("serverList")]
        public JsonServerData[] ServerList;
    }
}
