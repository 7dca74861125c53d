/*
 * Forwards encoder callbacks (buffer mapping, unmapping and encoded frames) by writing a message
 * into a shared memory block, signalling a request event and briefly waiting for a reply event. An
 * integer state, changed only through Interlocked, decides who may touch the shared block. A
 * callback writes only after it moves the state from Running to Busy. Teardown moves the state to
 * Deinitializing, cancels any pending wait, then frees the events, the view and the mapping
 * handle. Derived grabbers supply Start, Stop and Available, and Dispose releases the shared
 * resources, the events and the encoder.
 */
using System;
using System.Threading;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using qualelia.CaptureCAM.Utility;
using qualelia.Logging;
using qualelia.CaptureCAM;
using qualelia.Capture.Encoders;

namespace qualelia.Capture.GigE
{
	public abstract partial class CGigEGrabber : IRemoteEncOutputDevice, IDisposable
	{
		/// <summary>
		/// All three events start signalled so a teardown that runs before any initialization or
		/// callback does not block on them. The state starts Undefined, which teardown treats as
		/// nothing to free.
		/// </summary>
		public CGigEGrabber()
		{
			runningConfig = new CGigECamSourceConfig();
			HasError = false;
			validationError = String.Empty;
			nCommState = (int)CommStates.Undefined;
			evFreeSharedResources = new ManualResetEvent(true);
			evInitSharedResources = new ManualResetEvent(true);
			evBusySharedResources = new ManualResetEvent(true);
			ctsBusySharedResources = new CancellationTokenSource();
			encoder = null;
		}

		public abstract bool Start(ref string errorMsg);
		public abstract void Stop();

		public virtual bool Available
		{
			get { return false; }
		}


		public bool HasError;
		public string NICName;

		public uint EncRejectedFrames;
		public uint EncFrames;
		public uint EncBytes;

		#region Encoder communication region


		/// <summary>
		/// Does nothing unless the state is Running. Otherwise it claims Busy, writes a MAP_BUFFER
		/// message with index and size after the 8-byte header, and blocks in SignalAndWait. The
		/// busy event stays reset meanwhile so teardown can wait for the write to end.
		/// </summary>
		public virtual void MapBuffer(Int32 taskIndex, int nSize)
		{
			if (Interlocked.CompareExchange(ref nCommState, (int)CommStates.Busy, (int)CommStates.Running) == (int)CommStates.Running)
			{
				evBusySharedResources.Reset();
				try
				{
					// A same-value exchange only reads the state atomically. If teardown has
					// replaced Busy in the meantime, nothing is written, and the finally still
					// sets the busy event to release the waiting teardown.
					if (Interlocked.CompareExchange(ref nCommState, (int)CommStates.Busy, (int)CommStates.Busy) != (int)CommStates.Busy)
						return;
					unsafe
					{
						((ENC_SHARED_MEMORY*)pSharedMemory)->messageId = (int)MessageId.MAP_BUFFER;
						BufferInfo* bufferInfo = (BufferInfo*)((byte*)pSharedMemory + 8);
						bufferInfo->bufferIndex = taskIndex;
						bufferInfo->bufferSize = (Int32)nSize;
					}
					SignalAndWait();
				}
				finally
				{
					// Restores Running only if the state is still Busy, so a Deinitializing state
					// set by teardown is not overwritten.
					Interlocked.CompareExchange(ref nCommState, (int)CommStates.Running, (int)CommStates.Busy);
					evBusySharedResources.Set();
				}
			}
		}

