using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace qualelia.Utility
{
    /// <summary>
    /// Resolves vendor assemblies (e.g. an SDK's managed wrapper) that the program is not
    /// deployed with: a request for a registered name of at least the given version is loaded
    /// from the program's folder by its simple name.
    /// </summary>
    public static class GACResolver
    {
        static readonly object sync = new object();
        static readonly Dictionary<string, Version> loaders = new Dictionary<string, Version>(StringComparer.OrdinalIgnoreCase);
        static bool registered;

        public static void AddLoader(Dictionary<string, Version> assemblies)
        {
            lock (sync)
            {
                foreach (var kv in assemblies)
                    loaders[kv.Key] = kv.Value;
                if (!registered)
                {
                    AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
                    registered = true;
                }
            }
        }

        static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            AssemblyName name = new AssemblyName(args.Name);
            Version minVersion;
            lock (sync)
            {
                if (!loaders.TryGetValue(name.Name, out minVersion))
                    return null;
            }
            if (name.Version != null && name.Version < minVersion)
                return null;
            string local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name.Name + ".dll");
            try
            {
                if (File.Exists(local))
                    return Assembly.LoadFrom(local);
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
