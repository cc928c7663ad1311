/*
 * Reads and writes single keys of an INI-format file at a fixed path through the Windows
 * private-profile functions in kernel32. Each call goes straight to the file, and nothing is
 * cached.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.Root.Discover
{
    public class IniFile
    {
        string path;

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        static extern Int64 WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        static extern Int32 GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        public IniFile(string IniPath)
        {
            path = IniPath;
        }

        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.path);
        }

        public string IniReadValue(string Section, string Key)
        {
            StringBuilder temp = new StringBuilder(255); 
            // The buffer holds at most 255 characters including the terminator, so longer values
            // come back cut short. A missing key or file returns the empty default.
            GetPrivateProfileString(Section, Key, "", temp, 255, this.path); 
            return temp.ToString();
        }
    }
}
