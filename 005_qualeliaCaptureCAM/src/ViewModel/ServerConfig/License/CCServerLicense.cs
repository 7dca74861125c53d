/*
 * Bindable view model for one server license tier, holding its licensed frame rate and live stream
 * count plus the current fps and stream usage reported later. Each property setter raises
 * PropertyChanged only when the value changes, and the rate and stream setters also raise the
 * change for their formatted description. Instances are ordered and matched by FrameRate alone,
 * which is how the owning CCLicense's ServerLicenses list finds the entry to mark as checked.
 * UpdateLicense and Clear set a one-shot flag that makes the next Equals call report a difference.
 */
using System;
using System.Linq;
using System.Reflection;
using qualelia.CaptureCAM.Controls.Converters;
using qualelia.CaptureCAM.Controls.General;
using qualelia.CaptureCAM.Properties;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.License
{
	[Obfuscation]
	public class CCServerLicense : BaseBindingObject, IComparable<CCServerLicense>, ICheckedListboxItem, IDisposable
	{
		bool bChanged = false;
		const int GigeAdditionalFrameRate = 0;

		/// <summary>
		/// The GiGE extra frame rate is applied only to tiers licensed below this many fps.
		/// </summary>
		const int GigeAdditionalFrameRateTreshold = 960;

		private int licensedFps = 0;
		private CCLicense license;

		#region Live status Variables
		public const string CurrFpsPropName = nameof(CurrFps);
		private int _currFps;
		public int CurrFps
		{
			get { return _currFps; }
			private set
			{
				if (_currFps != value)
				{
					_currFps = value;
					RaisePropertyChanged(CurrFpsPropName);
				}
			}
		}

		public const string FrameRatePropName = nameof(FrameRate);
		private int _frameRate;
		public int FrameRate
		{
			get { return _frameRate; }
			private set
			{
				if (_frameRate != value)
				{
					_frameRate = value;
					RaisePropertyChanged(FrameRatePropName);
					RaisePropertyChanged(FrameRateDescriptionPropName);
				}
			}
		}
		public const string FrameRateDescriptionPropName = nameof(FrameRateDescription);
		public string FrameRateDescription
		{
			get { return string.Format(Resources.License_Server_Fps, FrameRate); }
		}

		public const string NamePropName = nameof(Name);
		private string _name;
		public string Name
		{
			get { return _name; }
			private set
			{
				if (_name != value)
				{
					_name = value;
					RaisePropertyChanged(NamePropName);
				}
			}
		}
		
		public const string CurrStreamsPropName = nameof(CurrStreams);
		private int _currStreams;
		public int CurrStreams
		{
			get { return _currStreams; }
			private set
			{
				if (_currStreams != value)
				{
					_currStreams = value;
					RaisePropertyChanged(CurrStreamsPropName);
				}
			}
		}

		public const string LiveStreamsPropName = nameof(LiveStreams);
		private int _liveStreams;
		[System.ComponentModel.TypeConverter(typeof(LiveStreamMinorTickCountConverter))]
		public int LiveStreams
		{
			get { return _liveStreams; }
			private set
			{
				if (_liveStreams != value)
				{
					_liveStreams = value;
					RaisePropertyChanged(LiveStreamsPropName);
					RaisePropertyChanged(LiveStreamsDescriptionPropName);
				}
			}
		}

		public const string LiveStreamsDescriptionPropName = nameof(LiveStreamsDescription);
		public string LiveStreamsDescription
		{
			get { return string.Format(Resources.License_Server_Stream, LiveStreams); }
		}

		#endregion

		public int GigeExtraFps { get; private set; }

		public CCServerLicense(int maxFPS, int maxStreams, CCLicense ccLicense)
		{
			UpdateLicense(maxFPS, maxStreams, ccLicense);
		}

		public static CCServerLicense Empty
		{
			// Each read builds a new instance named as no license, with no CCLicense, so
			// GetCheckedIndices on it returns null.
			get { return new CCServerLicense(); }
		}

		private CCServerLicense()
		{
			Name = Resources.License_Server_None;
		}

		public void UpdateLicense(int maxFPS, int maxStreams, CCLicense ccLicense)
		{
			license = ccLicense;
			FrameRate = maxFPS;
			licensedFps = maxFPS;
			// Any GiGE extra is reset here, so UpdateFramerate must be called again afterwards to
			// reapply it; Name uses the licensed fps, not FrameRate.
			GigeExtraFps = 0;
			Name = string.Format(Resources.License_Server_Capture, maxFPS);
			LiveStreams = maxStreams;
			bChanged = true;
		}

		public void UpdateCurrFps(int fps)
		{
			CurrFps = fps;
		}

		public void UpdateCurrStreams(int streams)
		{
			CurrStreams = streams;
		}

		public void UpdateFramerate(bool isGigeLicensed)
		{
			// Example: a licensed 480 fps tier with GiGE gets FrameRate 480 plus
			// GigeAdditionalFrameRate; at 960 fps or more, or without GiGE, FrameRate equals
			// licensedFps.
			GigeExtraFps = (isGigeLicensed && licensedFps < GigeAdditionalFrameRateTreshold) ? GigeAdditionalFrameRate : 0;
			FrameRate = licensedFps + GigeExtraFps;
		}

		public void Clear()
		{
			CurrFps = 0;
			FrameRate = 0;
			GigeExtraFps = 0;
			licensedFps = 0;
			CurrStreams = 0;
			LiveStreams = 0;
			Name = Resources.License_Server_None;
			bChanged = true;
		}

		public int CompareTo(CCServerLicense other)
		{
			if (other == null)
			{
				// A null other sorts after this instance.
				return -1;
			}
			return FrameRate.CompareTo(other.FrameRate);
		}

		public bool Equals(ICheckedListboxItem other)
		{
			// Consumes the flag: the first call after UpdateLicense or Clear returns false
			// whatever other is, and later calls compare FrameRate.
			if (bChanged)
			{
				bChanged = false;
				return false;
			}
			return CompareTo(other as CCServerLicense) == 0;
		}

		public int[] GetCheckedIndices()
		{
			if (license == null)
			{
				return null;
			}
			int index = -1;
			// Finds the first license in the list with the same FrameRate, which need not be this
			// object, and returns null when none matches.
			for (int i = 0; i < license.ServerLicenses.Count; i++)
			{
				if (license.ServerLicenses[i].CompareTo(this) == 0)
				{
					index = i;
					break;
				}
			}

			if (index < 0 || index >= license.ServerLicenses.Count)
				return null;
			return new int[] { index };
		}

		public bool AllowEdit { get { return false; } }

		public bool IsChecked { get; set; }

		public void Dispose()
		{
			license = null;
		}
	}
}
