// Example host of the RenviMex SNMP agent: listens on 127.0.0.1 with a few values and a table, and with
// --notify <port> sends traps (v2c, v1) and informs to a receiver on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using RenviMex;

namespace RenviMexExample
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Default listen port; --port replaces it, and --notify adds a receiver port that
            // turns on the trap and inform sends.
            var port = 16161;
            int? notifyPort = null;
            // A flag given as the last argument has no value and is skipped by the i + 1 check; a
            // value that is not a number makes int.Parse throw and ends the program.
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                    port = int.Parse(args[++i]);
                else if (args[i] == "--notify" && i + 1 < args.Length)
                    notifyPort = int.Parse(args[++i]);
            }

            // The using block disposes the agent after Stop, also when an exception leaves the
            // block.
            using (var snmp = new QualeliaSnmp(QualeliaSnmpProductId.GarreNix))
            {
                // Method group: each log line of the agent goes to the console.
                snmp.Logger = Console.WriteLine;
                snmp.EndPointsToListen = new List<IPEndPoint> { new IPEndPoint(IPAddress.Loopback, port) };
                // Community accepted for v1 and v2c requests; v3 users below use SHA with AES-128
                // and MD5 with DES.
                snmp.SetSecurityForV1AndV2(new List<string> { "public" });
                snmp.SetSecurityForV3(new List<QualeliaSnmpUserAccount>
                {
                    new QualeliaSnmpUserAccount("exampleUser", "exampleAuthPass", QualeliaSnmpAuthenticationAlgorithm.Sha,
                        "examplePrivPass", QualeliaSnmpEncryptionAlgorithm.Aes128),
                    new QualeliaSnmpUserAccount("exampleDesUser", "exampleAuthPass", QualeliaSnmpAuthenticationAlgorithm.Md5,
                        "examplePrivPass", QualeliaSnmpEncryptionAlgorithm.Des)
                });

                snmp.ValueQualeliaProductGeneralTitle = "RenviMex example agent";
                snmp.SetValueQualeliaProductGeneralVersion(1, 0, 0, "example");
                // Every licensing query is answered as not valid.
                snmp.LicensingIsValidRequested += (s, e) => e.Value = false;

                // Values are added under the OID suffixes 1 to 3, and the table at 4, all before
                // Start.
                snmp.CreateUserValue("1", "hello", "exampleText", "An example text value");
                snmp.CreateUserValue("2", 42, "exampleNumber", "An example number");
                snmp.CreateUserValue("3", DateTime.Now, QualeliaSnmpValueType.DateTimeStr, "exampleStarted", "When the example started");

                snmp.CreateTable("4", "exampleCameraTable", "An example table of cameras");
                snmp.CreateTableColumn("4", 1, QualeliaSnmpValueType.String, "exampleCameraName", "Camera name");
                snmp.CreateTableColumn("4", 2, QualeliaSnmpValueType.Int32, "exampleCameraFps", "Frames per second");
                // Row indexes 1 and 2; each object array holds the values in column order, a
                // string then an Int32.
                snmp.CreateTableRow("4", 1, new object[] { "Entrance", 25 });
                snmp.CreateTableRow("4", 2, new object[] { "Parking", 12 });

                // Starts listening only after all values, the table and the security settings are
                // in place.
                snmp.Start();
                Console.WriteLine($"Agent on 127.0.0.1:{port}, product tree {snmp.OidQualeliaProduct}");

                if (notifyPort.HasValue)
                {
                    var receiver = new IPEndPoint(IPAddress.Loopback, notifyPort.Value);
                    // Port 0 lets the system pick the sending port.
                    var local = new IPEndPoint(IPAddress.Loopback, 0);

                    var trap = new QualeliaSnmpTrap(snmp);
                    trap.ConfigV2(receiver, "public", local);
                    // .Result blocks until the send ends; a faulted task would throw here, while a
                    // failed send reports through Success and Exception.
                    var trapResult = trap.SendAsync(snmp.GetFullOidForUserOidSuffix("1"), "example trap").Result;
                    Console.WriteLine($"Trap sent: {trapResult.Success} {trapResult.Exception?.Message}");
                    // The same trap object is configured again for v1 and sent from the same local
                    // address.
                    trap.ConfigV1(receiver, "public", local);
                    trapResult = trap.SendAsync(snmp.GetFullOidForUserOidSuffix("1"), "example v1 trap").Result;
                    Console.WriteLine($"Trap v1 sent from {local.Address}: {trapResult.Success} {trapResult.Exception?.Message}");

                    // Unlike the traps, an inform expects an acknowledgement, which its Success
                    // reports.
                    var inform = new QualeliaSnmpInform(snmp);
                    inform.ConfigV2(receiver, "public", local);
                    var informResult = inform.SendAsync(snmp.GetFullOidForUserOidSuffix("2"), "example inform").Result;
                    Console.WriteLine($"Inform acknowledged: {informResult.Success} {informResult.Exception?.Message}");

                    // Sends a v3 inform with the credentials of the agent's first v3 user.
                    inform.ConfigV3(receiver, new QualeliaSnmpUserAccount("exampleUser", "exampleAuthPass",
                        QualeliaSnmpAuthenticationAlgorithm.Sha, "examplePrivPass", QualeliaSnmpEncryptionAlgorithm.Aes128), local);
                    informResult = inform.SendAsync(snmp.GetFullOidForUserOidSuffix("2"), "example v3 inform").Result;
                    Console.WriteLine($"Inform v3 acknowledged: {informResult.Success} {informResult.Exception?.Message}");
                }

                Console.WriteLine("Press Enter or Ctrl+C to stop");
                var stop = new ManualResetEvent(false);
                // Cancelling the Ctrl+C keeps the process alive so the wait ends normally and Stop
                // and dispose run.
                Console.CancelKeyPress += (s, e) =>
                {
                    e.Cancel = true;
                    stop.Set();
                };
                // A background thread so a pending ReadLine cannot keep the process alive;
                // ReadLine returns null when input is closed, and then Enter cannot stop the
                // agent.
                new Thread(() =>
                {
                    if (Console.ReadLine() != null)
                        stop.Set();
                }) { IsBackground = true }.Start();
                // Blocks the main thread until Enter or Ctrl+C sets the event.
                stop.WaitOne();
                snmp.Stop();
            }
            return 0;
        }
    }
}
