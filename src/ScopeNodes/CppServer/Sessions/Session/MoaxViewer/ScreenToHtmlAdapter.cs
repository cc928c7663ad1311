using System.Collections.Generic;
using System.Drawing;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session.MoaxViewer {
    /// <summary>
    /// New file added to support MoaxViewer's Receive Screen feature. Provides a method for converting
    /// a screen data into HTML where the character attributes are expressed as CSS styles.
    /// </summary>
    public static class ScreenToHtmlAdapter {
        /// <summary>
        /// Used when the screen model defines no default foreground or background.
        /// </summary>
        private static Color DEFAULT_FOREGROUND = Color.Lime;
        private static Color DEFAULT_BACKGROUND = Color.Black;

        /// <summary>
        /// Extension method that converts the character into HTML encoded string.
        /// </summary>
        /// <param name="character">character to be encoded as HTML</param>
        /// <returns>HTML encoded string value</returns>
        public static string FormatHtml(this ICharacterModel character) {
            // Encoded so characters such as < and & show as text, not markup.
            return HttpUtility.HtmlEncode(character.Value.ToString());
        }

        /// <summary>
        /// Extension method that converts the MC.net Color object into RGB-style string.
        /// </summary>
        /// <param name="color">Color to be converted</param>
        /// <param name="tag">CSS-specific tag that follows the RGB "notation".</param>
        /// <param name="high_intensity"></param>
        /// <returns>RGB string in the form: "color: rgb(r, g, b)"</returns>
        public static string FormatHtml(this Color color, string tag, bool high_intensity = false) {
            // Normal intensity scales each channel to two thirds: Lime (0,255,0) becomes rgb(0,
            // 170, 0); high intensity keeps full values.
            double c = high_intensity ? 1 : 0.6666666666666666;
            return string.Format("{0}: rgb({1}, {2}, {3})",
                tag, (int) (c * color.R), (int) (c * color.G), (int) (c * color.B));
        }

        /// <summary>
        /// Converts the format of the field into HTML styles
        /// </summary>
        /// <param name="fieldFormat">Format that will be converted to HTML</param>
        /// <param name="defaultFormat">Format that the field has when no other is supplied.</param>
        /// <returns>Mapped formats organized in the following way:
        ///
        /// Styles is an nested array where:
        /// styles = [ ["color"|"background-color", ... ], ["underline"|"blink", ...] ];
        /// </returns>
        private static IList<string>[] FormatToStyles(DisplayFormat fieldFormat, DisplayFormat defaultFormat) {
            // Index 0 holds inline CSS declarations, index 1 holds class names.
            var styles = new List<string>[] {
                new List<string>(),
                new List<string>()
            };

            // Convert 5250 Color conventions to screen formats
            DisplayFormat convertedField = Converter5250.Convert(fieldFormat);

            // Convert colors and map foreground/background from the given field or default format
            Color? foreground = convertedField.Foreground ?? defaultFormat.Foreground;
            // The background is taken from the original field format, not the converted one, since
            // conversion changes only foreground and blink.
            Color? background = fieldFormat.Background ?? defaultFormat.Background;

            // The color and background-color styles relies on the union of the foreground and
            // background properties of the default format and the field format.
            if (foreground != defaultFormat.Foreground || convertedField.HighIntensity ||
                convertedField.Inverse)
                styles[0].Add(foreground.Value.FormatHtml("color", convertedField.HighIntensity));

            // Colors are written only when they differ from the default or the field is high
            // intensity or inverse, since the enclosing div already carries the default colors.
            if (background != defaultFormat.Background || convertedField.HighIntensity ||
                convertedField.Inverse)
                styles[0].Add(background.Value.FormatHtml("background", convertedField.HighIntensity));

            // Add font emphasis styles
            if (convertedField.Blink) styles[1].Add("blink");
            // Inverse is a class name only; the colors are not swapped here.
            if (convertedField.Inverse) styles[1].Add("inverse");
            if (convertedField.Underline) styles[1].Add("underline");

            // Callers may add more class names, as FormatHtmlCursor does.
            return styles;
        }


        /// <summary>
        /// Generates a HTML <body>-compatible string from styles and match string.
        /// </summary>
        /// <param name="styles">Organizes the style attribute into class and style string collections.</param>
        /// <param name="str">String to be encapsulated into HTML tags.</param>
        /// <returns>Generated HTML string ready to be accepted by HTML body</returns>
        private static string StylesToHtml(IList<string>[] styles, string str) {
            // Local function generates a single tag-value style entry (or median attribute)
            Func<IList<string>, string, char, string> joinStylesToStr =
                (list, tag, delimiter) =>
                    list.Count > 0 ? tag + "=\""+String.Join(delimiter.ToString(), list.ToArray())+"\" " : "";

            // Generate and return the HTML string ready to be appended into the HTML body
            return "<pre " +
                   joinStylesToStr(styles[0], "style", ';') +
                   joinStylesToStr(styles[1], "class", ' ') + ">" + str + "</pre>";
        }

        /// <summary>
        /// Converts the properties of the DisplayFormat into HTML string that specifies
        /// the character property (e.g. character foreground and background coloring,
        /// underline, blink, etc.).
        /// </summary>
        /// <param name="fieldFormat">Default format properties for the field</param>
        /// <param name="defaultFormat">User defined format</param>
        /// <param name="str">Character glyph representation</param>
        /// <returns>Character in HTML format</returns>
        /// <see cref="FormatToStyles"/>
        /// <see cref="StylesToHtml"/>
        public static string FormatHtml(this DisplayFormat fieldFormat, DisplayFormat defaultFormat, string str) {
            // Each run of characters with the same format becomes one pre element.
            var styles = FormatToStyles(fieldFormat, defaultFormat);
            return StylesToHtml(styles, str);
        }

        /// <summary>
        /// Same as FormatHtml but adds the "cursor" class so the cursor cell can be styled
        /// separately.
        /// </summary>
        public static string FormatHtmlCursor(this DisplayFormat fieldFormat, DisplayFormat defaultFormat,
            string str) {

            var styles = FormatToStyles(fieldFormat, defaultFormat);
            styles[1].Add("cursor");

            return StylesToHtml(styles, str);
        }

        /// <summary>
        /// Extension method which converts the ScreenModel representations into the HTML representation
        /// of the given screen data.
        /// </summary>
        /// <param name="screenModel"></param>
        /// <returns>HTML screen data</returns>
        public static string ToHtml(this ScreenModel screenModel) {
            // Both start as blank formats, matching how empty cells are treated, so a leading run
            // of blanks needs no flush.
            DisplayFormat lastFormat = new DisplayFormat();
            DisplayFormat currentFormat = new DisplayFormat();
            DisplayFormat defaultFormat = screenModel.DefaultFormat;

            // This writes into the screen model's DefaultFormat only if DisplayFormat is a class;
            // as a struct only the local copy changes.
            defaultFormat.Foreground = defaultFormat.Foreground ?? DEFAULT_FOREGROUND;
            defaultFormat.Background = defaultFormat.Background ?? DEFAULT_BACKGROUND;

            var currentValue = new StringBuilder();
            var output = new StringBuilder();

            // Append the static part of the HTML file
            var assembly = typeof(ScreenToHtmlAdapter).Assembly;
            // Picks the first embedded resource ending in "page.htm"; if none exists the stream is
            // null and StreamReader throws.
            using (StreamReader stream = new StreamReader(assembly
                .GetManifestResourceStream(assembly
                    .GetManifestResourceNames().Where(x => x.EndsWith("page.htm")).FirstOrDefault())))
                output.Append(stream.ReadToEnd());

            // The wrapper div sets the screen's default colors; each run only overrides what
            // differs.
            output.Append("<div style=\"font-family: DejaVu Sans Mono, Bitstream Vera Sans Mono, monospace; font-size: 10pt;");
            output.Append(defaultFormat.Background.Value.FormatHtml("background") + ";");
            output.AppendLine(defaultFormat.Foreground.Value.FormatHtml("color") + ";\"/>");

            // Local function that collects the character RTE sequence and optionally inserts a
            // cursor tag into the final screen.
            Action<bool> AppendCursor = (cursor) => {
                // Emits the pending run with the format it was collected under, then starts a new
                // run under the current format.
                if (currentValue.Length > 0) {
                    if (cursor) output.Append(lastFormat.FormatHtmlCursor(defaultFormat, currentValue.ToString()));
                    else output.Append(lastFormat.FormatHtml(defaultFormat, currentValue.ToString()));
                }

                lastFormat = currentFormat;
                currentValue.Length = 0;
            };

            // Rows are emitted in order, each ending with a line break.
            for (int y = 0; y < screenModel.CY; ++y) {
                for (int x = 0; x < screenModel.CX; ++x) {
                    // A null cell counts as a blank space in the default format.
                    ICharacterModel character = screenModel[x, y];

                    // Blank should copy with DEFAULT_FORMAT
                    if (character == null) currentFormat = new DisplayFormat();
                    else {
                        currentFormat = character.Format;

                        // Character with cursor will be rendered as blinking effect
                        if (character.Cursor) {
                            // The cursor cell is isolated into its own run: first the pending text
                            // is flushed, then the cursor character is emitted alone.
                            AppendCursor(false);
                            currentValue.Append(character.FormatHtml());
                            // Uses lastFormat, which the previous flush set to the cursor cell's
                            // format.
                            AppendCursor(true);

                            continue;
                        }
                    }

                    // A format change flushes the run so each pre element has one style.
                    if (!currentFormat.IsEqualTo(lastFormat)) AppendCursor(false);

                    if ( character == null)      currentValue.Append(" ");
                    else currentValue.Append(character.FormatHtml());
                }

                // A run never crosses a row end.
                if (currentValue.Length != 0) AppendCursor(false);
                output.AppendLine("<br/>");
            }

            output.Append("</div>");
            return output.ToString();
        }
    }
}
