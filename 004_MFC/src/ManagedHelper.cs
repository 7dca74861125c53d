/*
 * Process-wide static setup. InitInstance records the folder holding the executing assembly and
 * hooks assembly resolution so that dependencies load from that folder. InitActiveX initializes
 * CCPlayer once and caches an encoded player version. ExitInstance calls CCPlayer.Uninitialize
 * only if InitActiveX set the flag.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using Microsoft.VisualC.MFC;

using qualelia.CaptureCAM;

internal class ManagedHelper
{
    static string basePath = null;
    static bool activeXInitialized = false;
    static int versionNr = 0;

    public static void InitInstance()
    {
        // reset
        activeXInitialized = false;
        // for correct loading of assemblies. Assemblies must be in same folder as this dll
        basePath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
    }

    public static void ExitInstance()
    {
        if (activeXInitialized)
        {
            CCPlayer.Uninitialize();
        }
    }

    public static bool IsActiveXInitialized
    {
        get { return activeXInitialized; }
    }

    public static void InitActiveX()
    {
        if (!activeXInitialized)
        {
            activeXInitialized = true;
            CCPlayer.Initialize(true, null, true, "");
            Version version = typeof(CCPlayer).Assembly.GetName().Version;
            // Packs Major, Minor and Build into one integer: version 3.2.15 gives 15 + (2 + 3000)
            // * 1000 = 3002015. A Build or Minor above 999 spills into the next field.
            versionNr = version.Build + (version.Minor + version.Major*1000) * 1000;
        }
    }

    public static int GetPlayerVersion()
    {
        return versionNr;
    }

    static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
    {
        string assemblyFile;
        // args.Name is a full display name such as "Foo, Version=..., Culture=...", so the part
        // before the first comma is the simple name.
        string sName = args.Name.Split(',')[0];
        // Satellite names such as "App.resources" are not resolved here; returning null leaves
        // them to the runtime's normal lookup.
        if (sName.EndsWith("resources"))
        {
            return null;
        }
        // A .dll in the base folder is tried before an .exe of the same name. If neither exists,
        // null lets the load fail as usual.
        assemblyFile = Path.Combine(basePath, sName + ".dll");
        if (File.Exists(assemblyFile))
        {
            return Assembly.LoadFile(assemblyFile);
        }
        assemblyFile = Path.Combine(basePath, sName + ".exe");
        if (File.Exists(assemblyFile))
        {
            return Assembly.LoadFile(assemblyFile);
        }
        return null;
    }

}
