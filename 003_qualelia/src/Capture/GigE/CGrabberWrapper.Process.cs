/*
 * Starts the separate grabber process for a camera, passing its MAC id and SDK number on the
 * command line. It hooks the exit notification and adds the process to the manager's job.
 * GetTypeString gives the SDK's name for the log messages.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using qualelia.Logging;

namespace qualelia.Capture.GigE
{
    public abstract partial class CGrabberWrapper
    {
        /// <summary>
        /// Path of the grabber program: the encoder status program, run with /ID:&lt;mac id&gt;.
        /// </summary>
        public static string GrabberExecutable = Assembly.GetEntryAssembly() != null ? Assembly.GetEntryAssembly().Location : null;

        /// <summary>
        /// Starts this camera's grabber process (/ID:&lt;mac id&gt; /SDK:&lt;sdk&gt;) and puts it in the
        /// manager's job; the process reports its exit to OnProcessExit. Under Mono the program is
        /// started through the mono runtime.
        /// </summary>
        protected bool SetupProcess(Job mainJob)
        {
            // There is no path when the program was started without an entry assembly; a missing
            // path or file returns false before any process is made.
            if (string.IsNullOrEmpty(GrabberExecutable) || !File.Exists(GrabberExecutable))
            {
                qualeliaLogger.LogFormat(Level.Exception, "{0}: grabber program not found ({1})", GetTypeString(), GrabberExecutable);
                return false;
            }
            try
            {
                string args = string.Format("/ID:{0} /SDK:{1}", this.macId, (int)this.type);
                ProcessStartInfo psi = new ProcessStartInfo();
                // Mono is detected by the presence of the Mono.Runtime type; the program path is
                // quoted so a path with spaces stays one argument.
                if (Type.GetType("Mono.Runtime") != null)
                {
                    psi.FileName = "mono";
                    psi.Arguments = "\"" + GrabberExecutable + "\" " + args;
                }
                else
                {
                    psi.FileName = GrabberExecutable;
                    psi.Arguments = args;
                }
                // CreateNoWindow takes effect only with UseShellExecute off; the working directory
                // is the program's own folder.
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.WorkingDirectory = Path.GetDirectoryName(GrabberExecutable);

                Process proc = new Process();
                proc.StartInfo = psi;
                // Exited is raised only with EnableRaisingEvents on, and the handler is attached
                // before Start so an early exit still reaches OnProcessExit.
                proc.EnableRaisingEvents = true;
                proc.Exited += new EventHandler(this.OnProcessExit);
                if (!proc.Start())
                    return false;
                // winProcess is set only after Start reports success.
                this.winProcess = proc;

                if (mainJob != null)
                {
                    unsafe
                    {
                        // A nonzero result is only logged; the process keeps running outside the
                        // job and the method still returns true.
                        int err = mainJob.AssignProcessToJob(proc.Handle.ToPointer());
                        if (err != 0)
                            qualeliaLogger.DebugFormat("Could not assign grabber process {0} to the job: {1}", proc.Id, err);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // Any exception while preparing or starting the process is logged with the
                // camera's MAC and turned into false.
                qualeliaLogger.LogFormat(Level.Exception, "{0}: could not start the grabber process for {1}: {2}", GetTypeString(), camMACStr, e.Message);
                return false;
            }
        }

        /// <summary>
        /// The SDK's name for messages.
        /// </summary>
        protected string GetTypeString()
        {
            switch (type)
            {
                case GigESDK.eBUS: return "eBUS";
                case GigESDK.CVB: return "CVB";
                case GigESDK.MIL: return "MIL";
            }
            return type.ToString();
        }
    }
}