		/// <summary>
		/// Same claim-write-signal sequence as MapBuffer, sending UNMAP_BUFFER with the index and a
		/// size of zero.
		/// </summary>
		public virtual void UnmapBuffer(Int32 taskIndex)
		{
			if (Interlocked.CompareExchange(ref nCommState, (int)CommStates.Busy, (int)CommStates.Running) == (int)CommStates.Running)
			{
				evBusySharedResources.Reset();
				try
				{
					if (Interlocked.CompareExchange(ref nCommState, (int)CommStates.Busy, (int)CommStates.Busy) != (int)CommStates.Busy)
						return;
					unsafe
					{
						((ENC_SHARED_MEMORY*)pSharedMemory)->messageId = (int)MessageId.UNMAP_BUFFER;
						BufferInfo* bufferInfo = (BufferInfo*)((byte*)pSharedMemory + 8);
						bufferInfo->bufferIndex = taskIndex;
						bufferInfo->bufferSize = (Int32)0;
					}
					SignalAndWait();
				}
				finally
				{
					Interlocked.CompareExchange(ref nCommState, (int)CommStates.Running, (int)CommStates.Busy);
					evBusySharedResources.Set();
				}
			}
		}

		/// <summary>
		/// Counts the frame and its bytes only while the link is Running, then sends ENCODED_FRAME
		/// under the same Busy protocol as MapBuffer. The unsigned timestamp is reinterpreted as a
		/// signed 64-bit value.
		/// </summary>
		public virtual void OnEncodedFrame(Int32 taskIndex, UInt64 timeStamp, Int32 frameSize, [MarshalAs(UnmanagedType.I1)] Boolean bKeyFrame)
		{
			if (Interlocked.CompareExchange(ref nCommState, (int)CommStates.Busy, (int)CommStates.Running) == (int)CommStates.Running)
			{
				evBusySharedResources.Reset();
				try
				{
					if (Interlocked.CompareExchange(ref nCommState, (int)CommStates.Busy, (int)CommStates.Busy) != (int)CommStates.Busy)
						return;
					EncFrames++;
					EncBytes += (uint)frameSize;
					unsafe
					{
						((ENC_SHARED_MEMORY*)pSharedMemory)->messageId = (int)MessageId.ENCODED_FRAME;
						EncodedFrameInfo* encodedFrameInfo = (EncodedFrameInfo*)((byte*)pSharedMemory + 8);
						encodedFrameInfo->bufferIndex = taskIndex;
						encodedFrameInfo->timeStamp = (Int64)timeStamp;
						encodedFrameInfo->frameSize = (Int32)frameSize;
						encodedFrameInfo->bKeyFrame = bKeyFrame;
					}
					SignalAndWait();
				}
				finally
				{
					Interlocked.CompareExchange(ref nCommState, (int)CommStates.Running, (int)CommStates.Busy);
					evBusySharedResources.Set();
				}
			}
		}

		public virtual void OnEncoderWarning(String message)
		{
			qualeliaLogger.Log(Level.Warning, message);
		}

		public virtual void OnEncoderError(String message)
		{
			qualeliaLogger.Log(Level.Exception, message);
		}

		public virtual void OnEncoderLost()
		{
			qualeliaLogger.Log(Level.Exception, Localizer.GetString("GigE_Error_EncoderLost"));
		}
		#endregion

		public virtual Int32 CommunicationID
		{
			get { return commId; }
			set { commId = value; }
		}

		public string ValidationError
		{
			get { return validationError; }
		}

		public string MAC
		{
			get { return camMACStr; }
		}

		/// <summary>
		/// The first caller to swap in Deinitializing does the work. A caller that finds
		/// Deinitializing already set only waits up to two minutes on evFreeSharedResources and
		/// returns.
		/// </summary>
		protected unsafe void DeinitSharedResources()
		{
			CommStates prevCommState = (CommStates)Interlocked.Exchange(ref nCommState, (int)CommStates.Deinitializing);
			if (prevCommState == CommStates.Deinitializing) // last deinit just waits
			{
				evFreeSharedResources.WaitOne(120000);
				return;
			}
			else if (prevCommState == CommStates.Initializing)
				evInitSharedResources.WaitOne(10000);
			else if (prevCommState == CommStates.Busy)
			{
				// Cancelling makes SignalAndWait stop at its next 100 ms check instead of running
				// its full wait. A timed-out wait here does not stop teardown.
				ctsBusySharedResources.Cancel();
				evBusySharedResources.WaitOne(10000);
			}
			try
			{
				evFreeSharedResources.Reset();

				// Undefined means nothing was set up. The return still passes through the finally,
				// which restores Undefined and signals evFreeSharedResources.
				if (prevCommState == CommStates.Undefined) // no resources, no deinit
					return;
				if (requestEvent != null)
				{
					requestEvent.Close();
					requestEvent = null;
				}
				if (replyEvent != null)
				{
					replyEvent.Close();
					replyEvent = null;
				}
				if (pSharedMemory != null)
				{
					UnmapViewOfFile(pSharedMemory);
					pSharedMemory = null;
				}
				if (sharedMemoryHandle != null)
				{
					CloseHandle(sharedMemoryHandle);
					sharedMemoryHandle = null;
				}
			}
			finally
			{
				// Always ends Undefined with a fresh cancellation source, because a cancelled
				// source cannot be reset and later waits need an uncancelled one.
				Interlocked.Exchange(ref nCommState, (int)CommStates.Undefined);

				evFreeSharedResources.Set();
				if (ctsBusySharedResources != null)
					ctsBusySharedResources.Dispose();
				ctsBusySharedResources = new CancellationTokenSource();
			}

		}

