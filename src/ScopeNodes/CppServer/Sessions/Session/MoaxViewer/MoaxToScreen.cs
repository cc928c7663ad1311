/*
 * Converts a parsed screen description (the screen, field and color types from Profiles8) into
 * ScreenModel and FieldModel objects. ToScreen sizes the model, adds the main fields at their own
 * positions, adds the emulator information fields on rows below the screen and marks the cursor
 * cell. Each field goes through ToField, which copies its position, size, value and display
 * attributes. Each color goes through ToSystemColor, a lookup in a fixed map with nine entries.
 */
using System.Collections.Generic;
using System.Drawing;
using LegacySnapIn.Wrq.Profiles8;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session.MoaxViewer
{
    public static class MoaxToScreen
    {
        /// <summary>
        /// A SingleColorType that is not listed here makes ToSystemColor throw
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<SingleColorType, Color> colorMap = new Dictionary<SingleColorType, Color>()
        {
            {SingleColorType.black, Color.Black },
            {SingleColorType.blue, Color.Blue },
            {SingleColorType.brown, Color.Brown },
            {SingleColorType.cyan, Color.Cyan },
            {SingleColorType.green, Color.Lime }, //Green is too dark to read on a black screen
            {SingleColorType.magenta, Color.Magenta },
            {SingleColorType.red, Color.Red },
            {SingleColorType.white, Color.White },
            {SingleColorType.yellow, Color.Yellow }
        };

        /// <summary>
        /// deltaX and deltaY shift the field's position; for example, a field at y=2 added with
        /// deltaY=24 lands on row 26.
        /// </summary>
        public static FieldModel ToField(this field moaxField, int deltaX = 0, int deltaY = 0)
        {
            // Only the first color entry is used, and a null or empty color array leaves
            // Foreground and Background null.
            bool hasColor = moaxField.color != null && moaxField.color.Length > 0;
            DisplayFormat displayFormat = new DisplayFormat
            {
                Blink = moaxField.blink == fieldBlink.@true,
                HighIntensity = moaxField.high_intensity == fieldHigh_intensity.@true,
                Underline = moaxField.underline == fieldUnderline.@true,
                Inverse = moaxField.reverse_image == fieldReverse_image.@true,
                Column = moaxField.column_separator == fieldColumn_separator.@true,
                Foreground = hasColor ? moaxField.color[0].foreground.ToSystemColor() : (Color?)null,
                Background = hasColor ? moaxField.color[0].background.ToSystemColor() : (Color?)null
            };

            return new FieldModel(x: moaxField.area.position.x + deltaX,
                                  y: moaxField.area.position.y + deltaY,
                                  cx: moaxField.area.size.cx,
                                  cy: moaxField.area.size.cy,
                                  value: moaxField.value,
                                  fieldFormat: displayFormat);
        }

        public static Color ToSystemColor(this SingleColorType moaxColor)
        {
            return colorMap[moaxColor];
        }

        public static ScreenModel ToScreen(this screen moaxScreen)
        {
            // The information area's height adds rows under the screen; for example, a 24-row
            // screen with a 1-row information field gives a model 25 rows high.
            int infoLines = moaxScreen.emulator_information == null ? 0 : moaxScreen.emulator_information.field.area.size.cy;

            var displayFormat = new DisplayFormat
            {
                Foreground = moaxScreen.default_color?.foreground.ToSystemColor(),
                Background = moaxScreen.default_color?.background.ToSystemColor()
            };
            var screenModel = new ScreenModel(cx: moaxScreen.size.cx, cy: moaxScreen.size.cy + infoLines, defaultFormat: displayFormat);

            // Only the first element of field is read; its field1 list holds the main screen
            // fields.
            if (moaxScreen.field[0].field1 != null)
            {
                foreach (field field in moaxScreen.field[0].field1)
                {
                    screenModel.Add(field.ToField(0, 0));
                }
            }

            if (moaxScreen.emulator_information != null)
            {
                foreach (field field in moaxScreen.emulator_information.field.field1)
                {
                    // Offsetting by size.cy puts the information fields on the rows just after the
                    // screen, inside the extra height added above.
                    screenModel.Add(field.ToField(0, moaxScreen.size.cy));
                }
            }

            // Cursor is indexed by x and then y, and this sets only the cursor's own cell.
            screenModel.Cursor[moaxScreen.cursor.position.x, moaxScreen.cursor.position.y] = true;

            return screenModel;
        }
    }
}
