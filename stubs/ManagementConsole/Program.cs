// Stand-in for MMC 3.0's Microsoft.ManagementConsole, written for running the snap-in on this machine.

using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
    /// <summary>
    /// Starts the stand-in console:
    ///   Microsoft.ManagementConsole.exe                      opens the first registered snap-in
    ///   Microsoft.ManagementConsole.exe consolefile          opens a console file
    ///   Microsoft.ManagementConsole.exe /snapin:path[,type]  opens a snap-in from an assembly file
    /// </summary>
    internal static class Program
    {
        private const string SnapInSwitch = "/snapin:";

        /// <summary>
        /// MMC's managed library has no entry point of its own, because MMC runs snap-ins inside
        /// the native mmc.exe; this stub is the executable as well. It picks the snap-in from its
        /// arguments or from the first registered entry and hosts it in one WinForms window.
        /// </summary>
        [STAThread]
        private static int Main(string[] args)
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += OnThreadException;

            WindowsFormsSynchronizationContext.AutoInstall = false;
            using (MainForm form = new MainForm())
            {
                IntPtr handle = form.Handle;
                SynchronizationContext.SetSynchronizationContext(new HostSynchronizationContext(form));
                if (!Start(form, args))
                {
                    return 1;
                }

                Application.Run(form);
            }

            return 0;
        }

        private static bool Start(MainForm form, string[] args)
        {
            try
            {
                if (args.Length == 0)
                {
                    List<RegisteredSnapIn> entries = Registration.Read();
                    if (entries.Count == 0)
                    {
                        string message = "No snap-in is registered in " + Registration.FilePath + "." + Environment.NewLine
                            + "Register one with installutil, or start with /snapin:<assembly path>[,<type name>] or a console file.";
                        Console.Error.WriteLine(message);
                        MessageBox.Show(message, MainForm.ProductTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }

                    form.LoadSnapIn(SnapInHost.LoadSnapInType(entries[0].AssemblyPath, entries[0].TypeName), null, null);
                    return true;
                }

                if (args[0].StartsWith(SnapInSwitch, StringComparison.OrdinalIgnoreCase))
                {
                    string spec = args[0].Substring(SnapInSwitch.Length);
                    string typeName = null;
                    int comma = spec.LastIndexOf(',');
                    if (comma >= 0 && !File.Exists(spec))
                    {
                        typeName = spec.Substring(comma + 1).Trim();
                        spec = spec.Substring(0, comma);
                    }

                    form.LoadSnapIn(SnapInHost.LoadSnapInType(spec, typeName), null, null);
                    return true;
                }

                return form.OpenConsoleFile(args[0]);
            }
            catch (Exception ex)
            {
                MainForm.ShowError(null, "Management Console", ex);
                return false;
            }
        }

        private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            MainForm.ShowError(Form.ActiveForm, "Snap-in error", e.Exception);
        }

        /// <summary>
        /// Lets snap-in assemblies bind to this stand-in whatever version they were built against,
        /// and finds their other assemblies beside them (as MMC does for a registered snap-in).
        /// </summary>
        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly self = typeof(Program).Assembly;
            string name = new AssemblyName(args.Name).Name;
            if (name == self.GetName().Name)
            {
                return self;
            }

            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (loaded != self && !loaded.IsDynamic && loaded.GetName().Name == name)
                {
                    return loaded;
                }
            }

            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                string path = loaded.IsDynamic || string.IsNullOrEmpty(loaded.Location) ? null
                    : Path.Combine(Path.GetDirectoryName(loaded.Location), name + ".dll");
                if (path != null && File.Exists(path))
                {
                    return Assembly.LoadFrom(path);
                }
            }

            return null;
        }
    }
}
