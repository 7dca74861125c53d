/*
 * Keeps one ClientInfoSource per non-empty source name, created on first request and given this
 * factory. It also keeps a per-source BitRateEx that UpdateBps creates on the first sample and
 * feeds afterwards, and that GetBps formats. Access to the bitrate map goes through sourceLock.
 * Dispose clears the bitrates, then disposes and drops every cached source.
 */
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using System;
using System.Collections.Generic;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.ClientConnections
{
    public class ClientInfoSourceFactory : IDisposable
    {
        /// <summary>
        /// Cache of sources by name; each is created once and disposed by Dispose.
        /// </summary>
        private Dictionary<string, ClientInfoSource> sources = new Dictionary<string, ClientInfoSource>();
        private Dictionary<string, BitRateEx> bpsPerCam = new Dictionary<string, BitRateEx>();
        private readonly object sourceLock = new object();

        /// <summary>
        /// Returns null for a null or empty name; repeated names get the same instance.
        /// </summary>
        public ClientInfoSource CreateSource(string source)
        {
            if (string.IsNullOrEmpty(source))
                return null;

            ClientInfoSource csec = null;

            if (!sources.TryGetValue(source, out csec))
            {
                csec = new ClientInfoSource(source, this);
                sources.Add(source, csec);
            }

            return csec;
        }

        public void ClearBps()
        {
            using (Locker.AcquireLock(this.sourceLock))
            {
                this.bpsPerCam.Clear();
            }
        }

        /// <summary>
        /// The first sample for a source creates its BitRateEx; later samples are added to it.
        /// </summary>
        public void UpdateBps(string source, float bps)
        {
            using (Locker.AcquireLock(this.sourceLock))
            {
                BitRateEx brBps = null;
                if (!this.bpsPerCam.TryGetValue(source, out brBps))
                {
                    brBps = new BitRateEx(bps);
                    this.bpsPerCam.Add(source, brBps);
                }
                else
                {
                    brBps.Add(bps);
                }
            }
        }

        /// <summary>
        /// Returns an empty string when no sample has been recorded for the source since the last
        /// ClearBps.
        /// </summary>
        public string GetBps(string source)
        {
            using (Locker.AcquireLock(this.sourceLock))
            {
                BitRateEx bps = null;
                if (!this.bpsPerCam.TryGetValue(source, out bps))
                {
                    return string.Empty;
                }

                return bps.ToString(true);
            }
        }

        /// <summary>
        /// Clears the bitrate map, then disposes every non-null cached source and empties the
        /// cache.
        /// </summary>
        public void Dispose()
        {
            this.ClearBps();
            if (this.sources != null)
            {
                foreach (var source in this.sources.Values)
                {
                    if(source != null)
                        source.Dispose();
                }
                this.sources.Clear();
            }
        }
    }
}
