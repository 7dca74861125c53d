// Stands in for an Axis network camera: starts its HTTP interface on 127.0.0.1 until Enter is pressed.
using System;

namespace AxisCamera
{
    public static class Program
    {
        /// <summary>Arguments: [http port (18080)] [user (root)] [password (pass)].</summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18080;
            string user = args.Length > 1 ? args[1] : "root";
            string password = args.Length > 2 ? args[2] : "pass";
            using (var camera = new AxisCamera(port, user, password))
            {
                camera.Start();
                Console.WriteLine("Axis camera at http://127.0.0.1:{0}/ (user {1}); Enter stops it.", port, user);
                Console.ReadLine();
            }
        }
    }
}
