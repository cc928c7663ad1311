// Stand-in for MMC 3.0's Microsoft.ManagementConsole, written for running the snap-in on this machine.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.Reflection;

namespace Microsoft.ManagementConsole
{
    /// <summary>
    /// Registers the snap-ins of the assembly that holds the derived installer class.
    /// The stand-in records them in its registration file (see Registration) instead of the registry.
    /// </summary>
    public class SnapInInstaller : Installer
    {
        private bool uninstalling;

        public SnapInInstaller()
        {
        }

        public override void Install(IDictionary stateSaver)
        {
            if (uninstalling)
            {
                // Mono's installutil /u calls OnBeforeUninstall and then Install instead of Uninstall.
                Uninstall(stateSaver);
                return;
            }

            base.Install(stateSaver);

            Assembly assembly = GetType().Assembly;
            List<RegisteredSnapIn> entries = new List<RegisteredSnapIn>();
            foreach (Type type in FindSnapInTypes(assembly))
            {
                SnapInSettingsAttribute settings = (SnapInSettingsAttribute)Attribute.GetCustomAttribute(type, typeof(SnapInSettingsAttribute));
                RegisteredSnapIn entry = new RegisteredSnapIn();
                entry.AssemblyPath = assembly.Location;
                entry.TypeName = type.FullName;
                entry.DisplayName = string.IsNullOrEmpty(settings.DisplayName) ? type.Name : settings.DisplayName;
                entries.Add(entry);
                Log("Registered snap-in " + entry.DisplayName + " (" + entry.TypeName + ") in " + Registration.FilePath);
            }

            if (entries.Count == 0)
            {
                Log("No snap-in with SnapInSettingsAttribute found in " + assembly.Location);
            }

            Registration.Add(entries);
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);

            List<string> typeNames = new List<string>();
            foreach (Type type in FindSnapInTypes(GetType().Assembly))
            {
                typeNames.Add(type.FullName);
                Log("Unregistered snap-in " + type.FullName + " from " + Registration.FilePath);
            }

            Registration.Remove(typeNames);
        }

        protected override void OnBeforeUninstall(IDictionary savedState)
        {
            base.OnBeforeUninstall(savedState);
            uninstalling = true;
        }

        private static IEnumerable<Type> FindSnapInTypes(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types;
            }

            foreach (Type type in types)
            {
                if (type != null && !type.IsAbstract && typeof(SnapInBase).IsAssignableFrom(type)
                    && Attribute.IsDefined(type, typeof(SnapInSettingsAttribute)))
                {
                    yield return type;
                }
            }
        }

        private void Log(string message)
        {
            if (Context != null)
            {
                Context.LogMessage(message);
            }
            else
            {
                Console.WriteLine(message);
            }
        }
    }
}
