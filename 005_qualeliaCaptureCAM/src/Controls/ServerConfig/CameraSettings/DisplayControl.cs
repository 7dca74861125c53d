/*
 * Builds a camera display settings page by binding a view model to rows in the inherited table. It
 * shows read-only identity and size fields, a rotation choice, a flip check and spin editors for
 * picture adjustments and zoom. Every editor's read-only state follows the view model.
 */
using System;
using qualelia.CaptureCAM.ViewModel.ServerConfig.CameraConfig;

namespace qualelia.CaptureCAM.Controls.ServerConfig.CameraSettings
{
    /// <summary>
    /// Page of a camera's display settings: rotation, flip, picture adjustments and zoom.
    /// </summary>
    public class DisplayControl : PlainCameraConfigControl
    {
        private DisplaySettingsViewModel vm;

        public override bool ReadOnly => vm.ReadOnly;

        public DisplayControl(DisplaySettingsViewModel vm)
        {
            if (vm == null)
                throw new Exception("Unreferenced DisplaySettingsViewModel passed");
            this.vm = vm;
            Table.AddInfo("Server", vm, "Server");
            Table.AddInfo("CameraName", vm, "CameraName");
            Table.AddInfo("CameraID", vm, "CameraID");
            Table.AddInfo("Width", vm, "Width");
            Table.AddInfo("Height", vm, "Height");
            // Rotation is offered only as the four right angles.
            Table.AddChoice("Rotation", vm, "Rotation", new[] { 0, 90, 180, 270 });
            Table.AddCheck("Flip", vm, "Flip");
            // These spins accept fractional values, and the editor sets no bound beyond the full
            // decimal range.
            foreach (string property in new[] { "Brightness", "Contrast", "Saturation", "Hue", "ZoomFactor" })
                Table.AddSpin(property, vm, property, decimal.MinValue, decimal.MaxValue).Properties.IsFloatValue = true;
            Table.BindReadOnly(vm, "ReadOnly");
        }
    }
}
