// Stand-in for MMC 3.0's Microsoft.ManagementConsole, written for running the snap-in on this machine.

using System;

namespace Microsoft.ManagementConsole
{
    /// <summary>
    /// The standard verbs a node can enable.
    /// </summary>
    [Flags]
    public enum StandardVerbs
    {
        None = 0,
        Copy = 1,
        Delete = 2,
        Paste = 4,
        Print = 8,
        Properties = 16,
        Refresh = 32,
        Rename = 64
    }
}
