/*
 * Maps 5250 field attributes to a screen-like text colour and returns the adjusted format.
 */
using System;
using System.Drawing;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session.MoaxViewer
{
    public class Converter5250
    {
        /// <summary>
        /// Converts the 5250 Display Field coloring to screen-like text attribute representation
        /// (font color)
        /// </summary>
        /// <param name="fieldFormat"></param>
        /// <returns></returns>
        public static DisplayFormat Convert(DisplayFormat fieldFormat) {
            // The tests go from most to fewest flags and the first match wins: Column with
            // HighIntensity and Blink gives blue, Column alone gives cyan, and with no flag set
            // the foreground stays as given.
            DisplayFormat converted = fieldFormat;

            // Override 5250 Display Format
            if (fieldFormat.Column && fieldFormat.HighIntensity && fieldFormat.Blink)
                converted.Foreground = Color.Blue;
            else if (fieldFormat.Column && fieldFormat.HighIntensity)
                converted.Foreground = Color.Yellow;
            else if (fieldFormat.Column && fieldFormat.Blink)
                converted.Foreground = Color.Magenta;
            else if (fieldFormat.Column)
                converted.Foreground = Color.Cyan;
            else if (fieldFormat.Blink)
                converted.Foreground = Color.Red;
            else if (fieldFormat.HighIntensity)
                converted.Foreground = Color.White;

            // Blink is kept only for a high-intensity field outside a column; Column plus Blink
            // drops it.
            if (!fieldFormat.HighIntensity || fieldFormat.Column)
                converted.Blink = false;

            // Special case for cursor
            if (fieldFormat.Underline && fieldFormat.HighIntensity && fieldFormat.Inverse)
                converted.Foreground = Color.Black;

            return converted;
        }
    
}
}
