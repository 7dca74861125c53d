// Stands in for an HMI desktop agent: serves this display's desktop on 127.0.0.1 until Enter is pressed.
using System;
using System.Linq;
using qualelia.CaptureCAM.HMI;

namespace HmiAgent
{
    public static class Program
    {
        /// <summary>Arguments: [WCF port (14822)] [camera names (Desktop)...].</summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 14822;
            string[] cameras = args.Length > 1 ? args.Skip(1).ToArray() : new string[0];
            using (var agent = new HmiAgent(port, cameras))
            {
                agent.Start();
                Console.WriteLine("HMI agent at {0} ({1}); Enter stops it.", CCHMIClient.GetUri("127.0.0.1", port), string.Join(", ", agent.CameraNames));
                Console.ReadLine();
            }
        }
    }
}
