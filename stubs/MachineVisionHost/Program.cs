// Stands in for a machine vision host: serves its info service on 127.0.0.1 until Enter is pressed.
using System;
using qualelia.Capture.MachineVision;

namespace MachineVisionHost
{
    public static class Program
    {
        /// <summary>Arguments: [port (14830)] [programs, each name or name:WIDTHxHEIGHT (Inspection:640x480)...].</summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 14830;
            using (var host = new MachineVisionHost(port))
            {
                for (int i = 1; i < Math.Max(args.Length, 2); i++)
                {
                    string[] program = (i < args.Length ? args[i] : "Inspection:640x480").Split(':', 'x');
                    host.LoadProgram(program[0], program.Length > 2 ? int.Parse(program[1]) : 640, program.Length > 2 ? int.Parse(program[2]) : 480);
                }
                host.Start();
                Console.WriteLine("Machine vision host at {0} ({1} programs); Enter stops it.", string.Format(MVisionWCFParams.InfoURI, "127.0.0.1", port), host.Programs.Count);
                Console.ReadLine();
            }
        }
    }
}
