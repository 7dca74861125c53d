/*
 * Splits a client's source string into a camera sequence number and a camera name, and compares
 * sources either by that number or by the whole string. It keeps a reference to the
 * ClientInfoSourceFactory that created it, and GetTotalBps asks that factory for the rate of this
 * source.
 */
using System;
using System.Reflection;

namespace qualelia.CaptureCAM.ViewModel.ServerConfig.ClientConnections
{
    [Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = false)]
    public class ClientInfoSource : IComparable<ClientInfoSource>, IComparable<String>, IDisposable
    {
        private int _sequence;

        private ClientInfoSourceFactory sourceFactory;

        public int CameraSequence => _sequence;

        public string CameraName { get; set; }

        private string Source { get; set; }

        /// <summary>
        /// Example: "12_Front" gives sequence 12 and name "Front". With no underscore, or one at
        /// the very start, the sequence stays 0 and the name is the whole string. "abc_Front" gives
        /// name "Front" with sequence 0, because TryParse writes 0 when parsing fails.
        /// </summary>
        public ClientInfoSource(string source, ClientInfoSourceFactory creator)
        {
            _sequence = 0;
            CameraName = source;
            Source = source;
            sourceFactory = creator;
            if (!string.IsNullOrEmpty(source))
            {
                int underscorePos = source.IndexOf('_');
                if (underscorePos > 0 && source.Length > underscorePos)
                {
                    int.TryParse(source.Substring(0, underscorePos), out _sequence);
                    CameraName = source.Substring(underscorePos + 1);
                }
            }
        }

        /// <summary>
        /// Orders by camera sequence alone, so "3_Door" and "3_Gate" compare as equal (0). A null
        /// other returns -1, which places this instance first.
        /// </summary>
        public int CompareTo(ClientInfoSource other)
        {
            if (other == null)
                return -1;
            return _sequence.CompareTo(other.CameraSequence);
        }

        public int CompareTo(string other)
        {
            if (string.IsNullOrEmpty(other))
                return -1;
            // Compares the full original string using ordinal comparison and ignoring case, so
            // "3_door" equals "3_Door".
            return string.Compare(Source, other, StringComparison.OrdinalIgnoreCase);
        }

        public string GetTotalBps()
        {
            // After Dispose the factory reference is gone, and this returns an empty string.
            if (sourceFactory == null)
                return string.Empty;
            return sourceFactory.GetBps(Source);
        }

        public void Dispose()
        {
            sourceFactory = null;
        }
    }
}
