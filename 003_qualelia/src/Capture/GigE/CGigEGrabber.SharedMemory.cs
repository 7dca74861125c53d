/*
 * Links a grabber to the shared memory block and the request/reply events of its communication id,
 * guarded by an atomic state in nCommState. InitSharedResources opens the block, maps a view and
 * pins a pointer to it, then opens both events. On failure it undoes what was opened through
 * UnmapViewOfFile and CloseHandle, which act on the fields rather than on their arguments.
 * GetGigEStats reports the grabber's identity and encoder counters.
 */
using System;
using System.IO.MemoryMappedFiles;
using System.Threading;
using qualelia.Capture.Encoders;
using qualelia.Logging;

namespace qualelia.Capture.GigE
{
    public abstract partial class CGigEGrabber
    {
        MemoryMappedFile sharedMemoryFile;
        MemoryMappedViewAccessor sharedMemoryView;

        /// <summary>
        /// Opens the shared memory block and the request/reply events that the consumer of this
        /// grabber's communication id created. Only from Undefined; a link already running counts
        /// as success. On failure validationError says why and nothing stays open.
        /// </summary>
        protected unsafe bool InitSharedResources()
        {
            // Only the caller that finds Undefined moves the state to Initializing; the returned
            // previous value tells every other caller what the link was doing.
            CommStates prev = (CommStates)Interlocked.CompareExchange(ref nCommState, (int)CommStates.Initializing, (int)CommStates.Undefined);
            if (prev == CommStates.Running || prev == CommStates.Busy)
                return true;
            // Any other state, such as Initializing, is refused rather than waited for.
            if (prev != CommStates.Undefined)
            {
                validationError = string.Format("Shared memory of communication id {0} is being set up or torn down", commId);
                return false;
            }
            // The event stays reset for as long as this attempt runs and is set again in finally,
            // whatever the outcome.
            evInitSharedResources.Reset();
            bool success = false;
            try
            {
                // The block and both events are looked up by names built from commId, so both
                // sides must use the same id.
                sharedMemoryFile = EncSharedFiles.OpenExisting(EncSharedMemoryNames.Memory(commId));
                sharedMemoryView = sharedMemoryFile.CreateViewAccessor(0, EncSharedMemoryNames.Size);
                byte* p = null;
                // AcquirePointer adds a reference to the view's handle; it is paired with
                // ReleasePointer in UnmapViewOfFile, which must run before the view is disposed.
                sharedMemoryView.SafeMemoryMappedViewHandle.AcquirePointer(ref p);
                pSharedMemory = (ENC_SHARED_MEMORY*)p;
                sharedMemoryHandle = (void*)1;
                requestEvent = EncSharedEvent.OpenExisting(EncSharedMemoryNames.RequestEvent(commId));
                replyEvent = EncSharedEvent.OpenExisting(EncSharedMemoryNames.ReplyEvent(commId));
                success = true;
            }
            catch (Exception e)
            {
                validationError = string.Format("Could not open the shared memory of communication id {0}: {1}", commId, e.Message);
                qualeliaLogger.Log(Level.Exception, validationError);
            }
            finally
            {
                // The cleanup releases the events, then the view, then the file, each only when
                // its field is non-null.
                if (!success)
                {
                    if (requestEvent != null) { requestEvent.Close(); requestEvent = null; }
                    if (replyEvent != null) { replyEvent.Close(); replyEvent = null; }
                    if (pSharedMemory != null) { UnmapViewOfFile(pSharedMemory); pSharedMemory = null; }
                    if (sharedMemoryHandle != null) { CloseHandle(sharedMemoryHandle); sharedMemoryHandle = null; }
                }
                // A failure returns the state to Undefined, so a later call can try again from the
                // start.
                Interlocked.Exchange(ref nCommState, (int)(success ? CommStates.Running : CommStates.Undefined));
                evInitSharedResources.Set();
            }
            return success;
        }

        /// <summary>Releases the view of the shared memory block.</summary>
        private unsafe bool UnmapViewOfFile(void* lpBaseAddress)
        {
            // The field is cleared before the release, so a second call finds null and returns
            // false without touching the view again.
            MemoryMappedViewAccessor view = sharedMemoryView;
            sharedMemoryView = null;
            if (view == null)
                return false;
            view.SafeMemoryMappedViewHandle.ReleasePointer();
            view.Dispose();
            return true;
        }

        /// <summary>Closes the shared memory block.</summary>
        private unsafe bool CloseHandle(void* hObject)
        {
            MemoryMappedFile file = sharedMemoryFile;
            sharedMemoryFile = null;
            if (file == null)
                return false;
            file.Dispose();
            return true;
        }

        /// <summary>
        /// Identity and encoder counters of this grabber; the SDK grabbers add their grab counters.
        /// </summary>
        public virtual GigEStats GetGigEStats()
        {
            GigEStats stats = new GigEStats();
            stats.CaptureCamName = captureCamName;
            stats.CameraModel = camModel;
            stats.CameraVendor = camVendor;
            stats.CameraUsername = camName;
            stats.IPAddress = camIPStr;
            stats.MACAddress = camMACStr;
            stats.NetworkAdapter = NICName;
            stats.HasError = HasError;
            stats.EncFrames = EncFrames;
            stats.EncRejectedFrames = EncRejectedFrames;
            stats.EncBytes = EncBytes;
            return stats;
        }
    }
}
