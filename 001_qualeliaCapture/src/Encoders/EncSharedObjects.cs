using System;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Threading;

namespace qualelia.Capture.Encoders
{
    /// <summary>
    /// Named memory blocks shared between a grabber process and the consumer of its frames
    /// (the shared memory block, the encoder's task buffers). A named MemoryMappedFile is seen
    /// by its own process only under Mono, so each block is a file of its name in /dev/shm
    /// (else the temp folder) that both processes map.
    /// </summary>
    public static class EncSharedFiles
    {
        public static string PathOf(string name)
        {
            return Path.Combine(Directory.Exists("/dev/shm") ? "/dev/shm" : Path.GetTempPath(), name);
        }

        /// <summary>The block of this name, made (or grown) to at least size bytes.</summary>
        public static MemoryMappedFile CreateOrOpen(string name, long size)
        {
            return Map(PathOf(name), FileMode.OpenOrCreate, size);
        }

        /// <summary>The block of this name another process made; FileNotFoundException when there is none.</summary>
        public static MemoryMappedFile OpenExisting(string name)
        {
            return Map(PathOf(name), FileMode.Open, 0);
        }

        /// <summary>Removes the block's name (processes that have it mapped keep it).</summary>
        public static void Delete(string name)
        {
            try
            {
                File.Delete(PathOf(name));
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }

        static MemoryMappedFile Map(string path, FileMode mode, long size)
        {
            FileStream file = new FileStream(path, mode, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete);
            try
            {
                if (file.Length < size)
                    file.SetLength(size);
                return MemoryMappedFile.CreateFromFile(file, null, 0, MemoryMappedFileAccess.ReadWrite, HandleInheritability.None, false);
            }
            catch
            {
                file.Dispose();
                throw;
            }
        }
    }

    /// <summary>
    /// An auto-reset event shared between processes (named events are per process under Mono):
    /// a flag in a small shared block of the event's name. Set raises the flag; WaitOne takes it,
    /// polling until it is raised or the time is up.
    /// </summary>
    public sealed unsafe class EncSharedEvent
    {
        readonly string name;
        readonly bool created;
        MemoryMappedFile file;
        MemoryMappedViewAccessor view;
        int* flag;

        EncSharedEvent(string name, bool created)
        {
            this.name = name;
            this.created = created;
            file = created ? EncSharedFiles.CreateOrOpen(name, sizeof(int)) : EncSharedFiles.OpenExisting(name);
            view = file.CreateViewAccessor(0, sizeof(int));
            byte* p = null;
            view.SafeMemoryMappedViewHandle.AcquirePointer(ref p);
            flag = (int*)p;
            if (created)
                Interlocked.Exchange(ref *flag, 0);
        }

        /// <summary>Makes the event (not set); Close removes its name.</summary>
        public static EncSharedEvent Create(string name)
        {
            return new EncSharedEvent(name, true);
        }

        /// <summary>The event another process made; FileNotFoundException when there is none.</summary>
        public static EncSharedEvent OpenExisting(string name)
        {
            return new EncSharedEvent(name, false);
        }

        public void Set()
        {
            Interlocked.Exchange(ref *flag, 1);
        }

        public bool WaitOne(int millisecondsTimeout)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (Interlocked.CompareExchange(ref *flag, 0, 1) != 1)
            {
                if (watch.ElapsedMilliseconds >= millisecondsTimeout)
                    return false;
                Thread.Sleep(1);
            }
            return true;
        }

        public void Close()
        {
            if (view == null)
                return;
            flag = null;
            view.SafeMemoryMappedViewHandle.ReleasePointer();
            view.Dispose();
            view = null;
            file.Dispose();
            file = null;
            if (created)
                EncSharedFiles.Delete(name);
        }
    }
}
