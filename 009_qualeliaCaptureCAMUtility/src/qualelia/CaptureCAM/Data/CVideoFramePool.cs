using System.Collections.Generic;

namespace qualelia.CaptureCAM.Data
{
	/// <summary>
	/// Reuses the buffers of released frames: keeps up to frameCount + spareFrames free frames.
	/// After Close, released frames are no longer kept.
	/// </summary>
	public class CVideoFramePool
	{
		private readonly int maxFree;
		private readonly Stack<CVideoFrame> free = new Stack<CVideoFrame>();
		private readonly object freeLock = new object();
		private bool closed;

		public CVideoFramePool(int frameCount, int spareFrames)
		{
			maxFree = frameCount + spareFrames;
		}

		/// <summary>A frame with room for dataSize bytes and one reference, held by the caller.</summary>
		public CVideoFrame GetFrame(int dataSize)
		{
			CVideoFrame frame = null;
			lock (freeLock)
			{
				if (free.Count > 0)
					frame = free.Pop();
			}
			if (frame == null)
				frame = new CVideoFrame(this, dataSize);
			else if (frame.Data == null || frame.Data.Length < dataSize)
				frame.Data = new byte[dataSize];
			frame.Reset();
			return frame;
		}

		internal void Return(CVideoFrame frame)
		{
			lock (freeLock)
			{
				if (!closed && free.Count < maxFree)
				{
					free.Push(frame);
					return;
				}
			}
			frame.Detach();
		}

		public void Close()
		{
			lock (freeLock)
			{
				closed = true;
				free.Clear();
			}
		}
	}
}
