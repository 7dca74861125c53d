/*
 * Tracks, for each sender IP address, how many SNMP messages arrived, which protocol versions they
 * used and when the last one came. OnMessageReceived creates or updates a per-address record,
 * GetClients hands out copies of every record, and a timer sweep drops records idle longer than
 * ClientInactivityTime minutes. The same map is touched by callers and by the timer callback,
 * which System.Timers.Timer raises on a thread-pool thread, so every access goes through
 * _diagLock. Dispose stops the sweep but leaves the collected records in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Timers;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Timer = System.Timers.Timer;

namespace RenviMex
{
    internal class QualeliaSnmpDiag : IDisposable
    {
        /// <summary>
        /// Guards _clients against concurrent use by the Elapsed sweep and the public methods.
        /// </summary>
        readonly object _diagLock;
        readonly Dictionary<IPAddress, QualeliaSnmpDiagClientInternal> _clients;
        readonly Timer _diagTimer;
        /// <summary>
        /// Inactivity limit in minutes; the sweep compares it against TotalMinutes.
        /// </summary>
        int _inactivityTime = 60;

        public QualeliaSnmpDiag()
        {
            _diagLock = new object();
            _clients = new Dictionary<IPAddress, QualeliaSnmpDiagClientInternal>();
            // Sweeps once a minute, so an idle client can stay listed up to about a minute past
            // its limit.
            _diagTimer = new Timer(60000);
            _diagTimer.Elapsed += DiagTimer_Elapsed;
            _diagTimer.Start();
        }

        public List<QualeliaSnmpDiagClient> GetClients()
        {
            lock (_diagLock)
            {
                // The copies are built inside the lock, so the caller can use the returned list
                // without holding it.
                var list = new List<QualeliaSnmpDiagClient>(_clients.Count);
                foreach (QualeliaSnmpDiagClientInternal client in _clients.Values)
                    list.Add(client.ToClient());

                return list;
            }
        }

        public void Clear()
        {
            lock (_diagLock)
            {
                _clients.Clear();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// <see cref="IDisposable"/> implementation; 
        /// </summary>
        public void Dispose()
        {
            _diagTimer.Elapsed -= DiagTimer_Elapsed;
            _diagTimer.Dispose();
        }

        #endregion

        internal void OnMessageReceived(MessageReceivedEventArgs e)
        {
            lock (_diagLock)
            {
                QualeliaSnmpDiagClientInternal client;

                // Keyed by address only, so messages from different ports of the same host add to
                // one record.
                if (!_clients.TryGetValue(e.Sender.Address, out client))
                {
                    client = new QualeliaSnmpDiagClientInternal(e.Sender.Address);
                    _clients.Add(client.Address, client);
                }

                client.OnMessageReceived(e.Message.Version);
            }
        }

        public int ClientInactivityTime
        {
            get { return _inactivityTime; }
            // Clamps to at least one minute; for example 0 or -5 is stored as 1.
            set { _inactivityTime = Math.Max(1, value); }
        }

        void DiagTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // One timestamp is taken for the whole sweep, so every record is judged against the
            // same moment.
            var utcTime = DateTime.UtcNow;
            lock (_diagLock)
            {
                // Addresses are gathered first and removed after the loop, because removing from a
                // Dictionary while enumerating its Values throws; the list is created only if
                // something expires.
                List<IPAddress> toRemove = null;

                foreach (QualeliaSnmpDiagClientInternal client in _clients.Values)
                {
                    // Strictly greater: with a 60-minute limit, a record last seen 60 minutes ago
                    // stays and one seen 61 minutes ago is removed.
                    if (Math.Abs((utcTime - client.LastMessageReceived).TotalMinutes) > ClientInactivityTime)
                    {
                        if (toRemove == null)
                            toRemove = new List<IPAddress>();

                        toRemove.Add(client.Address);
                    }
                }

                if (toRemove != null)
                {
                    foreach (IPAddress client in toRemove)
                        _clients.Remove(client);
                }
            }
        }


    }

    /// <summary>
    /// Mutable per-address record, read and written only under the owning QualeliaSnmpDiag lock.
    /// </summary>
    class QualeliaSnmpDiagClientInternal
    {
        public IPAddress Address;
        public QualeliaSnmpProtocolVersions Version;
        public uint MessageCount;
        public DateTime LastMessageReceived;

        public QualeliaSnmpDiagClientInternal(IPAddress address)
        {
            Address = address;
            Version = QualeliaSnmpProtocolVersions.None;
            MessageCount = 0;
            // Starts the inactivity clock at creation, before any message is counted.
            LastMessageReceived = DateTime.UtcNow;
        }

        public void OnMessageReceived(Lextm.SharpSnmpLib.VersionCode ver)
        {
            LastMessageReceived = DateTime.UtcNow;
            MessageCount++;

            // Version accumulates flags, so a client seen with v1 and v3 keeps both; V2 and V2U
            // both count as V2c, and any other code only raises the count.
            switch (ver)
            {
                case Lextm.SharpSnmpLib.VersionCode.V1:
                    Version |= QualeliaSnmpProtocolVersions.V1;
                    break;
                case Lextm.SharpSnmpLib.VersionCode.V2:
                case Lextm.SharpSnmpLib.VersionCode.V2U:
                    Version |= QualeliaSnmpProtocolVersions.V2c;
                    break;
                case Lextm.SharpSnmpLib.VersionCode.V3:
                    Version |= QualeliaSnmpProtocolVersions.V3;
                    break;
            }
        }

        /// <summary>
        /// Copies the fields into the serializable public type, turning the address into text.
        /// </summary>
        public QualeliaSnmpDiagClient ToClient()
        {
            return new QualeliaSnmpDiagClient() 
            { 
                Address = Address.ToString(), 
                Version = Version, 
                MessageCount = MessageCount, 
                LastMessageReceived = LastMessageReceived 
            };
        }
    }
}
