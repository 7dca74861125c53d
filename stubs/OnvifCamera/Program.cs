// Stands in for an ONVIF camera: starts the camera on 127.0.0.1 until Enter is pressed.
using System;

namespace OnvifCamera
{
    public static class Program
    {
        /// <summary>
        /// Arguments: [http port (17180)] [rtsp port (17181)] [user (admin)] [password (admin)].
        /// </summary>
        public static void Main(string[] args)
        {
            int httpPort = args.Length > 0 ? int.Parse(args[0]) : 17180;
            int rtspPort = args.Length > 1 ? int.Parse(args[1]) : 17181;
            string user = args.Length > 2 ? args[2] : "admin";
            string password = args.Length > 3 ? args[3] : "admin";
            using (OnvifCamera camera = new OnvifCamera(httpPort, rtspPort, user, password))
            {
                camera.Start();
                Console.WriteLine("ONVIF camera at {0} (user {1}); Enter stops it.", camera.DeviceXAddr, user);
                Console.ReadLine();
            }
        }
    }
}
