/*
 * Wraps one CCSegment as a bindable row with hex file numbers, local times with milliseconds and a
 * segment type, and compares itself with raw segments so CameraStatusOverview can match rows to
 * fresh data.
 */
using qualelia.CaptureCAM.Utility;
using System;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.CameraOverview
{
	[System.Reflection.Obfuscation]
	public class CameraStatusVideoSegment : BaseBindingObject, IComparable<CCSegment>
	{
		[System.Reflection.Obfuscation]
		public int BeginFile { get; set; }
		[System.Reflection.Obfuscation]
		public int EndFile { get; set; }

		[System.Reflection.Obfuscation]
		public string Files { get { return String.Format("{0:X8}\r\n{1:X8}", BeginFile, EndFile); } }
		[System.Reflection.Obfuscation]
		public long StartTime { get; set; }
		[System.Reflection.Obfuscation]
		public long EndTime { get; set; }

		[System.Reflection.Obfuscation]
		public string StartTimeText
		{
			get
			{
				// A zero time shows the free-segment text. Otherwise the milliseconds are taken
				// from the ticks; for example, 1,234,567,890 / 10,000 = 123,456, and 123,456 %
				// 1000 gives ".456".
				return StartTime != 0 ?
					String.Format("{0}.{1:000}", CCTimeConverter.ConvertToLocal(StartTime), (StartTime / TimeSpan.TicksPerMillisecond) % 1000) :
					Properties.Resources.CameraStatus_SegmentFree;
			}
		}

		[System.Reflection.Obfuscation]
		public string EndTimeText
		{
			get
			{
				return EndTime != 0 ?
					String.Format("{0}.{1:000}", CCTimeConverter.ConvertToLocal(EndTime), (EndTime / TimeSpan.TicksPerMillisecond) % 1000) :
					Properties.Resources.CameraStatus_SegmentFree;
			}
		}

		[System.Reflection.Obfuscation]
		public CameraVideoSegmentsCounter.SegmentType SegmentType { get { return _segmentType; } }
		private CameraVideoSegmentsCounter.SegmentType _segmentType = CameraVideoSegmentsCounter.SegmentType.EnumEnd;


		public CameraStatusVideoSegment(CCSegment segment)
		{
			InitSegment(segment);
		}

		private void InitSegment(CCSegment segment)
		{
			if (null == segment)
				return;
			BeginFile = segment.BeginFile;
			EndFile = segment.EndFile;
			StartTime = segment.Begin;
			EndTime = segment.End;
			// Priority is Locked, then Protected, then Used as continuous, else free. A null
			// segment leaves the type at EnumEnd.
			if (segment.Locked)
				_segmentType = CameraVideoSegmentsCounter.SegmentType.Locked;
			else if (segment.Protected)
				_segmentType = CameraVideoSegmentsCounter.SegmentType.Protected;
			else if (segment.Used)
				_segmentType = CameraVideoSegmentsCounter.SegmentType.Continuous;
			else
				_segmentType = CameraVideoSegmentsCounter.SegmentType.Free;
		}

		/// <summary>
		/// Orders by begin file, end file, start time and end time. A null counts as smaller, and 0
		/// means the row matches that segment.
		/// </summary>
		public int CompareTo(CCSegment other)
		{
			if (null == other)
				return 1;
			int i = 0;
			if ((i = BeginFile.CompareTo(other.BeginFile)) != 0)
				return i;
			if ((i = EndFile.CompareTo(other.EndFile)) != 0)
				return i;
			if ((i = StartTime.CompareTo(other.Begin)) != 0)
				return i;
			if ((i = EndTime.CompareTo(other.End)) != 0)
				return i;
			return 0;
		}
	}
}
