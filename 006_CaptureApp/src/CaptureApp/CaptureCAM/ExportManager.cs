/*
 * Exports a time range of the player's camera on a background thread. Export checks its arguments
 * and state, copies the player's server, source and login, and starts Run. Run opens its own
 * streaming client and a replay sink in export mode, seeks to begin, writes the frames from begin
 * to end into the export graph and reports each one. A watchdog timer wakes the frame wait on
 * cancel, disconnect or a drained end of stream. Cleanup, deletion of a failed file and the
 * Finished callback follow in that order; Dispose sets the cancel flag and waits for the thread.
 */
using System;
using System.IO;
using System.Threading;
using qualelia.CaptureCAM.Data;
using qualelia.CaptureCAM.Streaming;
using qualelia.CaptureCAM.Utility;

namespace qualelia.CaptureCAM
{
    namespace PlayerComponents
    {
        /// <summary>
        /// Exports a time range of the player's camera to a file: its own replay stream in export
        /// mode from begin, frames written until end, progress and the end reported to the caller.
        /// A failed export deletes its file.
        /// </summary>
        public class ExportManager : IDisposable
        {
            private readonly CCPlayer player;
            private Thread exportThread;
            /// <summary>
            /// Both flags are volatile because the caller's thread writes them and the export
            /// thread and the watchdog timer read them, or the other way round.
            /// </summary>
            private volatile bool bCancel;
            private volatile bool bExporting;
            private EventHandler exportFileDeleted;

            public ExportManager(CCPlayer player)
            {
                this.player = player;
            }

            public event EventHandler ExportFileDeleted
            {
                add { exportFileDeleted += value; }
                remove { exportFileDeleted -= value; }
            }

            public bool IsExporting
            {
                get { return bExporting; }
            }

            public bool Export(String destinationFileName, long begin, long end, ICCExportProgress callback)
            {
                // The IsExporting test lets only one export run per manager; any rejected call
                // returns false and never calls the callback.
                if (String.IsNullOrEmpty(destinationFileName) || begin >= end || callback == null || IsExporting
                    || String.IsNullOrEmpty(player.ServerAddress) || String.IsNullOrEmpty(player.SourceName))
                    return false;

                // The player's server, source and login are read here, on the caller's thread, so
                // the export keeps using the values from the moment of the call.
                string server = player.ServerAddress;
                string source = player.SourceName;
                LoginData login = player.LoginData;
                bCancel = false;
                bExporting = true;
                exportThread = new Thread(() => Run(server, source, login, destinationFileName, begin, end, callback));
                exportThread.Name = "garreNix export thread";
                exportThread.IsBackground = true;
                exportThread.Start();
                return true;
            }

            void Run(string server, string source, LoginData login, string fileName, long begin, long end, ICCExportProgress callback)
            {
                bool bSuccess = false;
                string error = null;
                CCStreamingClient client = new CCStreamingClient(server);
                CReplayStreamSink sink = null;
                Timer watchdog = null;
                try
                {
                    if (!client.Open(10000))
                        throw new Exception(Localizer.GetString("NoConnection"));
                    CCStreamingInfo info = client.GetCameraStreamInfo(source);
                    if (info == null || !String.IsNullOrEmpty(info.ErrorMessage))
                        throw new Exception(info != null ? info.ErrorMessage : Localizer.GetString("NoConnection"));

                    sink = new CReplayStreamSink(player);
                    sink.Start(info, login, true);
                    // Export mode is set before Goto so that the answers to this goto reach no
                    // player callbacks (OnGotoComplete, OnVideoNoRecords, OnReplayError), and the
                    // sink knows the end time.
                    sink.SetExport(true, end);
                    sink.Goto(begin, false, 1.0, false);

                    CReplayStreamSink s = sink;
                    // The check runs every 200 ms, starting after 200 ms, and calls UnBlock so the
                    // loop below is not left waiting in GetNextFrame after a cancel, a lost
                    // connection, or an end of stream with an empty queue.
                    watchdog = new Timer(_ =>
                    {
                        if (bCancel || !s.IsConnected() || (s.IsEos && s.QueuedFrames == 0))
                            s.UnBlock();
                    }, null, 200, 200);

                    using (CDSExportGraphManager export = new CDSExportGraphManager(fileName))
                    {
                        CVideoFrame frame;
                        // The loop ends on cancel, on a null frame, or on the first frame that
                        // begins after end.
                        while (!bCancel && (frame = sink.GetNextFrame()) != null)
                        {
                            try
                            {
                                if (frame.Begin > end)
                                    break;
                                // Frames that begin before begin are not written, but they are
                                // still released by the finally.
                                if (frame.Begin >= begin)
                                {
                                    export.WriteFrame(frame);
                                    callback.Progress(frame.Begin);
                                }
                            }
                            finally
                            {
                                // Release sits in a finally so that a frame is given back even
                                // when WriteFrame or Progress throws.
                                frame.Release();
                            }
                        }
                        // Success needs no cancel and at least one written frame; a range in which
                        // nothing was written ends with the NoRecords text as the error.
                        bSuccess = !bCancel && export.FramesWritten > 0;
                        if (!bSuccess && error == null)
                            error = Localizer.GetString("NoRecords");
                    }
                }
                catch (Exception e)
                {
                    CCLogger.DebugFormat("Export of {0} to {1} failed: {2}", source, fileName, e.Message);
                    error = e.Message;
                }
                finally
                {
                    // The watchdog is disposed first, so that no new tick calls into the sink once
                    // the sink is closed.
                    if (watchdog != null)
                        watchdog.Dispose();
                    if (sink != null)
                        sink.Close();
                    client.Dispose();
                }

                // On any failure, a cancel included, a file left by the export graph is deleted
                // and ExportFileDeleted is raised; errors from the deletion are ignored.
                if (!bSuccess)
                {
                    try
                    {
                        if (File.Exists(fileName))
                        {
                            File.Delete(fileName);
                            player.FireEvent(exportFileDeleted);
                        }
                    }
                    catch (Exception) { }
                }
                // bExporting is cleared before Finished, so the callback can already start the
                // next export.
                bExporting = false;
                callback.Finished(bSuccess, error);
            }

            public void Dispose()
            {
                // Dispose waits at most 5 seconds; if the thread is still running after that, it
                // may still call Finished later.
                bCancel = true;
                Thread t = exportThread;
                if (t != null)
                    t.Join(5000);
                exportThread = null;
            }
        }
    }
}
