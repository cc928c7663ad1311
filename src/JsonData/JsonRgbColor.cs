using System.Drawing;
using Newtonsoft.Json;

namespace Welravo.JalreTec.ManagementConsole.JsonData {
    /// <summary>
    /// Converts to/from Color into json stream.
    /// </summary>
    class JsonRgbColor {
        /// <summary>
        /// Color.R
        /// </summary>
        [JsonProperty("r")]
        public byte R;

        /// <summary>
        /// Color.G
        /// </summary>
        [JsonProperty("g")]
        public byte G;

        /// <summary>
        /// Color.B
        /// </summary>
        [JsonProperty("b")]
        public byte B;

        /// <summary>
        /// Basic constructor.
        /// </summary>
        public JsonRgbColor() {}

        /// <summary>
        /// Constructor with data member initialization.
        /// </summary>
        /// <param name="color">Source color.</param>
        public JsonRgbColor(Color color) {
            R = color.R;
            G = color.G;
            B = color.B;
        }

        /// <summary>
        /// Convert to Color.
        /// </summary>
        /// <param name="color">Source JSON structure.</param>
        public static explicit operator Color(JsonRgbColor color) {
            // Alpha is always 255, since only red, green and blue are stored.
            return Color.FromArgb(color.R, color.G, color.B);
        }
    }
}
