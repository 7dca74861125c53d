/*
 * Base for device controllers that enumerate and activate their hardware during construction and
 * tear it down in Dispose. Subclasses supply the four device steps, and exceptions from either
 * phase are logged and swallowed rather than rethrown.
 */
using System;

namespace qualelia.View.velveNor.Axis.ControlBoard
{
    /// <summary>
    /// Abstract entry class for AXIS devices
    /// </summary>
    internal abstract class AxisBaseControl : IDisposable
    {
        protected abstract int EnumerateDevices();

        protected abstract bool ActivateDevice();

        protected abstract void DeActivateDevice();

        protected abstract void DisposeWorker();

        public AxisBaseControl()
        {
            // Calls the abstract overrides before any derived constructor body has run, so those
            // overrides must not depend on state that the body sets.
            LoadDevices();
        }

        private void LoadDevices()
        {
            try
            {
                NrOfDevices = EnumerateDevices();
                // Short-circuit: when zero devices are found, ActivateDevice is never called and
                // IsActivated stays false.
                IsActivated = NrOfDevices > 0 && ActivateDevice();
            }
            catch (Exception exp)
            {
                qualelia.Logging.qualeliaLogger.Log(exp);
            }
        }

        public int NrOfDevices { get; private set; }

        /// <summary>
        /// Flag to indicate that the device is woking
        /// </summary>
        public bool IsActivated { get; protected set; }

        public void Dispose()
        {
            try
            {
                // Deactivation runs before worker disposal, and a throw in the first step skips
                // the second.
                DeActivateDevice();
                DisposeWorker();
            }
            catch (Exception exp)
            {
                qualelia.Logging.qualeliaLogger.DebugFormat("AxisBaseControl Dispose failed: {0}", exp);
            }
        }
    }
}
