/*
 * Keeps a bindable list of client connections in step with snapshots of ClientConnectionInfo
 * records. ClientInfo wraps one connection and raises change events for its raw values and for
 * their formatted forms. SimpleClientInfoList.UpdateList matches each incoming record to an
 * existing row by its source, then updates, adds or removes rows and sums the bit rates.
 * ClientInfoList repeats that update on two filtered sublists, one for types containing "LIVE" and
 * one for types containing "RTSP". Counts and totals are read through IFormattable, with
 * ClientInfoListFormatProvider carrying the wanted ClientInfoListFormats value as the format
 * object.
 */
using qualelia.CaptureCAM.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.ClientConnections
{
    /// <summary>
    /// One connected client as a row for data binding. Each setter raises events only when the
    /// value differs, and it also announces the derived string properties that read the changed
    /// field.
    /// </summary>
    [Obfuscation(Feature= "renaming", ApplyToMembers = true, Exclude = false)]
    public class ClientInfo : BaseBindingObject, IDisposable
    {
        /// <summary>
        /// Created by the owning list's ClientInfoSourceFactory from the record's source.
        /// UpdateList matches rows through it. It stays null when the row was built from a null
        /// record.
        /// </summary>
        private ClientInfoSource _source;
        private string _address;
        private string _username;
        private string _type;
        private DateTime _startTime;
        private float _bps;
        private int _livePriority;
        private string _clientName;

        public ClientInfoSource Source
        {
            get { return _source; }
            set 
            {
                if (_source != value)
                {
                    _source = value;
                    RaisePropertyChanged(nameof(Source));
                }
            }
        }

        public string Address
        {
            get { return _address; }
            set
            {
                if (_address != value)
                {
                    _address = value;
                    RaisePropertyChanged(nameof(Address));
                    // ExtendedAddress embeds Address, so a change to Address announces both
                    // properties.
                    RaisePropertyChanged(nameof(ExtendedAddress));
                }
            }
        }

        public string Username
        {
            get { return _username; }
            set
            {
                if (_username != value)
                {
                    _username = value;
                    RaisePropertyChanged(nameof(Username));
                }
            }
        }

        public string Type
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    _type = value;
                    RaisePropertyChanged(nameof(Type));
                }
            }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set
            {
                if (_startTime != value)
                {
                    _startTime = value;
                    // Only the formatted ConnectedFrom is announced; no event names StartTime
                    // itself.
                    RaisePropertyChanged(nameof(ConnectedFrom));
                }
            }
        }

        public string ConnectedFrom
        {
            get { return _startTime.ToString(Formats.DateTimeFormat); }
        }

        public float Bps
        {
            get { return _bps; }
            set
            {
                if (_bps != value)
                {
                    _bps = value;
                    // Only the formatted ThroughPut is announced; no event names Bps itself.
                    RaisePropertyChanged(nameof(ThroughPut));
                }
            }
        }

        public string ThroughPut
        {
            // A new BitRateEx is built from the raw rate on every read, so the text follows the
            // current _bps.
            get { return new BitRateEx(_bps).ToString(true); }
        }

        public int LivePriority
        {
            get { return _livePriority; }
            set
            {
                if (_livePriority != value)
                {
                    _livePriority = value;
                    RaisePropertyChanged(nameof(LivePriority));
                    // LivePriorityString shows this number, so it is announced as well.
                    RaisePropertyChanged(nameof(LivePriorityString));
                }
            }
        }

        public string LivePriorityString
        {
            // RTSP clients show "N/A" instead of a priority number.
            get { return IsRTSPClient ? "N/A" : _livePriority.ToString(); }
        }

        public string ClientName
        {
            get
            {
                // A blank name on an RTSP client reads back as "RTSP", while the stored field
                // stays blank.
                if (string.IsNullOrWhiteSpace(_clientName) && IsRTSPClient)
                    return "RTSP";
                return _clientName;
            }
            set
            {
                if (_clientName != value)
                {
                    _clientName = value;
                    RaisePropertyChanged(nameof(ClientName));
                    // The name is part of ExtendedAddress, so that property is announced too.
                    RaisePropertyChanged(nameof(ExtendedAddress));
                }
            }
        }

        public string ExtendedAddress
        {
            get
            {
                StringBuilder sb = new StringBuilder(Address);
                if (!string.IsNullOrEmpty(ClientName) && !IsRTSPClient)
                    sb.Append(" (").Append(ClientName).Append(")");
                return sb.ToString();
            }
        }

        /// <summary>
        /// This is an ordinal, case-sensitive substring test, so "RTSP_STREAM" counts as RTSP and
        /// "rtsp" does not.
        /// </summary>
        private bool IsRTSPClient => Type != null && Type.Contains("RTSP");

        public ClientInfo(ClientConnectionInfo info, ClientInfoSourceFactory sourceFactory)
        {
            // A null info leaves every field at its default, including a null Source. UpdateList
            // skips rows with a null Source when matching.
            if (info == null)
                return;       
            UpdateInfo(info, sourceFactory);
        }

        /// <summary>
        /// Copies every field from info, which must not be null. With a null factory the Source
        /// keeps its old value and no rate is passed to any factory. Because each setter compares
        /// first, a refresh with unchanged data raises no events.
        /// </summary>
        public void UpdateInfo(ClientConnectionInfo info, ClientInfoSourceFactory sourceFactory)
        {
            if (sourceFactory != null)
            {
                Source = sourceFactory.CreateSource(info.Source);
                sourceFactory.UpdateBps(info.Source, info.Bps);
            }
            Address = info.Address;
            Username = info.Username;
            Type = info.Type;
            StartTime = info.StartTime;
            Bps = info.Bps;
            LivePriority = info.LivePriority;
            ClientName = info.ClientName;
        }

        public void Dispose()
        {
            // Only drops the reference to the source, without raising a change event.
            _source = null;
        }
    }

    /// <summary>
    /// Bindable list of ClientInfo rows. Add, Remove and Clear go through BindingList, so bound
    /// views receive ListChanged events.
    /// </summary>
    public class SimpleClientInfoList : BindingList<ClientInfo>, IFormattable, IDisposable
    {
        /// <summary>
        /// Holds the sum of the non-NaN rates from the latest UpdateList call and is reset at the
        /// start of every call.
        /// </summary>
        public BitRateEx totalBitRate;

        /// <summary>
        /// This one factory is passed to every row the list creates or updates.
        /// </summary>
        private ClientInfoSourceFactory sourceFactory = new ClientInfoSourceFactory();

        public SimpleClientInfoList()
        {
            totalBitRate = new BitRateEx(0);
        }

        /// <summary>
        /// A null or empty snapshot removes every row and zeroes the total. Otherwise rows are
        /// reconciled in place. Example: rows for sources A and B, given a snapshot for B and C,
        /// end with B updated, a new row for C, and A removed.
        /// </summary>
        public virtual void UpdateList(List<ClientConnectionInfo> connections)
        {
            if (connections == null || connections.Count <= 0)
            {
                Clear();
                totalBitRate.Clear();
            }
            else
            {
                // This copy holds the rows from before the update. Matched rows are taken out of
                // it, so whatever is left at the end has no record in the snapshot. New rows never
                // enter it, so a later record cannot match them.
                var clientInfoList = new List<ClientInfo>(this);
                // ClearBps runs before any UpdateBps call made during this pass.
                sourceFactory.ClearBps();
                totalBitRate.Clear();

                for (var i = 0; i < connections.Count; i++)
                {
                    var newConnectionInfo = connections[i];
                    if (newConnectionInfo == null) continue;
                    // Rows with a null Source are skipped. ClientInfoSource.CompareTo against the
                    // record's Source decides a match. If two records in one snapshot match the
                    // same row, the first updates it and removes it from the copy, so the second
                    // adds a new row.
                    var conn = clientInfoList.FirstOrDefault(inf => inf.Source != null && inf.Source.CompareTo(newConnectionInfo.Source) == 0);
                    if (conn == null)
                        Add(new ClientInfo(newConnectionInfo, sourceFactory));
                    else
                    {
                        conn.UpdateInfo(newConnectionInfo, sourceFactory);
                        clientInfoList.Remove(conn);
                    }

                    // A NaN rate is left out of the total, but its row is still added or updated.
                    if(!float.IsNaN(newConnectionInfo.Bps))
                        totalBitRate.Add(newConnectionInfo.Bps);
                }

                // Rows still in the copy belong to connections missing from the snapshot,
                // including rows whose Source is null.
                clientInfoList.ForEach(conn => Remove(conn));
            }
        }

        /// <summary>
        /// The format string is ignored. The wanted output comes from the ClientInfoListFormats
        /// name that formatProvider.GetFormat returns. A null provider, a null result or a name
        /// that does not parse gives an empty string.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (formatProvider == null)
                return string.Empty;
            // ClientInfoListFormatProvider returns its enum value here. That value's ToString is
            // the member name, which Enum.TryParse reads back.
            object sFormat = formatProvider.GetFormat(typeof(string));
            ClientInfoListFormats lFormat = ClientInfoListFormats.None;
            if (sFormat == null || !Enum.TryParse(sFormat.ToString(), out lFormat))
                return string.Empty;

            switch (lFormat)
            {
                case ClientInfoListFormats.TotalConnections:
                    return Count.ToString();
                case ClientInfoListFormats.TotalThroughPut:
                    return totalBitRate.ToString(true);
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Releases the factory shared by every row of this list.
        /// </summary>
        public virtual void Dispose()
        {
            sourceFactory.Dispose();
        }
    }

    /// <summary>
    /// A combined list of all connections plus two sublists refreshed from the same snapshot. Each
    /// sublist holds its own ClientInfo objects and its own factory, separate from the rows of the
    /// combined list.
    /// </summary>
    public class ClientInfoList : SimpleClientInfoList
    {
        private SimpleClientInfoList _liveConnections;
        private SimpleClientInfoList _rtspConnections;

        public SimpleClientInfoList LiveConnections
        {
            get { return _liveConnections; }
            set
            {
                if (_liveConnections != value)
                {
                    _liveConnections = value;
                }
            }
        }

        public SimpleClientInfoList RTSPConnections
        {
            get { return _rtspConnections; }
            set
            {
                if (_rtspConnections != value)
                {
                    _rtspConnections = value;
                }
            }
        }

        public ClientInfoList()
        {
            LiveConnections = new SimpleClientInfoList();
            RTSPConnections = new SimpleClientInfoList();
        }

        public override void UpdateList(List<ClientConnectionInfo> connections)
        {
            base.UpdateList(connections);
            // A null snapshot passes null down, which clears the sublists too. The "LIVE" and
            // "RTSP" tests are case-sensitive, and a type containing both strings lands in both
            // sublists.
            LiveConnections.UpdateList(connections?.Where(x => x != null && x.Type.Contains("LIVE")).ToList());
            RTSPConnections.UpdateList(connections?.Where(x => x != null && x.Type.Contains("RTSP")).ToList());
        }

        public override void Dispose()
        {
            // The live sublist is disposed before the combined list's own factory.
            LiveConnections.Dispose();
            base.Dispose();
        }
    }

    /// <summary>
    /// Carries a ClientInfoListFormats value into SimpleClientInfoList.ToString. For example,
    /// list.ToString(null, new
    /// ClientInfoListFormatProvider(ClientInfoListFormats.TotalConnections)) returns the row count
    /// as text.
    /// </summary>
    public class ClientInfoListFormatProvider : IFormatProvider
    {
        public const string DefaultValue = "0";

        /// <summary>
        /// GetFormat returns this value whatever type is requested.
        /// </summary>
        private ClientInfoListFormats format;

        public ClientInfoListFormatProvider(ClientInfoListFormats clientInfoFormat)
        {
            format = clientInfoFormat;
        }

        public object GetFormat(Type formatType)
        {
            //this is just a hack to transfer arbitrary information
            //the .net formatting system does not really allow to transfer information from the format string to the FormatProvider
            //Therefore we need a class with an IFormattable interface and we have to te my custom Formatprovider
            //a little bit strange but working
            return format;
        }
    }
}
