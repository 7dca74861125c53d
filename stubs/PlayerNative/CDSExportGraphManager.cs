// Stand-in for the native export graph of the player (DirectShow graph with the MP4 muxer, C++ in the
// product). Not the product's code: it writes the exported frames' data one after another into the
// file (the compressed stream as it came from the server), which lets the export run.
using System;
using System.IO;
using qualelia.CaptureCAM.Data;

namespace qualelia.CaptureCAM
{
    internal class CDSExportGraphManager : IDisposable
    {
        private FileStream file;

        public CDSExportGraphManager(string fileName)
        {
            file = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
        }

        public int FramesWritten { get; private set; }

        public void WriteFrame(CVideoFrame frame)
        {
            file.Write(frame.Data, frame.DataOffset, frame.DataSize);
            FramesWritten++;
        }

        public void Dispose()
        {
            if (file != null)
                file.Dispose();
            file = null;
        }
    }
}
