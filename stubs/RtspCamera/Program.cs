// Example host of brisaRia (the recording server's part, which is not here): starts the RTSP
// server on 127.0.0.1 with one stand-in camera and one user, until Ctrl+C; prints the client connections it lists.
//   RtspCamera.exe [port] [user] [password]
using System;
using System.IO;
using System.Net;
using System.Threading;
using brisaRia;

namespace RtspCamera
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18554;
            string user = args.Length > 1 ? args[1] : "admin";
            string password = args.Length > 2 ? args[2] : "admin";

            var stream = new H264Stream(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RtspCamera64x48.h264"));
            DateTime now = DateTime.Now;
            DateTime recordingBegin = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second).AddHours(-1);
            var camera = new RtspCamera("cam1", "1", stream, 25, recordingBegin, recordingBegin.AddHours(1));
            camera.StartLive();

            var logger = new ConsoleLogger();
            var server = new RtspServer(new UserStore(user, password, true, 7), new LiveRegistrator(), logger);
            server.ListenAddress = IPAddress.Loopback;
            server.UpdateCameras(new[] { camera });
            if (!server.Start(port, logger))
                return 1;

            Console.WriteLine("rtsp://127.0.0.1:{0}/cam1/live", port);
            Console.WriteLine("rtsp://127.0.0.1:{0}/cam1/replay?begin={1:yyyyMMddHHmmss}&end={2:yyyyMMddHHmmss}&speed=1",
                port, recordingBegin, recordingBegin.AddMinutes(1));

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            // The client connections the server lists (as the recording server shows them), when they change.
            for (int listed = 0; !stop.WaitOne(1000);)
                if (server.GetClientConnections().Count != listed)
                    Console.WriteLine("{0} client connection(s)", listed = server.GetClientConnections().Count);

            server.Stop();
            camera.Dispose();
            return 0;
        }
    }
}
