namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Sessions.Session.MoaxViewer
{
    /// <summary>
    /// One cell of a screen: its character, format and whether the cursor is on it.
    /// </summary>
    public interface ICharacterModel
    {
        DisplayFormat Format { get; }
        bool Cursor { get; }
        char Value { get; }
    }
}
