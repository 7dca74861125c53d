/*
 * Wraps a raw native window handle so Windows Forms code can take it as an IWin32Window.
 */
using System;
using System.Windows.Forms;

namespace Microsoft.VisualC.MFC
{
    public class CWin32Window : IWin32Window
    {
        unsafe HWND__* m_hWnd;
        public unsafe CWin32Window(HWND__* hWnd)
        {
            m_hWnd = hWnd;
        }
        public unsafe virtual IntPtr Handle
        {
            get { return new IntPtr(m_hWnd); }
        }
    }
}
