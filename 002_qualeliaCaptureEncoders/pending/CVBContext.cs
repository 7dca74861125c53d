// Build shim for 003's CVB grabber process context (003 src/Capture/GigE/CVBContext.cs), which 003
// leaves out of its build until its CVB grabber is complete. Compiled only while 003's project still
// lists CVBContext.cs among its left-out files (see qualeliaCaptureEncoders.csproj); it drops out by
// itself once 003 builds the real one.
using System;
using System.Windows.Forms;

namespace qualelia.Capture.GigE
{
    /// <summary>Refuses to start: the CVB grabber process is not in this build.</summary>
    public class CVBContext : ApplicationContext
    {
        public CVBContext(ulong macId)
        {
            throw new NotSupportedException("The CVB grabber process is not in this build (003 CVBContext.cs is left out)");
        }
    }
}
