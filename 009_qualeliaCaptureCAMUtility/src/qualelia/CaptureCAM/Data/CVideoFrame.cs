using System;
using System.Threading;

namespace qualelia.CaptureCAM.Data
{
	/// <summary>
	/// One compressed video frame: Data[DataOffset .. DataOffset + DataSize). Frames are counted
	/// references: whoever keeps a frame calls AddRef, and Release when done; a frame taken from a
	/// CVideoFramePool goes back to it when the last reference is released.
	/// </summary>
	public class CVideoFrame
	{
		private int refCount;
		private CVideoFramePool pool;

		/// <summary>A frame with one reference, held by the caller.</summary>
		public CVideoFrame(byte[] data, int dataOffset, int dataSize, FrameType type, long begin)
		{
			Data = data;
			DataOffset = dataOffset;
			DataSize = dataSize;
			Type = type;
			Begin = begin;
			refCount = 1;
		}

		internal CVideoFrame(CVideoFramePool pool, int capacity)
		{
			this.pool = pool;
			Data = new byte[capacity];
		}

		public byte[] Data { get; set; }

		public int DataOffset { get; set; }

		public int DataSize { get; set; }

		public FrameType Type { get; set; }

		/// <summary>Time of the frame in 100 ns units.</summary>
		public long Begin { get; set; }

		/// <summary>Set on the first frame after a jump in time (start, lost video, dropped frames).</summary>
		public bool TimeChanged { get; set; }

		public void AddRef()
		{
			Interlocked.Increment(ref refCount);
		}

		/// <summary>Drops one reference; the last one gives a pooled frame back to its pool.</summary>
		public void Release()
		{
			int count = Interlocked.Decrement(ref refCount);
			if (count == 0)
				pool?.Return(this);
			else if (count < 0)
				Interlocked.Exchange(ref refCount, 0);
		}

		internal void Reset()
		{
			refCount = 1;
			DataOffset = 0;
			DataSize = 0;
			Type = FrameType.I;
			Begin = 0;
			TimeChanged = false;
		}

		internal void Detach()
		{
			pool = null;
		}
	}
}
