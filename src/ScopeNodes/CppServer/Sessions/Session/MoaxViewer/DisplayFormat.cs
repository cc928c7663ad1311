using System.Drawing;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session.MoaxViewer
{
    /// <summary>
    /// How a screen character is shown; a struct, so each copy changes alone. A colour left null
    /// takes the screen's default.
    /// </summary>
    public struct DisplayFormat
    {
        public bool Blink { get; set; }
        public bool HighIntensity { get; set; }
        public bool Underline { get; set; }
        public bool Inverse { get; set; }

        /// <summary>
        /// The 5250 column separator attribute.
        /// </summary>
        public bool Column { get; set; }

        public Color? Foreground { get; set; }
        public Color? Background { get; set; }

        public bool IsEqualTo(DisplayFormat other)
        {
            return Blink == other.Blink && HighIntensity == other.HighIntensity && Underline == other.Underline
                && Inverse == other.Inverse && Column == other.Column
                && Foreground == other.Foreground && Background == other.Background;
        }
    }
}
