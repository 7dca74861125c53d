/*
 * Validate finds the grabber for a configuration's camera and marks that camera as validating
 * under grabbersLock. It then runs the grabber's validation outside the lock and clears the mark
 * in finally, so two validations of the same key cannot overlap. AddDiscoveredCameras and
 * EndDiscovery serve the discovery pass: the first registers new grabbers under the same lock, the
 * second clears the discovering state.
 */
using System;
using System.ServiceModel;
using System.Threading;
using qualelia.CaptureCAM;
using qualelia.CaptureCAM.Utility;
using qualelia.Logging;

namespace qualelia.Capture.GigE
{
    public abstract partial class CGrabberManager
    {
        /// <summary>
        /// Validates the configuration with the grabber of its camera (by MAC, else by device
        /// number), which sets up the camera's grabber process when needed. Messages go to the
        /// calling client's callback when there is one.
        /// </summary>
        public virtual GigEValidationReply Validate(CGigECamSourceConfig gigEConfig, Int32 commId)
        {
            // Every early return yields CameraNotAvailable with the caller's own configuration
            // unless the status is changed below.
            GigEValidationReply reply = new GigEValidationReply() { Status = GigEValidationStatus.CameraNotAvailable, Config = gigEConfig };
            OperationContext context = OperationContext.Current;
            // A callback exists only when the call arrives through a WCF operation context;
            // otherwise messages are passed on with a null callback.
            IWCFValidationCallback callback = context != null ? context.GetCallbackChannel<IWCFValidationCallback>() : null;

            // While the manager is not loaded, the attempt counter is reset and the camera is
            // reported as unavailable.
            if (status != ManagerStatus.Loaded)
            {
                CGigEManager.ResetValidationAttempts();
                return reply;
            }

            CGrabberWrapper wrapper = null;
            ulong mac = gigEConfig.CameraMAC;
            using (CLock dummyLock = new CLock(grabbersLock))
            {
                if (grabbers == null || !grabbers.TryGetValue(mac, out wrapper))
                {
                    wrapper = null;
                    // A MAC of 0, or at or above 0xFFFFFFFFFFFF, is not looked up as an address.
                    // The first grabber with the config's device number is used instead, and its
                    // MAC is written back into the config.
                    if (grabbers != null && (mac == 0 || mac >= 0xFFFFFFFFFFFF))
                    {
                        foreach (var w in grabbers.Values)
                        {
                            if (w.DeviceNumber == gigEConfig.DeviceNumber)
                            {
                                wrapper = w;
                                // The local mac keeps the value passed in, so the validating flag
                                // below is keyed by that value even after this lookup.
                                gigEConfig.CameraMAC = (ulong)MacAddressHelper.MACStringToInt64(w.MACAddress);
                                break;
                            }
                        }
                    }
                }
                if (wrapper == null)
                {
                    CGigEManager.LogValidationAttempt(string.Format(Localizer.GetString("GigE_Error_MACNotFound"), MacAddressHelper.Int64ToMACString((long)mac)), callback);
                    return reply;
                }
                // A second validation for the same key while one runs gets Error without reaching
                // the grabber.
                if (dictGrabberValidating.ContainsKey(mac) && dictGrabberValidating[mac])
                {
                    CGigEManager.LogValidationAttempt(string.Format(Localizer.GetString("GigE_Error_Validating"), wrapper.MACAddress), callback);
                    reply.Status = GigEValidationStatus.Error;
                    return reply;
                }
                // Checked and set under the same lock, so only one caller can claim the key.
                dictGrabberValidating[mac] = true;
            }

            // The grabber's validation runs outside the lock, so a slow validation does not block
            // lookups or discovery.
            try
            {
                gigEConfig.DeviceNumber = wrapper.DeviceNumber;
                GrabberValidationResult result = wrapper.Validate(gigEConfig, commId, callback, mainJob);
                // A null result or a failed one both become ConfigError; a returned config
                // replaces the caller's only when it is non-null.
                if (result != null && result.Success)
                {
                    reply.Status = GigEValidationStatus.Ok;
                    if (result.Config != null)
                        reply.Config = result.Config;
                }
                else
                    reply.Status = GigEValidationStatus.ConfigError;
            }
            catch (Exception e)
            {
                // The exception is written to the log only when LogValidationAttempt returns true.
                if (CGigEManager.LogValidationAttempt(string.Format(Localizer.GetString("GigE_Error_Validation"), e.Message), callback))
                    qualeliaLogger.Log(Level.Exception, e.Message);
                reply.Status = GigEValidationStatus.ConfigError;
            }
            finally
            {
                // The flag is cleared on every path, including exceptions, and under the lock so
                // it cannot race with the check above.
                using (CLock dummyLock = new CLock(grabbersLock))
                {
                    if (dictGrabberValidating != null)
                        dictGrabberValidating[mac] = false;
                }
            }
            return reply;
        }

        /// <summary>
        /// The SDK's name for messages.
        /// </summary>
        protected string GetTypeString()
        {
            switch (type)
            {
                case GigESDK.eBUS: return "eBUS";
                case GigESDK.CVB: return "CVB";
                case GigESDK.MIL: return "MIL";
            }
            // Any other SDK value falls back to its enum name.
            return type.ToString();
        }

        /// <summary>
        /// Adds a grabber for each camera found that has none yet (device numbers counted per
        /// SDK), under the grabbers lock.
        /// </summary>
        protected void AddDiscoveredCameras(System.Collections.Generic.List<GigEStats> found, Func<GigEStats, int, CGrabberWrapper> create)
        {
            using (CLock dummyLock = new CLock(grabbersLock))
            {
                if (grabbers == null)
                    return;
                foreach (GigEStats device in found)
                {
                    ulong mac = (ulong)MacAddressHelper.MACStringToInt64(device.MACAddress);
                    // Devices whose MAC converts to 0, and those already known, are skipped, so
                    // repeated passes never add a second grabber for a camera.
                    if (mac == 0 || grabbers.ContainsKey(mac))
                        continue;
                    // The device number is the count before insertion: with two grabbers known,
                    // the new camera gets number 2.
                    grabbers[mac] = create(device, grabbers.Count);
                    qualeliaLogger.LogFormat(Level.Info, "{0}: found camera {1} ({2} {3}) at {4}", GetTypeString(), device.MACAddress, device.CameraVendor, device.CameraModel, device.IPAddress);
                }
            }
        }

        /// <summary>
        /// Ends a discovery pass started by Discover().
        /// </summary>
        protected void EndDiscovery()
        {
            // The discovery flag is reset atomically before listeners are told that IsDiscovering
            // changed.
            Interlocked.Exchange(ref stateDiscovery, 0);
            RaisePropertyChanged(IsDiscoveringPropertyName);
        }
    }
}
