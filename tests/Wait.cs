using System;
using System.Linq;
using System.Reflection;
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

        // Runs the action, which shows a modal form; reads the form when it opens, then closes it.
        public static T WhileFormShows<T>(System.Action action, Func<Form, T> read)
        {
            T result = default(T);
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.Modal);
                if (form != null)
                {
                    timer.Stop();
                    result = read(form);
                    form.Close();
                }
            };
            timer.Start();
            action();
            Until(() => !timer.Enabled);
            return result;
        }

        // A message box's caption and text (Mono's message box form keeps its text in a field).
        public static string MessageBoxText(Form form)
        {
            return form.Text + ": " + form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(form);
        }
    }
}
