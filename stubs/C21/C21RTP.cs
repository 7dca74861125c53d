// Stand-in for the legacy C21 server's control COM types (interop assembly C21RTP): connecting to a
// server and listing its video sources. No C21 server exists here, so Connect fails as the real
// control does when the server cannot be reached.
using System;
using System.Runtime.InteropServices;

namespace C21RTP
{
    public struct SOURCE_ENTRY3
    {
        public uint seSourceID;
        public string seName;
    }

    public interface IC21SourceEnum3
    {
        void Next(uint celt, ref SOURCE_ENTRY3 rgelt, ref uint pceltFetched);
    }

    public interface IC21TRMControl
    {
        void Connect(string server, string options);
        void GetSourceEnum3(out IC21SourceEnum3 sourceEnum);
    }

    public class C21TRMControlClass : IC21TRMControl
    {
        private const int E_FAIL = unchecked((int)0x80004005);
        private bool connected;

        public void Connect(string server, string options)
        {
            throw new COMException("No C21 server reachable at " + server, E_FAIL);
        }

        public void GetSourceEnum3(out IC21SourceEnum3 sourceEnum)
        {
            if (!connected)
                throw new COMException("Not connected", E_FAIL);
            sourceEnum = null;
        }
    }

    public class C21TRMControlLocalClass : C21TRMControlClass
    {
    }
}
