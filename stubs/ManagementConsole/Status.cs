// Stand-in for MMC 3.0's Microsoft.ManagementConsole, written for running the snap-in on this machine.

namespace Microsoft.ManagementConsole
{
    /// <summary>
    /// Lets the snap-in report progress of an operation the console started.
    /// The stand-in only passes the text on to the console's status bar.
    /// </summary>
    public class AsyncStatus
    {
        private readonly System.Action<string> report;

        internal AsyncStatus(System.Action<string> report)
        {
            this.report = report;
        }

        public void ReportProgress(int workProcessed, int totalWork, string statusText)
        {
            Report(statusText);
        }

        public void Complete(string statusText, bool succeeded)
        {
            Report(statusText);
        }

        /// <summary>The stand-in does not wait for completion, so this does nothing.</summary>
        public void EnableManualCompletion()
        {
        }

        private void Report(string text)
        {
            if (report != null && !string.IsNullOrEmpty(text))
            {
                report(text);
            }
        }
    }

    /// <summary>
    /// Lets the snap-in report progress of a synchronous operation.
    /// The stand-in only passes the text on to the console's status bar.
    /// </summary>
    public class SyncStatus
    {
        private readonly System.Action<string> report;

        internal SyncStatus(System.Action<string> report)
        {
            this.report = report;
        }

        public void ReportProgress(int workProcessed, int totalWork, string statusText)
        {
            if (report != null && !string.IsNullOrEmpty(statusText))
            {
                report(statusText);
            }
        }
    }
}
