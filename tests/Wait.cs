using System;
using System.Threading;
using System.Windows.Forms;

namespace Welravo.JalreTec.ManagementConsole.Tests
{
    /// <summary>
    /// Waits for an answer that arrives through a model event.
    /// </summary>
    internal static class Wait
    {
        public static void Until(Func<bool> condition, int seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    throw new TimeoutException("The condition was not met in " + seconds + " s");
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }
}