		/// <summary>
		/// The field is cleared before the encoder is handed to the encoder manager, so this object
		/// no longer reaches it through encoder.
		/// </summary>
		protected void DeleteEncoder()
		{
			CEncoder enc = encoder;
			this.encoder = null;
			CEncoderManager.Instance.DeleteEncoder(enc);
		}

		public virtual void ResetGigEStats()
		{
			EncRejectedFrames = 0;
			EncBytes = 0;
			EncFrames = 0;
		}

		
		/// <summary>
		/// Waits in 100 ms slices: one initial wait plus up to 50 more, about 5.1 seconds in all,
		/// and stops early on cancellation. The caller is not told whether a reply arrived.
		/// </summary>
		private void SignalAndWait()
		{
			requestEvent.Set();
			int i = 50;
			if (!replyEvent.WaitOne(100))
				while (!ctsBusySharedResources.IsCancellationRequested && i-- != 0)
					if (replyEvent.WaitOne(100))
						break;
		}

		/// <summary>
		/// Teardown runs first because it still uses the events and the cancellation source that
		/// are disposed after it.
		/// </summary>
		private void ReleaseResources()
		{
			DeinitSharedResources();
			ManualResetEvent mre1 = evFreeSharedResources;
			if (mre1 != null)
			{
				mre1.Dispose();
				evFreeSharedResources = null;
			}
			ManualResetEvent mre2 = evInitSharedResources;
			if (mre2 != null)
			{
				mre2.Dispose();
				evInitSharedResources = null;
			}
			ManualResetEvent mre3 = evBusySharedResources;
			if (mre3 != null)
			{
				mre3.Dispose();
				evBusySharedResources = null;
			}
			CancellationTokenSource cts = ctsBusySharedResources;
			if (cts != null)
			{
				cts.Dispose();
				ctsBusySharedResources = null;
			}
			DeleteEncoder();
		}


		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				ReleaseResources();
			}
		}


		public void Dispose()
		{
			this.Dispose(true);
			System.GC.SuppressFinalize(this);
		}



		protected CGigECamSourceConfig runningConfig;

		protected String camVendor;
		protected String camModel;
		protected String camName;

		private Int32 commId;


        protected String camIPStr;
        protected String camMACStr;

        protected String captureCamName;

		protected String validationError;

		protected CEncoder encoder;
		protected Int32 inputImageSize;

		/// <summary>
		/// Holds a CommStates value as an int so Interlocked can change it atomically.
		/// </summary>
		private Int32 nCommState;
		private ManualResetEvent evFreeSharedResources;
		private ManualResetEvent evInitSharedResources;
		private ManualResetEvent evBusySharedResources;
		private CancellationTokenSource ctsBusySharedResources;
		private EncSharedEvent requestEvent;
		private EncSharedEvent replyEvent;
		unsafe private void* sharedMemoryHandle;
		/// <summary>
		/// The messageId sits at the start of the block, and each message's payload struct is
		/// written at byte offset 8.
		/// </summary>
		unsafe private ENC_SHARED_MEMORY* pSharedMemory;
	}
}
