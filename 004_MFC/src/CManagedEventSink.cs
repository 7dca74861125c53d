/*
 * Forwards managed player events to a native control. Each handler ignores its sender and calls
 * the matching GlobalFunctions fire routine with the stored pActiveX pointer, adding the X and Y
 * coordinates for mouse events.
 */
using System;
using System.Windows.Forms;
using qualelia.CaptureCAM;

internal class CManagedEventSink : ICCExportProgress
{
    /// <summary>
    /// Native control pointer handed unchanged to every fire routine; it starts null.
    /// </summary>
    unsafe CrenleRaCtrl* pActiveX = null;

    // CCExportProgress Stuff
    long exportEndTime = -1L;

    unsafe void OnStatusChanged(object sender, EventArgs e)
    {
        GlobalFunctions.FireStatusChanged(pActiveX);
    }

    unsafe void OnStatusChangedEx(object sender, CCStatusChangedEventArgs e)
    {
        GlobalFunctions.FireStatusChangedEx(pActiveX);
    }

    unsafe void OnMouseDown(object sender, MouseEventArgs e)
    {
        // Any press that includes the right button, even together with others, fires the
        // right-button event. Left, middle and extra buttons all fire the left-button event.
        if ((e.Button & MouseButtons.Right) != 0)
        {
            GlobalFunctions.FireMouseRDown(pActiveX, e.X, e.Y);
        }
        else
        {
            GlobalFunctions.FireMouseLDown(pActiveX, e.X, e.Y);
        }
    }

    unsafe void OnMouseUp(object sender, MouseEventArgs e)
    {
        // Releases follow the same rule as presses, so down and up events pair by button.
        if ((e.Button & MouseButtons.Right) != 0)
        {
            GlobalFunctions.FireMouseRUp(pActiveX, e.X, e.Y);
        }
        else
        {
            GlobalFunctions.FireMouseLUp(pActiveX, e.X, e.Y);
        }
    }

    unsafe void OnMouseMove(object sender, MouseEventArgs e)
    {
        GlobalFunctions.FireMouseMove(pActiveX, e.X, e.Y);
    }

    unsafe void OnCommandCompleted(object sender, EventArgs e)
    {
        GlobalFunctions.FireCommandCompleted(pActiveX);
    }

    unsafe void OnRedrawOverlay(object sender, EventArgs e)
    {
        GlobalFunctions.FireRedrawOverlay(pActiveX);
    }

    unsafe void OnExportFileDeleted(object sender, EventArgs e)
    {
        GlobalFunctions.FireExportFileDeleted(pActiveX);
    }
}
