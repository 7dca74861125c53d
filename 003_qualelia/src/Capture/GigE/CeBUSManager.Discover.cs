/*
 * Enumerates every interface the eBUS system finds and collects a GigEStats record for each GigE
 * Vision device on it. The list is only handed to AddDiscoveredCameras, which wraps each device in
 * a CeBUSGrabberWrapper, when discovery has not been cancelled. Any exception is logged rather
 * than thrown, and EndDiscovery runs on every exit.
 */
using System;
using System.Collections.Generic;
using PvDotNet;

namespace qualelia.Capture.GigE
{
    public partial class CeBUSManager
    {
        /// <summary>
        /// Discovery pass (on a pool thread): finds the GigE Vision devices on every interface and
        /// adds a grabber for each new one.
        /// </summary>
        protected override void Discover(object state)
        {
            try
            {
                List<GigEStats> found = new List<GigEStats>();
                // Disposed in the finally, even when Find or an enumeration call throws.
                PvSystem pvSystem = new PvSystem();
                try
                {
                    pvSystem.Find();
                    for (uint j = 0; j < pvSystem.InterfaceCount; j++)
                    {
                        PvInterface pvInterface = pvSystem.GetInterface(j);
                        for (uint i = 0; i < pvInterface.DeviceCount; i++)
                        {
                            PvDeviceInfo di = pvInterface.GetDeviceInfo(i);
                            // Devices of other types are skipped.
                            if (di.Type != PvDeviceInfoType.GEV)
                                continue;
                            GigEStats stats = GlobalFunctions.ProcessDeviceInfo(di as PvDeviceInfoGEV, pvInterface.UniqueID);
                            // Devices for which ProcessDeviceInfo returns null are left out of the
                            // list.
                            if (stats != null)
                                found.Add(stats);
                        }
                    }
                }
                finally
                {
                    pvSystem.Dispose();
                }
                // With no cancellation source the results are always added; a cancelled pass drops
                // them.
                if (ctsDiscovery == null || !ctsDiscovery.IsCancellationRequested)
                    AddDiscoveredCameras(found, (device, nr) => new CeBUSGrabberWrapper(device, nr));
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogEBUSDiscoveryException(ex);
            }
            finally
            {
                // Runs after success, cancellation or an exception alike.
                EndDiscovery();
            }
        }
    }
}
