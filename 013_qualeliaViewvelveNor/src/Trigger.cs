/*
 * Detects threshold crossings on one channel and turns them into event timestamps. Each
 * AdvanceTime call reads the samples between the previous call's time and the new one, comparing
 * each sample with the previous non-NaN sample. A date is recorded whenever the value crosses the
 * threshold in an enabled direction, shifted back by the OffsetProvider. The channel arrives
 * through the ChannelInfo setter after TwoPassProvider finishes a reference batch; until then, and
 * on the first call, nothing fires.
 */
using System;
using System.Collections.Generic;
using qualelia.Client.Data;
using qualelia.Client.View;
using qualelia.View.Utility;

namespace qualelia.View.velveNor
{
    /// <summary>
    /// class to store info for a certain trigger
    /// </summary>
    internal class Trigger : TwoPassProvidable
    {
        /// <summary>
        /// Last non-NaN sample seen; while it is NaN every comparison is false, so the first sample
        /// can't fire.
        /// </summary>
        private double vPrev;
        /// <summary>
        /// Read window; a Begin of -1 means no previous time exists yet, so the next AdvanceTime
        /// only records its time.
        /// </summary>
        private TimeRange range;
        private IChannelInfo2 info;
        private TriggerSettings settings;
        private OffsetProvider offsetProvider;
        public string TriggerName { get { if (settings == null) return string.Empty; return settings.Name; } }

        /// <summary>
        /// Constructor. Initializes the trigger with scenario settings
        /// </summary>
        public Trigger()
        {
            this.info = null;
            this.vPrev = Double.NaN;
            this.range = new TimeRange(-1, -1);
            this.settings = new TriggerSettings();
            this.offsetProvider = new OffsetProvider();
        }

        public IChannelInfo2 ChannelInfo
        {
            set { info = value; }
        }

        public int ProviderId
        {
            get
            {
                if (info != null) return info.ProviderId;
                return -1;
            }
        }

        public TriggerSettings CreateSettings()
        {
            return settings.Clone();
        }

        public void ApplySettings(TwoPassProvider provider, TriggerSettings s)
        {
            // Edge state resets only when the channel, threshold or flank changes; Equals ignores
            // the name and offset fields, so editing those keeps detection running without a gap.
            if (!settings.Equals(s))
            {
                this.range = new TimeRange(-1, -1);
                this.vPrev = Double.NaN;
            }
            settings = s;

            offsetProvider.ApplySettings(provider, s);

            if (info != null)
                provider.RemoveReference(info.Id);

            // The resolved channel comes back through the ChannelInfo setter once the provider's
            // outermost StopReferenceChange runs.
            provider.AddReference(s.Id, this);
        }

        public List<DateTime> AdvanceTime(long timeRef)
        {
            List<DateTime> list = new List<DateTime>();

            if (range.Begin >= 0 && info != null && info.Valid)
            {
                range.End = timeRef;
                IChannelDataIterator iter = info.Data.Read(ref range);
                if (iter != null)
                {
                    // Digital channels use a fixed threshold of 0.5. Example with Up enabled: a
                    // previous value of 0.2 and a current value of 0.7 fire; a previous value of
                    // 0.5 and a current value of 0.7 don't, because the previous value must lie
                    // strictly below the threshold.
                    double value = settings.IsAnalog ? (settings.Value) : (0.5);

                    while (!iter.IsEob())
                    {
                        if (this.vPrev < value && value <= iter.CurrentDouble && (settings.Flank & Flank.Up) == Flank.Up)
                        {
                            // The event date is the sample time minus the offset in ticks at that
                            // time; with a static 10 s offset, a sample at tick T gives T -
                            // 100,000,000.
                            list.Add(new DateTime(iter.CurrentX - offsetProvider.GetOffset(iter.CurrentX)));
                        }
                        else if (this.vPrev > value && value >= iter.CurrentDouble && (settings.Flank & Flank.Down) == Flank.Down)
                        {
                            list.Add(new DateTime(iter.CurrentX - offsetProvider.GetOffset(iter.CurrentX)));
                        }
                        if (!double.IsNaN(iter.CurrentDouble))
                        {
                            this.vPrev = iter.CurrentDouble;
                        }
                        iter.NextPoint();
                    }
                }
            }
            // Updated even when nothing could be read, so samples from a period without a valid
            // channel are never read later.
            range.Begin = timeRef;

            return list;
        }

        public List<DateTime> AdvanceTime(AdvanceInfo[] advanceInfos)
        {
            List<DateTime> list = new List<DateTime>();

            if (info != null && info.Valid)
            {
                // Each provider has its own advance time, indexed by the channel's ProviderId.
                long timeRef = advanceInfos[info.ProviderId].AdvanceTime;

                if (range.Begin >= 0)
                {
                    range.End = timeRef;

                    IChannelDataIterator iter = info.Data.Read(ref range);
                    if (iter != null)
                    {
                        double value = settings.IsAnalog ? (settings.Value) : (0.5);

                        while (!iter.IsEob())
                        {
                            if (this.vPrev < value && value <= iter.CurrentDouble && (settings.Flank & Flank.Up) == Flank.Up)
                            {
                                list.Add(new DateTime(iter.CurrentX - offsetProvider.GetOffset(iter.CurrentX)));
                            }
                            else if (this.vPrev > value && value >= iter.CurrentDouble && (settings.Flank & Flank.Down) == Flank.Down)
                            {
                                list.Add(new DateTime(iter.CurrentX - offsetProvider.GetOffset(iter.CurrentX)));
                            }
                            if (!double.IsNaN(iter.CurrentDouble))
                            {
                                this.vPrev = iter.CurrentDouble;
                            }
                            iter.NextPoint();
                        }
                    }
                }
                // Unlike the single-time overload, the window start stays where it was while the
                // channel is missing or invalid, so that gap is read once the channel becomes
                // valid.
                range.Begin = timeRef;
            }

            return list;
        }

        public void Dispose(TwoPassProvider provider)
        {
            // Channel and edge state reset only when a channel was attached; the offset provider
            // releases its own reference first.
            this.offsetProvider.Dispose(provider);
            if (info != null)
            {
                provider.RemoveReference(info.Id);
                info = null;
                this.vPrev = Double.NaN;
                this.range = new TimeRange(-1, -1);
            }
        }

        public override string ToString()
        {
            return settings.ToString();
        }
    }
}
