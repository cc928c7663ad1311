namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session.MoaxViewer
{
    public class CharacterModel : ICharacterModel
    {
        public CharacterModel()
        {
            // Starts with a fresh default format so Format is never null before a field is added.
            Format = new DisplayFormat();
        }

        /// <summary>
        /// The character takes the field's format, so every character of one field shares a single
        /// DisplayFormat instance.
        /// </summary>
        public void AddField(FieldModel field, char chr)
        {
            Format = field.Format;
            Value = chr;
        }

        /// <summary>
        /// Format
        /// </summary>
        public DisplayFormat Format { get; private set; }

        /// <summary>
        /// If this character has been set by the cursor
        /// </summary>
        public bool Cursor { get; set; }

        /// <summary>
        /// Character value 
        /// </summary>
        public char Value { get; set; }
    }
}
