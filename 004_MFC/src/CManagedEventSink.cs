using System;
using System.Windows.Forms;
using qualelia.CaptureCAM;

/// <summary>
/// Each handler forwards a player or mouse event to the control behind pActiveX, passing
/// coordinates unchanged.
/// </summary>
internal class CManagedEventSink : ICCExportProgress
{
    unsafe CrenleRaCtrl* pActiveX = null;

    // CCExportProgress Stuff
    long exportEndTime = -1L;

    unsafe void OnStatusChanged(object sender, EventArgs e)
    {
        Module1.FireStatusChanged(pActiveX);
    }

    unsafe void OnStatusChangedEx(object sender, CCStatusChangedEventArgs e)
    {
        Module1.FireStatusChangedEx(pActiveX);
    }

    unsafe void OnMouseDown(object sender, MouseEventArgs e)
    {
        // Only the right button raises the R events; middle and extra buttons are reported as
        // left-button events.
        if ((e.Button & MouseButtons.Right) != 0)
        {
            Module1.FireMouseRDown(pActiveX, e.X, e.Y);
        }
        else
        {
            Module1.FireMouseLDown(pActiveX, e.X, e.Y);
        }
    }

    unsafe void OnMouseUp(object sender, MouseEventArgs e)
    {
        if ((e.Button & MouseButtons.Right) != 0)
        {
            Module1.FireMouseRUp(pActiveX, e.X, e.Y);
        }
        else
        {
            Module1.FireMouseLUp(pActiveX, e.X, e.Y);
        }
    }

    unsafe void OnMouseMove(object sender, MouseEventArgs e)
    {
        // Moves are forwarded whatever buttons are held.
        Module1.FireMouseMove(pActiveX, e.X, e.Y);
    }

    unsafe void OnCommandCompleted(object sender, EventArgs e)
    {
        Module1.FireCommandCompleted(pActiveX);
    }

    unsafe void OnRedrawOverlay(object sender, EventArgs e)
    {
        Module1.FireRedrawOverlay(pActiveX);
    }

    unsafe void OnExportFileDeleted(object sender, EventArgs e)
    {
        Module1.FireExportFileDeleted(pActiveX);
    }
}
