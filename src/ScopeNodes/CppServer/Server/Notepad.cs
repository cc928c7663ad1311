using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server {
    using WinHandle = IntPtr;

    /// <summary>
    /// Opens a new Notepad window and fills its title and text through window messages.
    /// </summary>
    public static class Notepad {

        /// <summary>
        /// Message that sets the text of a window.
        /// </summary>
        private const int WM_SETTEXT = 0x000C;

        // SetWindowText - used to set title bar text of the other program
        // window. Replace the text with the name of the application to
        // be hosting to mimic the actual application, and reduce "weird"
        // side effects and to be clearer to users.
        [DllImport( "user32.dll", SetLastError = true )]
        private static extern int SetWindowText( WinHandle hWnd, string text );

        /// <summary>
        /// Used to find a window. See
        /// http://pinvoke.net/default.aspx/user32.findwindowex
        /// Example:
        ///  // Get a handle to the Calculator Application.  The window class
        ///  // and window name were obtained using the Spy++ tool.
        ///
        ///  // Retrieve the handle by specifying the class name and window name.
        ///  IntPtr calculatorHandle = FindWindowEx(IntPtr.Zero, IntPtr.Zero, "SciCalc", "Calculator");
        ///
        ///  // Retrieve the handle by specifying only the window name.
        ///  IntPtr calculatorHandle = FindWindowEx(IntPtr.Zero, IntPtr.Zero, null, "Calculator");
        ///
        /// </summary>
        /// <param name="hwndParent"></param>
        /// <param name="hwndChildAfter"></param>
        /// <param name="lpszClass"></param>
        /// <param name="lpszWindow"></param>
        /// <returns></returns>
        [DllImport( "user32.dll", CharSet = CharSet.Auto )]
        private static extern WinHandle FindWindowEx( WinHandle hwndParent, WinHandle hwndChildAfter, string lpszClass, string lpszWindow );

        /// <summary>
        /// Sends a message to a window. See https://msdn.microsoft.com/en-us/library/windows/desktop/ms644950(v=vs.85).aspx
        ///
        /// @param parameter must be one of: EM_SETSEL, WM_GETTEXT, WM_GETTEXTLENGTH, WM_SETTEXT
        /// or the return value is undefined.
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="Msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        [DllImport( "User32.dll", CharSet = CharSet.Auto )]
        private static extern Int32 SendMessage( WinHandle hWnd, int Msg, int wParam, String lParam );

        public static void Show( string text = null, string title = null ) {

            // Each call starts its own Notepad process, which is not closed or tracked; only its
            // Process object is released.
            ProcessStartInfo psi = new ProcessStartInfo( @"notepad.exe" );
            // Process.Start may return null; then nothing is set.
            Process p = Process.Start( psi );
            if( p != null ) {
                // Try to wait until we can load up Notepad "turnkey" and able to communicate.
                p.WaitForInputIdle();

                // Set the text to avoid confusing users...
                if( !string.IsNullOrEmpty( title ) ) {
                    // The title replaces Notepad's own caption; an empty or null title leaves it
                    // unchanged.
                    SetWindowText( p.MainWindowHandle, title );
                }
                if( !string.IsNullOrEmpty( text ) ) {
                    // Finds the first child window of class "Edit", Notepad's text area, searching
                    // from the first child.
                    WinHandle editControl = FindWindowEx( p.MainWindowHandle, new WinHandle( 0 ), "Edit", null );
                    // WM_SETTEXT replaces the whole text of the edit control in one message.
                    SendMessage( editControl, WM_SETTEXT, 0, text );
                }
                p.Dispose();
            }
        }
    }
}
