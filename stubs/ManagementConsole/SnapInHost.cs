// Stand-in for MMC 3.0's Microsoft.ManagementConsole, written for running the snap-in on this machine.

using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace Microsoft.ManagementConsole
{
    /// <summary>
    /// The stand-in host's test entry, not part of MMC's API: it runs snap-in code the same way the
    /// stand-in console window does. Exceptions thrown by snap-in code pass through unchanged.
    /// </summary>
    public sealed class SnapInHost
    {
        private SnapInHost()
        {
        }

        /// <summary>Receives the status texts the snap-in reports; the console window shows them.</summary>
        internal static System.Action<string> StatusText { get; set; }

        /// <summary>Constructs the snap-in and calls its OnInitialize.</summary>
        public static SnapInBase Create(Type snapInType)
        {
            if (snapInType == null)
            {
                throw new ArgumentNullException("snapInType");
            }

            if (snapInType.IsAbstract || !typeof(SnapInBase).IsAssignableFrom(snapInType))
            {
                throw new ArgumentException(snapInType.FullName + " is not a snap-in class.", "snapInType");
            }

            SnapInBase snapIn = (SnapInBase)CreateInstance(snapInType);
            snapIn.DoInitialize();
            return snapIn;
        }

        public static void LoadCustomData(SnapInBase snapIn, byte[] data)
        {
            snapIn.DoLoadCustomData(NewAsyncStatus(), data);
        }

        public static byte[] SaveCustomData(SnapInBase snapIn)
        {
            return snapIn.DoSaveCustomData(NewSyncStatus());
        }

        /// <summary>Calls the node's OnExpand, the first time only (as the console does).</summary>
        public static void Expand(ScopeNode node)
        {
            node.DoExpand(NewAsyncStatus());
        }

        public static void Refresh(ScopeNode node)
        {
            node.DoRefresh(NewAsyncStatus());
        }

        public static void InvokeAction(ScopeNode node, Action action)
        {
            node.DoAction(action, NewAsyncStatus());
        }

        /// <summary>
        /// Creates the node's default view (and for a form view its control), calls OnInitialize and then OnShow.
        /// Returns null when the node has no view description.
        /// </summary>
        public static View ShowView(ScopeNode node)
        {
            View view = CreateView(node);
            if (view != null)
            {
                view.DoShow();
            }

            return view;
        }

        /// <summary>Reads a console file; returns the custom data (null if none was saved).</summary>
        public static byte[] ReadConsoleFile(string path, out string assemblyPath, out string typeName)
        {
            XmlDocument document = new XmlDocument();
            document.Load(path);

            XmlElement root = document.DocumentElement;
            XmlElement snapInElement = root != null && root.Name == "ConsoleFile" ? root["SnapIn"] : null;
            if (snapInElement == null)
            {
                throw new InvalidDataException(path + " is not a console file.");
            }

            assemblyPath = snapInElement.GetAttribute("Assembly");
            typeName = snapInElement.GetAttribute("Type");
            if (assemblyPath.Length > 0 && !Path.IsPathRooted(assemblyPath))
            {
                string directory = Path.GetDirectoryName(Path.GetFullPath(path));
                assemblyPath = Path.GetFullPath(Path.Combine(directory, assemblyPath));
            }

            XmlElement dataElement = root["CustomData"];
            if (dataElement == null)
            {
                return null;
            }

            return Convert.FromBase64String(dataElement.InnerText.Trim());
        }

        /// <summary>Writes a console file with the snap-in's custom data, then clears IsModified.</summary>
        public static void WriteConsoleFile(string path, SnapInBase snapIn)
        {
            if (snapIn == null)
            {
                throw new ArgumentNullException("snapIn");
            }

            WriteConsoleFile(path, snapIn, SaveCustomData(snapIn));
        }

        /// <summary>Writes a console file with the given custom data, then clears IsModified.</summary>
        internal static void WriteConsoleFile(string path, SnapInBase snapIn, byte[] data)
        {
            Type type = snapIn.GetType();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = new UTF8Encoding(false);
            using (XmlWriter writer = XmlWriter.Create(path, settings))
            {
                writer.WriteStartElement("ConsoleFile");
                writer.WriteStartElement("SnapIn");
                writer.WriteAttributeString("Assembly", type.Assembly.Location);
                writer.WriteAttributeString("Type", type.FullName);
                writer.WriteEndElement();
                if (data != null)
                {
                    writer.WriteElementString("CustomData", Convert.ToBase64String(data));
                }

                writer.WriteEndElement();
            }

            snapIn.IsModified = false;
        }

        /// <summary>Creates and initializes the node's default view; null when it has none.</summary>
        internal static View CreateView(ScopeNode node, int index = -1)
        {
            ViewDescriptionCollection descriptions = node.ViewDescriptions;
            if (descriptions.Count == 0)
            {
                return null;
            }

            if (index < 0)
            {
                index = descriptions.DefaultIndex;
            }

            if (index < 0 || index >= descriptions.Count)
            {
                index = 0;
            }

            ViewDescription description = descriptions[index];
            FormViewDescription formDescription = description as FormViewDescription;
            Type defaultType = formDescription != null ? typeof(FormView) : typeof(MmcListView);
            Type viewType = description.ViewType ?? defaultType;
            if (!defaultType.IsAssignableFrom(viewType))
            {
                throw new InvalidOperationException(
                    "The view type " + viewType.FullName + " does not derive from " + defaultType.Name + ".");
            }

            View view = (View)CreateInstance(viewType);
            view.ScopeNode = node;
            view.Description = description;

            if (formDescription != null)
            {
                if (formDescription.ControlType == null)
                {
                    throw new InvalidOperationException("The form view description has no ControlType.");
                }

                FormView formView = (FormView)view;
                formView.Control = (Control)CreateInstance(formDescription.ControlType);
                IFormViewControl formViewControl = formView.Control as IFormViewControl;
                if (formViewControl != null)
                {
                    formViewControl.Initialize(formView);
                }
            }

            view.DoInitialize(NewAsyncStatus());
            return view;
        }

        /// <summary>
        /// Loads a snap-in class from an assembly file; with no type name, the first snap-in class
        /// (preferring one with SnapInSettingsAttribute).
        /// </summary>
        internal static Type LoadSnapInType(string assemblyPath, string typeName)
        {
            Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(assemblyPath));
            if (!string.IsNullOrEmpty(typeName))
            {
                return assembly.GetType(typeName, true);
            }

            Type found = null;
            foreach (Type type in assembly.GetTypes())
            {
                if (type.IsAbstract || !typeof(SnapInBase).IsAssignableFrom(type))
                {
                    continue;
                }

                if (Attribute.IsDefined(type, typeof(SnapInSettingsAttribute)))
                {
                    return type;
                }

                if (found == null)
                {
                    found = type;
                }
            }

            if (found == null)
            {
                throw new InvalidOperationException("No snap-in class found in " + assemblyPath + ".");
            }

            return found;
        }

        /// <summary>Creates an instance (non-public constructors allowed), passing on the constructor's own exception.</summary>
        internal static object CreateInstance(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        internal static AsyncStatus NewAsyncStatus()
        {
            return new AsyncStatus(StatusText);
        }

        internal static SyncStatus NewSyncStatus()
        {
            return new SyncStatus(StatusText);
        }
    }
}
