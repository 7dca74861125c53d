using System;

namespace qualelia.CaptureCAM.NoRecordsFrames
{
    /// <summary>
    /// Owns the native Data buffer; Dispose releases it through GlobalFunctions.jld and nulls the pointer
    /// so a second Dispose does nothing.
    /// </summary>
    class NoRecordsFrameInfo : IDisposable
    {
        public int DataSize = 0;
        public long BeginTime = 0;
        public long EndTime = 0;
        public Data.FrameType FrameType;
        public bool TimeChanged;
        public bool KeyFrame;
        public int FrameIndex;
        public unsafe byte* Data = null;
        
        /// <summary>
        /// Data starts null, so disposing an instance that never got a buffer is a no-op.
        /// </summary>
        public unsafe NoRecordsFrameInfo()
        {
        }

		#region IDisposable Members

		private unsafe void ReleaseUnmanagedResources()
		{
            // Nulled after release so the same pointer is never handed to jld twice.
            if (Data != null)
            {
                GlobalFunctions.jld(Data);
                Data = null;
            }
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				ReleaseUnmanagedResources();
			}
		}
        public void Dispose() 
        {
            Dispose(true);
            // tell the GC not to bother to call the Finalize
            // method since all resources have been disposed already
            GC.SuppressFinalize(this);
        }
		#endregion
	}
}
