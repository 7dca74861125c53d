/*
 * Keeps a running sum of the byte counts added within the last period, each stamped with the
 * stopwatch time, so the rate is that sum times eight over the period's length. Add and the
 * BitrateEx getter both drop expired samples under one lock before they use the sum.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.Net
{
	/// <summary>Bit rate of the bytes added over a sliding window of time.</summary>
	public class BitrateCalculator
	{
		private readonly TimeSpan period;
		private readonly Stopwatch clock = Stopwatch.StartNew();
		private readonly Queue<KeyValuePair<TimeSpan, long>> samples = new Queue<KeyValuePair<TimeSpan, long>>();
		private readonly object samplesLock = new object();
		private long bytesInPeriod;

		public BitrateCalculator(TimeSpan period)
		{
			if (period <= TimeSpan.Zero)
				throw new ArgumentOutOfRangeException("period");
			this.period = period;
		}

		/// <summary>Counts bytes sent or received now.</summary>
		public void Add(int bytes)
		{
			lock (samplesLock)
			{
				TimeSpan now = clock.Elapsed;
				samples.Enqueue(new KeyValuePair<TimeSpan, long>(now, bytes));
				bytesInPeriod += bytes;
				RemoveOld(now);
			}
		}

		/// <summary>The bit rate over the last period.</summary>
		public BitRateEx BitrateEx
		{
			get
			{
				lock (samplesLock)
				{
					RemoveOld(clock.Elapsed);
					// The sum is divided by the whole period even when the samples cover less of
					// it: 1000 bytes in a 2 s period give 1000 * 8 / 2 = 4000 bits per second.
					return new BitRateEx((float)(bytesInPeriod * 8 / period.TotalSeconds));
				}
			}
		}

		private void RemoveOld(TimeSpan now)
		{
			while (samples.Count > 0 && now - samples.Peek().Key > period)
				bytesInPeriod -= samples.Dequeue().Value;
		}
	}
}
