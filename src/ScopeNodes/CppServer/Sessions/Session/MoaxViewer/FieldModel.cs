namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session.MoaxViewer
{
    public class FieldModel
    {
        /// <summary>
        /// X coordinate
        /// </summary>
        public int X { get; private set; }

        /// <summary>
        /// Y coordinate
        /// </summary>
        public int Y { get; private set; }

        /// <summary>
        /// Int CX
        /// </summary>
        public int CX { get; private set; }

        /// <summary>
        /// Int CY
        /// </summary>
        public int CY { get; private set; }

        /// <summary>
        /// Value
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Format
        /// </summary>
        public readonly DisplayFormat Format;

        public FieldModel(int x, int y, int cx, int cy, string value, DisplayFormat fieldFormat)
        {
            X = x;
            Y = y;
            CX = cx;
            CY = cy;
            Format = fieldFormat;
            // Pads the value to fill the whole field area, e.g. cx 10 and cy 2 pad "ABC" to 20
            // characters; a value longer than that is kept as is, and a null value throws.
            Value = value.PadRight(cx * cy);
        }

    }
}
