using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;

namespace qualelia.Capture.Encoders
{
    /// <summary>
    /// Names of the buffers an encoder hands its frames in to a remote consumer
    /// (IRemoteEncOutputDevice): one named memory block per task index of the consumer's
    /// communication id.
    /// </summary>
    public static class EncSharedBuffers
    {
        public const string NameFormat = "qualeliaEncBuffer_{0}_{1}";

        public static string BufferName(int commId, int taskIndex)
        {
            return string.Format(NameFormat, commId, taskIndex);
        }
    }

    /// <summary>
    /// The output side of the encoders' native halves (local and shared memory encoder objects):
    /// hands each encoded frame to the output device, by pointer to a local consumer, or through
    /// named task buffers (mapped, written, announced) to a remote one.
    /// </summary>
    internal sealed class EncodedFrameSink
    {
        const int TaskCount = 4;
        readonly IEncOutputDevice device;
        readonly bool local;
        readonly Dictionary<int, MemoryMappedFile> taskBuffers = new Dictionary<int, MemoryMappedFile>();
        readonly Dictionary<int, int> taskSizes = new Dictionary<int, int>();
        int nextTask;

        public EncodedFrameSink(IEncOutputDevice device, bool local)
        {
            this.device = device;
            this.local = local;
        }

        public unsafe void OnFrame(byte[] data, ulong timeStamp, bool keyFrame)
        {
            if (local)
            {
                ILocalEncOutputDevice lout = device as ILocalEncOutputDevice;
                fixed (byte* p = data)
                    lout.OnEncodedFrame(p, timeStamp, data.Length, keyFrame);
                return;
            }
            IRemoteEncOutputDevice rout = device as IRemoteEncOutputDevice;
            if (rout == null)
                return;
            int task = nextTask;
            nextTask = (nextTask + 1) % TaskCount;
            int size;
            if (!taskSizes.TryGetValue(task, out size) || size < data.Length)
            {
                if (taskBuffers.ContainsKey(task))
                {
                    rout.UnmapBuffer(task);
                    taskBuffers[task].Dispose();
                }
                size = Math.Max(data.Length, 64 * 1024);
                taskBuffers[task] = EncSharedFiles.CreateOrOpen(EncSharedBuffers.BufferName(rout.CommunicationID, task), size);
                taskSizes[task] = size;
                rout.MapBuffer(task, size);
            }
            using (var view = taskBuffers[task].CreateViewAccessor(0, data.Length))
                view.WriteArray(0, data, 0, data.Length);
            rout.OnEncodedFrame(task, timeStamp, data.Length, keyFrame);
        }

        public void Close()
        {
            IRemoteEncOutputDevice rout = device as IRemoteEncOutputDevice;
            foreach (var kv in taskBuffers)
            {
                if (rout != null)
                    rout.UnmapBuffer(kv.Key);
                kv.Value.Dispose();
                if (rout != null)
                    EncSharedFiles.Delete(EncSharedBuffers.BufferName(rout.CommunicationID, kv.Key));
            }
            taskBuffers.Clear();
            taskSizes.Clear();
        }
    }

    /// <summary>
    /// Allocation of the native halves' objects (operator new/delete of the encoder glue).
    /// </summary>
    internal static unsafe class NativeHeap
    {
        public static void* Alloc(uint size)
        {
            IntPtr p = System.Runtime.InteropServices.Marshal.AllocHGlobal((int)size);
            byte* b = (byte*)p;
            for (uint i = 0; i < size; i++) b[i] = 0;
            return b;
        }

        public static void Free(void* p)
        {
            if (p != null)
                System.Runtime.InteropServices.Marshal.FreeHGlobal((IntPtr)p);
        }

        public static IntPtr Pin(object o)
        {
            return System.Runtime.InteropServices.GCHandle.ToIntPtr(System.Runtime.InteropServices.GCHandle.Alloc(o));
        }

        public static T Get<T>(IntPtr h) where T : class
        {
            return h == IntPtr.Zero ? null : (T)System.Runtime.InteropServices.GCHandle.FromIntPtr(h).Target;
        }

        public static void Unpin(ref IntPtr h)
        {
            if (h != IntPtr.Zero)
            {
                System.Runtime.InteropServices.GCHandle.FromIntPtr(h).Free();
                h = IntPtr.Zero;
            }
        }
    }
}
