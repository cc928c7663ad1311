/*
 * Holds a CX by CY grid of character cells for a screen, indexed as [x, y], and a cursor that
 * marks one cell. Add places a field's characters into the cells, creating each cell on first use,
 * so one cell can collect several fields; cells never written stay null. The cursor works on the
 * same array, so a mark it sets shows through the indexer.
 */
using System;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session.MoaxViewer
{
    public class ScreenModel
    {
        public int CX { get; private set; }
        public int CY { get; private set; }

        private CharacterModel[,] screen;

        public ICharacterModel this[int x, int y]
        {
            get { return screen[x, y]; }
        }

        public ScreenCursor Cursor { get; private set; }

        public ScreenModel(int cx, int cy, DisplayFormat defaultFormat)
        {
            CX = cx;
            CY = cy;
            screen = new CharacterModel[CX, CY];
            Cursor = new ScreenCursor(screen);
            DefaultFormat = defaultFormat;
        }

        internal void Add(FieldModel fieldModel)
        {
            int ind = 0;
            int x = 0;
            int y = 0;

            Action setCharacter = () =>
            {

                if (screen[x, y] == null)
                {
                    screen[x, y] = new CharacterModel();
                }

                // ind advances once per placed cell, so the field's Value characters are used in
                // placement order.
                screen[x, y].AddField(fieldModel, fieldModel.Value[ind++]);

            };

            // A field that runs past the right edge is laid out as one run of CX characters that
            // wraps to column 0 of the next row, and its CY is ignored. For example, with a screen
            // CX of 80, X 78 and a field CX of 5, it fills x 78 to 79 on row Y and x 0 to 2 on row
            // Y+1.
            if (fieldModel.X + fieldModel.CX > CX)
            {
                y = fieldModel.Y;
                x = fieldModel.X;

                while (ind < fieldModel.CX)
                {
                    setCharacter();

                    if (++x >= CX)
                    {
                        x = 0;
                        y++;
                    }
                }
            }
            else
            {
                // Otherwise the field fills a CX by CY rectangle row by row, so Value needs at
                // least CX times CY characters.
                for (y = fieldModel.Y; y < fieldModel.CY + fieldModel.Y; y++)
                {
                    for (x = fieldModel.X; x < fieldModel.CX + fieldModel.X; x++)
                    {
                        setCharacter();
                    }
                }
            }
        }

        public DisplayFormat DefaultFormat { get; private set; }

        public class ScreenCursor
        {
            // array of all the character models (chars and fields) of the screen
            private CharacterModel[,] screen_;

            private int x_;
            private int y_;

            public bool this[int x, int y]
            {
                // While x_ is -1 no cell is marked, and any real coordinate compares false.
                get { return x == x_ && y == y_; }
                set
                {
                    // The mark on the previous cell is cleared first, so at most one cell has
                    // Cursor set to true.
                    if (x_ != -1)
                    {
                        screen_[x_, y_].Cursor = false;
                    }

                    if (value)
                    {
                        x_ = x;
                        y_ = y;

                        // A cell that no field covers is still null, so a blank cell holding a
                        // space is created to carry the cursor.
                        if (screen_[x_, y_] == null)
                        {
                            screen_[x_, y_] = new CharacterModel { Value = ' ' };
                        }

                        screen_[x_, y_].Cursor = true;
                    }
                    else
                    {
                        // Setting false clears the mark wherever it was, whatever x and y are
                        // passed.
                        x_ = -1;
                    }
                }
            }

            public ScreenCursor(CharacterModel[,] screen)
            {
                screen_ = screen;
                x_ = -1;
            }
        }
    }
}
