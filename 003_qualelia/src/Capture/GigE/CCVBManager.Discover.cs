/*
 * Each discovery pass runs on a pool thread. It reads every GigE Vision device that CVB lists,
 * collects its identity fields and whether its interface uses the filter driver, and hands the new
 * devices to AddDiscoveredCameras. The pass always ends through EndDiscovery.
 */
using System;
using System.Collections.Generic;
using Cvb;
using static Cvb.Driver;

namespace qualelia.Capture.GigE
{
    public partial class CCVBManager
    {
        /// <summary>
        /// Discovery pass (on a pool thread): lists the GigE Vision devices CVB finds and adds a
        /// grabber for each new one (filter driver when the interface runs it).
        /// </summary>
        protected override void Discover(object state)
        {
            try
            {
                ATLIST discoverList;
                // A negative result means discovery failed and the pass adds nothing; the finally
                // block still calls EndDiscovery.
                if (DeviceDiscovery.DiscoverDevices(out discoverList) < 0)
                    return;
                // found and filterDriver are filled in step, so index i in one matches index i in
                // the other.
                List<GigEStats> found = new List<GigEStats>();
                List<bool> filterDriver = new List<bool>();
                int count = DeviceDiscovery.GetNumEntries(discoverList);
                for (int i = 0; i < count; i++)
                {
                    GigEStats stats = new GigEStats();
                    stats.MACAddress = RetrieveInfo(discoverList, i, DeviceDiscovery.InfoCommand.DeviceMac);
                    stats.IPAddress = RetrieveInfo(discoverList, i, DeviceDiscovery.InfoCommand.DeviceIP);
                    stats.CameraVendor = RetrieveInfo(discoverList, i, DeviceDiscovery.InfoCommand.DeviceVendor);
                    stats.CameraModel = RetrieveInfo(discoverList, i, DeviceDiscovery.InfoCommand.DeviceModel);
                    stats.CameraUsername = RetrieveInfo(discoverList, i, DeviceDiscovery.InfoCommand.DeviceUsername);
                    stats.NetworkAdapter = RetrieveInfo(discoverList, i, DeviceDiscovery.InfoCommand.InterfaceDisplayName);
                    stats.AccessToken = RetrieveInfo(discoverList, i, DeviceDiscovery.InfoCommand.AccessToken);
                    found.Add(stats);
                    // The interface's driver type is compared against "Filter" exactly; any other
                    // value means no filter driver for that device's grabber.
                    filterDriver.Add(RetrieveInfo(discoverList, i, DeviceDiscovery.InfoCommand.InterfaceDriverType) == "Filter");
                }
                // A pass whose cancellation was requested discards its results; a null
                // ctsDiscovery counts as not cancelled. The factory finds the device's index in
                // found to pick its filter flag from the parallel list.
                if (ctsDiscovery == null || !ctsDiscovery.IsCancellationRequested)
                    AddDiscoveredCameras(found, (device, nr) => new CCVBGrabberWrapper(device, nr, filterDriver[found.IndexOf(device)]));
            }
            catch (Exception ex)
            {
                GlobalFunctions.LogDiscoveryException(ex);
            }
            finally
            {
                // Placed in finally so the discovering state is cleared on every exit: normal end,
                // early return or exception.
                EndDiscovery();
            }
        }
    }
}
