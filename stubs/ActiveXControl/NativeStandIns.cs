// Stand-ins for native types of the ActiveX control that the managed glue holds pointers to (C++ in
// the product, not here): the exporter's progress interface and the Win32 window handle type.
using System.Runtime.InteropServices;

/// <summary>Native progress receiver of an export: the last percent and the end.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct IVideoExporterProgress
{
    public int Percent;
    public int Done;
    public int Succeeded;

    public void Progress(int percent)
    {
        Percent = percent;
    }

    public void Finished(bool bSuccess)
    {
        Succeeded = bSuccess ? 1 : 0;
        Done = 1;
    }
}

/// <summary>Native Win32 window handle type.</summary>
[StructLayout(LayoutKind.Sequential)]
public struct HWND__
{
    public int unused;
}
