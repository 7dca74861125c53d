/*
 * Reads an RTSP Transport header value into an RtpTransportSpecification, marking multicast and
 * collecting client ports; any exception is logged and turned into a null result.
 */
using System;

using brisaRia.Enums;
using brisaRia.Interfaces;

namespace brisaRia.RtpSessions
{
    public class RtpTransportSpecParser : IRtpTransportSpecParser
    {
        public IRtpTransportSpecification ParseV1(string transportHeaderValue)
        {
            IRtpTransportSpecification transportSpecification = null;

            try
            {
                // For "RTP/AVP;unicast;client_port=5000-5001" the ports 5000 and 5001 are added.
                // The transmission type is changed only when some part contains "multicast".
                string[] sessionsValues = transportHeaderValue.Split(';');

                var tmp = new RtpTransportSpecification();

                foreach (string sessionValue in sessionsValues)
                {
                    if (sessionValue.IndexOf("multicast") >= 0)
                    {
                        tmp.TransmissionType = RtpTransmissionType.Multicast;
                    }

                    if (sessionValue.IndexOf("client_port=") >= 0)
                    {
                        string[] clientPortValues = sessionValue.Split('=')[1].Split('-');

                        foreach (string clientPort in clientPortValues)
                        {
                            // Port pieces that are not integers are skipped rather than failing
                            // the whole parse.
                            if (int.TryParse(clientPort, out int result))
                            {
                                tmp.ClientPorts.Add(result);
                            }
                        }
                    }
                }

                transportSpecification = tmp;
            }
            catch (Exception ex)
            {
                RtspLogger.Log(qualelia.Logging.Level.Exception, "RtpTransportSpecParser.ParseV1():" + ex.Message);
                return null;
            }

            return transportSpecification;
        }
    }
}
