using System;
using System.Globalization;

namespace qualelia.CaptureCAM.Utility
{
	/// <summary>A bit rate in bits per second that can be summed and shown with its unit.</summary>
	public class BitRateEx
	{
		private static readonly string[] units = { "bps", "kbps", "Mbps", "Gbps" };

		public BitRateEx(float bps)
		{
			Bps = bps;
		}

		public float Bps { get; private set; }

		public void Add(float bps)
		{
			Bps += bps;
		}

		public void Clear()
		{
			Bps = 0;
		}

		/// <summary>The rate as a number; with units scaled to kbps, Mbps or Gbps (1000 steps), e.g. "2.50 Mbps".</summary>
		public string ToString(bool withUnit)
		{
			if (!withUnit)
				return Bps.ToString("0", CultureInfo.CurrentCulture);
			double value = Bps;
			int unit = 0;
			while (Math.Abs(value) >= 1000 && unit < units.Length - 1)
			{
				value /= 1000;
				++unit;
			}
			return value.ToString(unit == 0 ? "0" : "0.00", CultureInfo.CurrentCulture) + " " + units[unit];
		}

		public override string ToString()
		{
			return ToString(true);
		}
	}
}
