// TEMPORARY placeholders (to be deleted): qualelia.CaptureCAM.Data frames (009, branch c-010rtsp) that the
// player needs, until they land on main. Only the members the player calls.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Threading;

namespace qualelia.CaptureCAM.Data
{
	public enum FrameType
	{
		I = 0,
		P = 1,
		B = 2,
		KeyFrame = I
	}

	public class CVideoFrame
	{
		private int refCount;
		private CVideoFramePool pool;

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
			refCount = 1;
		}

		public byte[] Data { get; set; }
		public int DataOffset { get; set; }
		public int DataSize { get; set; }
		public FrameType Type { get; set; }
		public long Begin { get; set; }
		public bool TimeChanged { get; set; }

		public void AddRef()
		{
			Interlocked.Increment(ref refCount);
		}

		public void Release()
		{
			Interlocked.Decrement(ref refCount);
		}
	}

	public class CVideoFramePool
	{
		public CVideoFramePool(int frameCount, int spareFrames)
		{
		}

		public CVideoFrame GetFrame(int dataSize)
		{
			return new CVideoFrame(this, dataSize);
		}

		public void Close()
		{
		}
	}
}

