/*
 * Supplies the time shift that a trigger subtracts from each detected edge. The shift is either a
 * fixed tick count taken from the settings or, in dynamic mode, the value of a referenced channel
 * read at the edge's timestamp and taken as seconds. The channel is requested through
 * TwoPassProvider.AddReference, and the provider hands the resolved channel back through the
 * ChannelInfo setter when its outermost batch ends.
 */
using System;
using qualelia.Client.Data;

namespace qualelia.View.velveNor
{
    class OffsetProvider : TwoPassProvidable
    {
        private bool bUseStaticOffset;
        private Int64 staticOffsetTicks;
        private IChannelInfo2 info;

        public OffsetProvider()
        {
            this.bUseStaticOffset = true;
            this.staticOffsetTicks = 0;
        }

        public void ApplySettings(TwoPassProvider provider, TriggerSettings s)
        {
            this.bUseStaticOffset = s.UseStaticOffset;
            this.staticOffsetTicks = s.Offset.Ticks;

            // The old channel reference is released before a new one is requested, so repeated
            // ApplySettings calls don't pile up references.
            if (info != null)
            {
                provider.RemoveReference(info.Id);
                info = null;
            }

            if (!this.bUseStaticOffset)
            {
                provider.AddReference(s.OffsetID, this);
            }
        }

        public void Dispose(TwoPassProvider provider)
        {
            if (info != null)
            {
                provider.RemoveReference(info.Id);
                info = null;
            }
        }

        public IChannelInfo2 ChannelInfo
        {
            set { info = value; }
        }

        /// <summary>
        /// In dynamic mode a channel value of 1.5 at the timestamp gives 15,000,000 ticks; until a
        /// channel has been resolved the offset is zero.
        /// </summary>
        public Int64 GetOffset(Int64 timestamp)
        {
            if (bUseStaticOffset)
                return staticOffsetTicks;
            // else read channel

            double value = 0.0;

            if (info != null)
                value = info.Data.GetDouble(timestamp);

            return TimeSpan.FromSeconds(value).Ticks;
        }
    }
}
