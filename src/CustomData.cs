using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Welravo.JalreTec.ManagementConsole.JsonData;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security;

namespace Welravo.JalreTec.ManagementConsole {

    /// <summary>
    /// Encodes and decodes Json data for serialization in SaveAs and deserialization in LoadFromDocument.
    /// See LegaSnapIn.SaveAs and LegaSnapIn.LoadFromDocument.
    /// </summary>

    internal class CustomData {

        // Shared settings for serialization and deserialization.
        static JsonSerializerSettings jsonSettings;

        // Shared resolver for serialization and deserialization.
        static DefaultContractResolver jsonResolver;

        /// <summary>
        /// Logging support.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomData"/> class.
        /// </summary>
        /// <param name="list">The serverData to encode.</param>
        public CustomData( List<ServerData> list ) {
            // The settings are static and shared, so they are built only once, on the first
            // construction.
            if( jsonSettings == null || jsonResolver == null ) {
                jsonSettings = new JsonSerializerSettings();
                jsonResolver = new DefaultContractResolver();
                // Non-public members are included so private fields of the JSON data classes are
                // saved and loaded.
                jsonResolver.DefaultMembersSearchFlags |= BindingFlags.NonPublic;
                // Skips compiler-generated members such as auto-property backing fields, so those
                // properties are not written twice.
                jsonResolver.SerializeCompilerGeneratedMembers = false;
                jsonSettings.ContractResolver = jsonResolver;
            }
        }

        /// <summary>
        /// Converts the server data list into a JSON array of server data.
        /// </summary>
        /// <param name="serverList">The server list to be converted</param>
        /// <returns>The converted json servers array. </returns>
        static private JsonServerData[] ToJsonArray( List<ServerData> serverList ) {
            var jsonList = new List<JsonServerData>();
            foreach( var item in serverList ) {
                // Only each server's JsonData is stored; other ServerData state is not saved.
                jsonList.Add( item.JsonData );
            }
            return jsonList.ToArray();
        }

        /// <summary>
        /// Converts a json array of servers to server data.
        /// </summary>
        /// <param name="array">the JSON data to convert.</param>
        /// <returns>The list of server data.</returns>
        static private List<ServerData> FromJsonArray( JsonServerData[] array ) {
            var retval = new List<ServerData>();
            foreach( var item in array ) {
                // Each entry becomes a new ServerData that holds only the loaded JSON data.
                retval.Add( new ServerData { JsonData = item } );
            }
            return retval;
        }

        /// <summary>
        /// Converts the server data to byte array.
        /// </summary>
        /// <param name="serverList">The server list to be converted.</param>
        /// <returns>The converted byte array.</returns>
        public static byte[] ToByteArray( List<ServerData> serverList ) {
            log.Trace();
            var jsonServersData = new JsonCustomData {
                ServerList = ToJsonArray( serverList )
            };
            // jsonSettings is only set by the constructor; before any instance exists it is still
            // null here.
            string jsonString = JsonConvert.SerializeObject( jsonServersData, jsonSettings );
            log.Debug( "Serialized servers: " + jsonString );

            // The following has to match the conversion made when loading from the serialized data.
            const int size = sizeof( char );
            // Raw UTF-16 code units, two bytes per char: a 10-char string gives 20 bytes, with no
            // byte order mark.
            var bytes = new byte[ jsonString.Length * size ];
            System.Buffer.BlockCopy( jsonString.ToCharArray(), 0, bytes, 0, bytes.Length );
            return bytes;
        }

        /// <summary>
        /// Converts the byte array data to server data.
        /// </summary>
        /// <param name="byteData">Byte array to convert to the server.</param>
        /// <returns>The converted server data.</returns>
        public static List<ServerData> FromByteArray( byte[] byteData ) {
            log.Trace();
            // The following has to match the conversion made when saving to the serialized data.
            const int size = sizeof( char );
            // An odd byte count loses its last byte to integer division, while the copy below
            // still asks for all bytes and would then overrun the char array.
            var chars = new char[ byteData.Length / size ];
            System.Buffer.BlockCopy( byteData, 0, chars, 0, byteData.Length );
            string jsonString = new string( chars );
            log.Debug( "Loading from .msc serialized servers: " + jsonString );

            // Deserialize the data from the .msc file.
            var jsonServersData = JsonConvert.DeserializeObject<JsonCustomData>( jsonString, jsonSettings );
            // Only logs a version mismatch; loading goes on regardless.
            CheckVersion( jsonServersData );
            return FromJsonArray( jsonServersData.ServerList );
        }

        /// <summary>
        /// Logs whether the version number is recognized.
        /// </summary>
        /// <param name="data">the version data to check</param>
        private static void CheckVersion( JsonCustomData data ) {
            if( data.Version != JsonCustomData.CurrentVersion ) {
                log.Debug( "Deserialization: Different version" );
            } else {
                // Assumes ServerList is present when the version matches.
                log.Debug( "Deserialization is OK: loaded " + data.ServerList.Length + " server(s)" );
            }
        }
    }
}
