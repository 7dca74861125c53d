/*
 * UDP socket that raises each received RTCP message as bytes.
 */
using System;

namespace brisaRia.Interfaces
{
    public interface IUdpControlSocket : IDisposable
    {
        event EventHandler<byte[]> RtcpMessage;
        void Close();
    }
}
