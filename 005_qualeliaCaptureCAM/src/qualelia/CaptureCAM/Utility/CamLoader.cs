/*
 * Adds an AssemblyResolve handler once. When the runtime can't find an assembly, the handler looks
 * for "<simple name>.dll" in the application base folder and loads it from there. Load and Unload
 * track a static flag, so repeated calls neither add the handler twice nor remove it when it is
 * absent.
 */
using System;
using System.IO;
using System.Reflection;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// Lets the libraries the Manager loads (viewer, player, device libraries) be found in the
    /// program's folder while the Manager runs.
    /// </summary>
    static class CamLoader
    {
        static bool loaded;

        public static void LoadCaptureCAM()
        {
            if (loaded)
                return;
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
            loaded = true;
        }

        public static void UnloadCaptureCAM()
        {
            if (!loaded)
                return;
            AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
            loaded = false;
        }

        static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, new AssemblyName(args.Name).Name + ".dll");
                if (File.Exists(file))
                    return Assembly.LoadFrom(file);
            }
            catch (Exception ex)
            {
                Logging.HandleSilent(ex, "CamLoader resolve {0}", args.Name);
            }
            return null;
        }
    }
}
