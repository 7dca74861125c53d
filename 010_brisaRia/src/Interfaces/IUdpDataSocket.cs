/*
 * UDP socket that sends byte data to a given endpoint.
 */
using System;
using System.Net;

namespace brisaRia.Interfaces
{
    public interface IUdpDataSocket : IDisposable
    {
        int SendData(byte[] data, IPEndPoint dest);
        void Close();
    }
}
