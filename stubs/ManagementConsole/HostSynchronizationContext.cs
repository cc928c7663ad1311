// Stand-in for MMC 3.0's Microsoft.ManagementConsole, written for running the snap-in on this machine.

using System;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
    /// <summary>
    /// The console's UI thread context: work the snap-in posts to it runs on the UI thread, and
    /// what it throws is reported as a snap-in error (Mono's own context drops such exceptions).
    /// </summary>
    internal sealed class HostSynchronizationContext : SynchronizationContext
    {
        private readonly Control owner;

        public HostSynchronizationContext(Control owner)
        {
            this.owner = owner;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            owner.BeginInvoke(new MethodInvoker(() => Run(d, state)));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            owner.Invoke(new MethodInvoker(() => Run(d, state)));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        private void Run(SendOrPostCallback d, object state)
        {
            try
            {
                d(state);
            }
            catch (Exception ex)
            {
                MainForm.ShowError(Form.ActiveForm, "Snap-in error", ex);
            }
        }
    }
}
