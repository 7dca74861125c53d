/*
 * Parses the SDP body that an RTSP server returns into an object tree, then answers questions
 * about its video stream. SessionDescription.Parse reads lines of the form "x=value" and fills one
 * Sdes per call with the session-level fields. It hands each "a=" line to
 * DescriptionAttribute.CreateAttribute, which picks FmtpAttribute, RtpmapAttribute or a plain
 * attribute by name. A "t=" line opens a TimeDescription that gathers the "r=" lines after it, and
 * an "m=" line opens a MediaDescription that gathers media-level lines until some other field
 * appears. The Width, Height, FrameRate and EncoderID getters find the first media section named
 * "video", read its fmtp and rtpmap attributes, and cache that section after the first hit.
 */
using System.IO;
using System.Collections.Generic;
using System;
using System.Globalization;

namespace qualelia.OnvifLib.Rtsp.Sdes
{
    /// <summary>
    /// http://tools.ietf.org/html/rfc4566#section-9.2
    /// a=&lt;attribute&gt;
    /// a=&lt;attribute&gt;:&lt;value&gt;
    /// </summary>
    internal class DescriptionAttribute : AttributeBase
    {
        /// <summary>
        /// Stays Invalid when the parameterless constructor is used; names missing from
        /// CreateAttribute's switch also end up Invalid but keep their raw value.
        /// </summary>
        private AttributeType aType = AttributeType.Invalid;
        private string           strValue = "";

        protected DescriptionAttribute()
        {
        }

        protected DescriptionAttribute(AttributeType aType, string input)
        {
            this.aType = aType;
            this.strValue = input;
        }

        public static bool CreateAttribute(string line, out DescriptionAttribute att)
        {
            if (string.IsNullOrEmpty(line))
            {
                att = null;
                return false;
            }
            var splitSDPLine = line.Split(new[] {':'}, 2, StringSplitOptions.RemoveEmptyEntries);
            if(splitSDPLine.Length == 0)
            {
                att = null;
                return false;
            }

            var atName = splitSDPLine[0];
            var atValue = splitSDPLine.Length > 1 ? splitSDPLine[1] : string.Empty;

            // Names are compared case-sensitively. "fmtp" and "rtpmap" get subclasses that also
            // parse their value; every other listed name keeps only the raw value.
            switch (atName)
            {
                case "fmtp":
                    att = new FmtpAttribute(atValue);
                    break;
                case "rtpmap":
                    att = new RtpmapAttribute(atValue);
                    break;
                case "framerate":
                    att = new DescriptionAttribute(AttributeType.framerate, atValue);
                    break;
                case "recvonly":
                    att = new DescriptionAttribute(AttributeType.recvonly, atValue);
                    break;
                case "sendrecv":
                    att = new DescriptionAttribute(AttributeType.sendrecv, atValue);
                    break;
                case "sendonly":
                    att = new DescriptionAttribute(AttributeType.sendonly, atValue);
                    break;
                case "control":
                    att = new DescriptionAttribute(AttributeType.control, atValue);
                    break;
                case "cat":
                    att = new DescriptionAttribute(AttributeType.cat, atValue);
                    break;
                case "keywds":
                    att = new DescriptionAttribute(AttributeType.keywds, atValue);
                    break;
                case "tool":
                    att = new DescriptionAttribute(AttributeType.tool, atValue);
                    break;
                case "ptime":
                    att = new DescriptionAttribute(AttributeType.ptime, atValue);
                    break;
                case "orient":
                    att = new DescriptionAttribute(AttributeType.orient, atValue);
                    break;
                case "type":
                    att = new DescriptionAttribute(AttributeType.type, atValue);
                    break;
                case "charset":
                    att = new DescriptionAttribute(AttributeType.charset, atValue);
                    break;
                case "sdplang":
                    att = new DescriptionAttribute(AttributeType.sdplang, atValue);
                    break;
                case "lang":
                    att = new DescriptionAttribute(AttributeType.lang, atValue);
                    break;
                case "quality":
                    att = new DescriptionAttribute(AttributeType.quality, atValue);
                    break;
                case "range":
                    att = new DescriptionAttribute(AttributeType.range, atValue);
                    break;
                case "etag":
                    att = new DescriptionAttribute(AttributeType.etag, atValue);
                    break;
                // Unknown names still produce an attribute and a true result, so Parse stores them
                // alongside the known ones.
                default:
                    att = new DescriptionAttribute(AttributeType.Invalid, atValue);
                    break;
            }
            return true;
        }

        public AttributeType AttributeType => aType;

        public string RawValue => strValue;
    }

    /// <summary>
    /// This attribute is a parameter of the rtpmap attribute, but gets separated by a semicolon (';')
    /// and is therefore not contained in the rtpmap attribute itself.
    /// http://tools.ietf.org/html/rfc6184#section-8.1
    /// 
    ///  a=fmtp:&lt;format&gt; &lt;format specific parameters&gt;
    /// </summary>
    internal class FmtpAttribute : DescriptionAttribute, IMediaDescription
    {
        public const int DefaultWidth = 640;
        public const int DefaultHeight = 480;
        private H264SPropParameterSet sPropParamSet;
        private MP4Config mp4config;
        /// <summary>
        /// Stays 0 when the fmtp line has no packetization-mode key, just as profileLevelId stays
        /// null without a profile-level-id key.
        /// </summary>
        private int packetizationMode;
        private byte[] profileLevelId;

        /// <summary>
        /// Splits the value on spaces and semicolons and checks each token against four known keys;
        /// the leading format number and unknown keys are skipped. For "96
        /// packetization-mode=1;profile-level-id=42E01F" the tokens are "96",
        /// "packetization-mode=1" and "profile-level-id=42E01F", giving PacketizationMode 1 and
        /// ProfileLevelId {0x42, 0xE0, 0x1F}. A key that appears twice keeps its last value.
        /// </summary>
        public FmtpAttribute(string input) : base(AttributeType.fmtp, input)
        {
            // Now look for relevant format specific parameters:
            var strParams = input.Split(new [] {' ', ';'}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var strParam in strParams)
            {
                if (strParam.StartsWith("sprop-parameter-sets="))
                {
                    // 21 is the length of "sprop-parameter-sets=", so only the text after the
                    // equals sign reaches H264SPropParameterSet.
                    sPropParamSet = new H264SPropParameterSet(strParam.Substring(21).Trim());
                }
                else if (strParam.StartsWith("packetization-mode="))
                {
                    // 19 is the length of "packetization-mode="; the rest must be an integer,
                    // since int.Parse throws on anything else.
                    var strPack = strParam.Substring(19).Trim();
                    this.packetizationMode = int.Parse(strPack);
                }
                else if (strParam.StartsWith("profile-level-id="))
                {
                    var strId = strParam.Substring(17).Trim();
                    // Each pair of hex digits becomes one byte. With an odd number of digits the
                    // last one is left out because Length / 2 rounds down, so "42E01" gives two
                    // bytes.
                    this.profileLevelId = new byte[strId.Length / 2];
                    for (int i = 0; i < strId.Length / 2; i++)
                    {
                        var singleHex = strId.Substring(i * 2, 2);
                        this.profileLevelId[i] = byte.Parse(singleHex, NumberStyles.HexNumber);
                    }
                }
                else if (strParam.StartsWith("config="))
                {
                    // 7 is the length of "config="; the remaining text goes to MP4Config
                    // unchanged.
                    var mp4ConfigString = strParam.Substring(7).Trim();
                    this.mp4config = new MP4Config(mp4ConfigString);
                }
            }
        }

        public H264SPropParameterSet SPropParamSet => sPropParamSet;

        public MP4Config Mp4Config => mp4config;

        public int PacketizationMode
        {
            get { return this.packetizationMode; }
        }

        public byte[] ProfileLevelId
        {
            get { return this.profileLevelId; }
        }

        /// <summary>
        /// Prefers the H.264 parameter sets over the MPEG-4 config when both keys were present;
        /// null when neither was.
        /// </summary>
        private IMediaDescription MediaConfig
        {
            get
            {
                if (sPropParamSet != null)
                    return sPropParamSet;
                if (mp4config != null)
                    return mp4config;
                return null;
            }
        }

        /// <summary>
        /// Falls back to 640 x 480 when neither sprop-parameter-sets nor config was found.
        /// </summary>
        public int Width => MediaConfig?.Width ?? DefaultWidth;
        public int Height => MediaConfig?.Height ?? DefaultHeight;
    }

    /// <summary>
    /// http://tools.ietf.org/html/rfc4566#section-6
    /// a=rtpmap:&lt;payload type&gt; &lt;encoding name&gt;/&lt;clock rate&gt; [/&lt;encoding parameters&gt;]
    /// </summary>
    internal class RtpmapAttribute : DescriptionAttribute
    {
        private int plType;
        private int clockRate;
        private string encName;
        private string encParams;

        /// <summary>
        /// For "96 H264/90000" the payload type is 96, the slash splits "H264/90000" into encoding
        /// name "H264" and clock rate 90000. For "97 L16/8000/2" a second slash moves "2" into the
        /// encoding parameters and leaves 8000 as the rate. With fewer than two tokens every field
        /// keeps its default (numbers 0, strings null), and a failed TryParse also leaves 0.
        /// </summary>
        public RtpmapAttribute(string input) : base(AttributeType.rtpmap, input)
        {
            var tokens = input.Split(new [] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if(tokens.Length > 1)
            {
                int.TryParse(tokens[0], out this.plType);
                this.encName = tokens[1];
                int slashIndex = this.encName.IndexOf('/');
                if(slashIndex != -1)
                {
                    var strRate = this.encName.Substring(slashIndex + 1);
                    int paramIndex = strRate.IndexOf('/');
                    if(paramIndex != -1)
                    {
                        this.encParams = strRate.Substring(paramIndex + 1);
                        strRate = strRate.Substring(0, paramIndex);
                    }
                    int.TryParse(strRate, out this.clockRate);
                    this.encName = this.encName.Substring(0, slashIndex);
                }
                // The split keeps the rest of the line in a third token, which replaces any
                // parameters taken from a second slash.
                if(tokens.Length == 3)
                {
                    this.encParams = tokens[2];
                }
            }
        }

        public int PayloadType => plType;

        public int ClockRate => clockRate;

        public string EncodingName => encName;

        public string EncodingParameters => encParams;
    }

    /// <summary>
    /// http://tools.ietf.org/html/rfc4566#section-5.12
    /// k=&lt;method&gt;
    /// k=&lt;method&gt;:&lt;encryption key&gt;
    /// </summary>
    internal class EncryptionKey
    {
        string method = string.Empty;
        string encryptionkey = string.Empty;

        /// <summary>
        /// "clear:abc" gives method "clear" and key "abc"; "prompt" gives method "prompt" and an
        /// empty key.
        /// </summary>
        public EncryptionKey(string line)
        {
            var tokens = line.Split(new[] {':'}, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length != 0)
            {
                method = tokens[0];
                if (tokens.Length > 1)
                    encryptionkey = tokens[1];
            }
        }

        public string Method => method;

        public string Key => encryptionkey;
    }

    internal class FormatAttribute
    {
        string format = string.Empty;
        string parameters = string.Empty;

        public FormatAttribute(string value)
        {
            // Splits at the first space only: "96 a b" gives format "96" and parameters "a b"; a
            // value with no space leaves the parameters empty.
            var splitValue = value.Split(new[] {' '}, 2, StringSplitOptions.RemoveEmptyEntries);
            if (splitValue.Length != 0)
            {
                format = splitValue[0];
                if (splitValue.Length > 1)
                {
                    parameters = splitValue[1];
                }
            }
        }

        public string Format => format;

        public string Parameters => parameters;
    }

    /// <summary>
    /// http://tools.ietf.org/html/rfc4566#section-5.14
    /// m=&lt;media&gt; &lt;port&gt; &lt;transport&gt; &lt;fmt&gt;
    /// </summary>
    internal class MediaAnnouncement
    {
        int port;
        string media = string.Empty;
        int numberofports = 1;
        string proto = string.Empty;
        string[] fmt = new string[0];

        /// <summary>
        /// For "video 49170/2 RTP/AVP 96 97" this gives media "video", port 49170, two ports,
        /// transport "RTP/AVP" and formats {"96", "97"}.
        /// </summary>
        public MediaAnnouncement(string line)
        {
            var tokens = line.Split(new[] {' '}, 4, StringSplitOptions.RemoveEmptyEntries);
            // Fewer than four tokens leave every field at its default: empty strings, port 0, one
            // port, no formats.
            if (tokens.Length == 4)
            {
                media = tokens[0];
                var strPort = tokens[1];
                int slashIndex = strPort.IndexOf('/');
                if (slashIndex != -1)
                {
                    // A port count that does not parse makes TryParse write 0, replacing the
                    // default of 1.
                    int.TryParse(strPort.Substring(slashIndex + 1), out numberofports);
                    strPort = strPort.Substring(0, slashIndex);
                }
                int.TryParse(strPort, out port);
                proto = tokens[2];
                // Because the split stops at four tokens, the last one holds the whole format
                // list, which is split again here.
                fmt = tokens[3].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        public string Media => media;

        public int Port => port;

        public int NumberOfPorts => numberofports;

        public string Transport => proto;

        public string[] MediaFormats => fmt;
    }

    /// <summary>
    /// http://tools.ietf.org/html/rfc4566#section-5.14
    /// </summary>
    internal class MediaDescription : AttributeBase, IMediaDescription
    {
        /// <summary>
        /// Keeps a link to the session-level Sdes this media section was read under.
        /// </summary>
        public MediaDescription(Sdes parent)
        {
            Parent = parent;
        }

        public Sdes Parent { get; private set; }

        public MediaAnnouncement MediaNameAndTransportAddress { get; set; }

        public string MediaTitle { get; set; }

        public ConnectionData ConnectionInformation { get; set; }

        public BandwidthInformation BandwidthInformation { get; set; }

        public EncryptionKey EncryptionKey { get; set; }

        /// <summary>
        /// Reads this section's fmtp attribute; the cast holds for attributes built by
        /// CreateAttribute, which makes an FmtpAttribute for every "fmtp" name. Without an fmtp
        /// attribute the width is 640.
        /// </summary>
        public int Width
        {
            get
            {
                DescriptionAttribute att = null;
                if(GetAttribute(AttributeType.fmtp, out att))
                {
                    return ((FmtpAttribute)att).Width;
                }
                return FmtpAttribute.DefaultWidth;
            }
        }

        /// <summary>
        /// Same lookup as Width, with 480 as the fallback.
        /// </summary>
        public int Height
        {
            get
            {
                DescriptionAttribute att = null;
                if (GetAttribute(AttributeType.fmtp, out att))
                {
                    return ((FmtpAttribute)att).Height;
                }
                return FmtpAttribute.DefaultHeight;
            }
        }
    }

    /// <summary>
    /// http://tools.ietf.org/html/rfc4566#section-5.2
    /// o=&lt;username&gt; &lt;sess-id&gt; &lt;sess-version&gt; &lt;nettype&gt; &lt;addrtype&gt; &lt;unicast-address&gt;
    /// e.g. o=jdoe 2890844526 2890842807 IN IP4 10.47.16.5
    /// </summary>
    internal class Origin
    {
        string username = string.Empty;
        string sessionid = string.Empty;
        string version = string.Empty;
        string networktype = string.Empty;
        string addresstype = string.Empty;
        string address = string.Empty;

        /// <summary>
        /// Needs exactly six space-separated tokens, taken in order as user name, session id,
        /// version, network type, address type and address; any other count leaves all six empty.
        /// </summary>
        public Origin(string line)
        {
            var tokens = line.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 6)
            {
                username = tokens[0];
                sessionid = tokens[1];
                version = tokens[2];
                networktype = tokens[3];
                addresstype = tokens[4];
                address = tokens[5];
            }
        }

        public string UserName => username;

        public string SessionId => sessionid;

        public string Version => version;

        public string NetworkType => networktype;

        public string AddressType => addresstype;

        public string Address => address;
    }

    internal class RepeatInterval : TimeBase
    {
        TimeSpan repeatinterval = new TimeSpan();
        TimeSpan activeduration = new TimeSpan();
        TimeSpan[] offsets = new TimeSpan[0];

        /// <summary>
        /// "7d 1h 0 25h" gives a repeat interval of 7 days, an active duration of 1 hour and
        /// offsets {0, 25 hours}. The third token keeps the rest of the line and is split again
        /// into offsets; with fewer than three tokens everything stays zero and the offset list
        /// empty.
        /// </summary>
        public RepeatInterval(string line)
        {
            var tokens = line.Split(new[] {' '}, 3, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 3)
            {
                repeatinterval = ConvertToTimespan(tokens[0]);
                activeduration = ConvertToTimespan(tokens[1]);
                var strOffsets = tokens[2].Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);

                offsets = new TimeSpan[strOffsets.Length];
                for (int i = 0; i < strOffsets.Length; i++)
                {
                    offsets[i] = ConvertToTimespan(strOffsets[i]);
                }
            }
        }

        public TimeSpan Value => repeatinterval;

        public TimeSpan ActiveDuration => activeduration;

        public TimeSpan[] Offsets => offsets;
    }

    /// <summary>
    /// http://tools.ietf.org/html/rfc4566#section-5
    /// 
    /// One description per rtsp server.
    /// </summary>
    internal class Sdes : AttributeBase
    {
        /// <summary>
        /// v=&lt;version&gt;
        /// </summary>
        public string ProtocolVersion { get; set; }

        /// <summary>
        /// #o=&lt;username&gt; &lt;sess-id&gt; &lt;sess-version&gt; &lt;nettype&gt; &lt;addrtype&gt; &lt;unicast-address&gt;
        /// </summary>
        public Origin Origin { get; set; }

        /// <summary>
        /// s=&lt;session name&gt;
        /// </summary>
        public string SessionName { get; set; }

        /// <summary>
        /// i=&lt;session description&gt;
        /// </summary>
        public string SessionInformation { get; set; }

        /// <summary>
        /// u=&lt;URI&gt;
        /// </summary>
        public string URIOfDescription { get; set; }

        /// <summary>
        /// e=&lt;email-address&gt;
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// p=&lt;phone-number&gt;
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// #c=&lt;nettype&gt; &lt;addrtype&gt; &lt;connection-address&gt;
        /// </summary>
        public ConnectionData ConnectionInformation { get; set; }

        /// <summary>
        /// *b=&lt;bwtype&gt;:&lt;bandwidth&gt;
        /// </summary>
        public BandwidthInformation BandwidthInformation { get; set; }

        /// <summary>
        /// #t=&lt;start-time&gt; &lt;stop-time&gt;
        /// *r=&lt;repeat interval&gt; &lt;active duration&gt; &lt;offsets from start-time&gt;
        /// </summary>
        private object timeDescriptionLock = new object();
        /// <summary>
        /// Filled by Parse through AddTimeDescription, one entry per "t=" line together with its
        /// "r=" lines; guarded by timeDescriptionLock.
        /// </summary>
        private List<TimeDescription> timeDescriptions = new List<TimeDescription>();

        /// <summary>
        /// z=&lt;adjustment time&gt; &lt;offset&gt; &lt;adjustment time&gt; &lt;offset&gt; ...
        /// </summary>
        public TimeZoneAdjustment TimeZoneAdjustment { get; set; }

        /// <summary>
        /// k=&lt;method&gt;
        /// k=&lt;method&gt;:&lt;encryption key&gt;
        /// </summary>
        public EncryptionKey EncryptionKey { get; set; }

        /// <summary>
        /// a=&lt;attribute&gt;
        /// a=&lt;attribute&gt;:&lt;value&gt;
        /// http://tools.ietf.org/html/rfc4566#section-9
        /// </summary>
        public string Attribute_Range => GetAttributeValue(AttributeType.range, string.Empty);

        /// <summary>
        /// #m=&lt;media&gt; &lt;port&gt; &lt;transport&gt; &lt;fmt&gt;
        /// #i=&lt;media title&gt;
        /// #c=&lt;nettype&gt; &lt;addrtype&gt; &lt;connection-address&gt;
        /// *b=&lt;bwtype&gt;:&lt;bandwidth&gt;
        /// *k=&lt;method&gt;
        /// *k=&lt;method&gt;:&lt;encryption key&gt;
        /// *a=&lt;attribute&gt;
        /// *a=&lt;attribute&gt;:&lt;value&gt;
        /// </summary>
        private object mediaDescriptionLock = new object();
        /// <summary>
        /// Keeps media sections in the order their "m=" lines appeared, which decides which video
        /// section GetVideoMediaDescription returns first.
        /// </summary>
        private List<MediaDescription> mediaDescriptions = new List<MediaDescription>();

        /// <summary>
        /// Returns the first section whose media name equals "video" ignoring case, so "m=VIDEO
        /// ..." matches too; false with null otherwise. Parse sets MediaNameAndTransportAddress on
        /// every section it adds.
        /// </summary>
        public bool GetVideoMediaDescription(out MediaDescription mdVideo)
        {
            lock (mediaDescriptionLock)
            {
                foreach (var description in mediaDescriptions)
                {
                    if (string.Equals(description.MediaNameAndTransportAddress.Media, "video", StringComparison.OrdinalIgnoreCase))
                    {
                        mdVideo = description;
                        return true;
                    }
                }
            }

            mdVideo = null;
            return false;
        }

        public void AddTimeDescription(TimeDescription td)
        {
            // Null is ignored rather than stored, so the list never holds null.
            if(td == null) return;
            
            lock (timeDescriptionLock)
            {
                timeDescriptions.Add(td);
            }
        }

        public void AddMediaDescription(MediaDescription md)
        {
            // Null is ignored here too, which keeps GetVideoMediaDescription from reading a null
            // entry.
            if (md == null) return;

            lock (mediaDescriptionLock)
            {
                mediaDescriptions.Add(md);
            }
        }
    }

    internal class SessionDescription
    {
        public SessionDescription()
        {
        }

        /// <summary>
        /// Skips only zero-length lines, lower-cases the field letter and returns the text after
        /// the letter and its equals sign: "M=video 0 RTP/AVP 96" gives 'm' and "video 0 RTP/AVP
        /// 96". At the end of input it returns false with '\0' and "".
        /// </summary>
        private static bool GetNextNonEmptyLine(StringReader sReader, out char fieldType, out string value)
        {
            string line = null;
            do
            {
                line = sReader.ReadLine();
                if (line == null)
                {
                    fieldType = '\0';
                    value = "";
                    return false;
                }
            }
            while (line == "");

            fieldType = char.ToLower(line[0]);
            value = line.Substring(2);
            return true;
        }

        /// <summary>
        /// Each call builds one new Sdes from the whole body and appends it to sdesCollection, so
        /// repeated calls add up. The loop always holds one line of lookahead in fieldType and
        /// value. Most cases use that line and read the next one at the bottom, while the "t=" and
        /// "m=" cases read ahead themselves and continue, so the line that ended their group is
        /// dispatched rather than lost. Field letters not in the switch are dropped.
        /// </summary>
        public void Parse(string messageBody)
        {
            // A null, empty or whitespace-only body adds nothing to the collection.
            if (string.IsNullOrWhiteSpace(messageBody)) return;

            StringReader sReader = new StringReader(messageBody);
            char fieldType;
            string value;
            Sdes currDesc = new Sdes();
            bool bLineRead = GetNextNonEmptyLine(sReader, out fieldType, out value);
            while(bLineRead)
            {
                switch(fieldType)
                {
                    case 'v':
                        currDesc.ProtocolVersion = value;
                        break;
                    case 'o':
                        currDesc.Origin = new Origin(value);
                        break;
                    case 's':
                        currDesc.SessionName = value;
                        break;
                    case 'i':
                        currDesc.SessionInformation = value;
                        break;
                    case 'u':
                        currDesc.URIOfDescription = value;
                        break;
                    case 'e':
                        currDesc.EmailAddress = value;
                        break;
                    case 'p':
                        currDesc.PhoneNumber = value;
                        break;
                    case 'c':
                        currDesc.ConnectionInformation = new ConnectionData(value);
                        break;
                    case 'b':
                        currDesc.BandwidthInformation = new BandwidthInformation(value);
                        break;
                    // Consecutive "r=" lines are attached to this time description; the first
                    // other line, or end of input, ends the group and stays in fieldType and value
                    // for the next pass.
                    case 't':
                        var td = new TimeDescription();
                        td.TimeTheSessionActive = new Times(value);
                        do
                        {
                            bLineRead = GetNextNonEmptyLine(sReader, out fieldType, out value);
                            if (bLineRead == false || fieldType != 'r') break;
                            
                            td.RepeatTimes.Add(new RepeatInterval(value));
                        } while (true);
                        currDesc.AddTimeDescription(td);
                        // Skips the read at the bottom of the loop, which would otherwise discard
                        // the line already read ahead.
                        continue;
                    case 'z':
                        currDesc.TimeZoneAdjustment = new TimeZoneAdjustment(value);
                        break;
                    case 'k':
                        currDesc.EncryptionKey = new EncryptionKey(value);
                        break;
                    // Attributes seen before any "m=" line belong to the session, such as the
                    // "range" value read by Attribute_Range.
                    case 'a':
                        DescriptionAttribute att = null;
                        if (DescriptionAttribute.CreateAttribute(value, out att))
                        {
                            currDesc.AddAttribute(att);
                        }
                        break;
                    // Every line after "m=" belongs to this section until a field other than i, c,
                    // b, k or a appears, so another "m=" line closes it and starts the next. For
                    // "m=video ...", "a=rtpmap:96 H264/90000", "a=fmtp:96 ...", "m=audio ..." the
                    // video section gets two attributes and the audio line is dispatched next.
                    case 'm':
                        MediaDescription mediaDesc = new MediaDescription(currDesc);
                        mediaDesc.MediaNameAndTransportAddress = new MediaAnnouncement(value);
                        bool bOtherField = false;
                        do
                        {
                            bLineRead = GetNextNonEmptyLine(sReader, out fieldType, out value);
                            // At end of input bLineRead stays false, so once the section is added
                            // the continue also ends the outer loop.
                            if (bLineRead == false) break;
                            switch (fieldType)
                            {
                                case 'i':
                                    mediaDesc.MediaTitle = value;
                                    break;
                                case 'c':
                                    mediaDesc.ConnectionInformation = new ConnectionData(value);
                                    break;
                                case 'b':
                                    mediaDesc.BandwidthInformation = new BandwidthInformation(value);
                                    break;
                                case 'k':
                                    mediaDesc.EncryptionKey = new EncryptionKey(value);
                                    break;
                                case 'a':
                                    DescriptionAttribute matt = null;
                                    if (DescriptionAttribute.CreateAttribute(value, out matt))
                                    {
                                        mediaDesc.AddAttribute(matt);
                                    }
                                    break;
                                default:
                                    bOtherField = true;
                                    break;
                            }
                        } while (!bOtherField);
                        currDesc.AddMediaDescription(mediaDesc);
                        continue;
                }
                bLineRead = GetNextNonEmptyLine(sReader, out fieldType, out value);
            }
            // The description is published only after the whole body has been read, under the lock
            // the getters use.
            lock (this.sdesCollectionLock)
            {
                sdesCollection.Add(currDesc);
            }
            sReader.Close();
        }

        /// <summary>
        /// Set by the first successful GetVideoMedia and never cleared, so once a video section is
        /// found later Parse calls do not change which one the getters use.
        /// </summary>
        private MediaDescription _videoMediaDescription = null;

        private List<Sdes> sdesCollection = new List<Sdes>();
        private object sdesCollectionLock = new object();

        /// <summary>
        /// Searches the descriptions in parse order and returns the first video section. The out
        /// argument writes straight into the cache field; a failed search writes null there, so the
        /// next call searches again. The cached read happens before taking the lock.
        /// </summary>
        public bool GetVideoMedia(out MediaDescription mdVideo)
        {
            if(_videoMediaDescription != null)
            {
                mdVideo = _videoMediaDescription;
                return true;
            }

            lock (this.sdesCollectionLock)
            {
                foreach(var sdes in sdesCollection)
                {
                    if (sdes.GetVideoMediaDescription(out this._videoMediaDescription))
                    {
                        mdVideo = _videoMediaDescription;
                        return true;
                    }
                }
            }
            mdVideo = null;
            return false;
        }

        /// <summary>
        /// Returns 0 when there is no video section but 640 when one exists without usable fmtp
        /// data, so 0 signals that no video was found.
        /// </summary>
        public int Width
        {
            get
            {
                MediaDescription mdVideo = null;
                if(GetVideoMedia(out mdVideo))
                    return mdVideo.Width;
                return 0;
            }
        }

        /// <summary>
        /// Same rule as Width: 0 without a video section, otherwise the section's height with 480
        /// as its fallback.
        /// </summary>
        public int Height
        {
            get
            {
                MediaDescription mdVideo = null;
                if (GetVideoMedia(out mdVideo))
                    return mdVideo.Height;
                return 0;
            }
        }

        /// <summary>
        /// 0.0 when no video section exists; otherwise the value comes from the section's framerate
        /// attribute.
        /// </summary>
        public double FrameRate
        {
            get
            {
                MediaDescription mdVideo = null;
                if(GetVideoMedia(out mdVideo))
                {
                    return mdVideo.Attribute_Framerate;
                }
                return 0.0;
            }
        }

        /// <summary>
        /// Trace: "m=video 0 RTP/AVP 96" with "a=rtpmap:96 H264/90000" gives first format "96",
        /// payload type 96, a matching rtpmap and encoding "H264", so the result is "AVC1". Any
        /// other case yields an empty string.
        /// </summary>
        public string EncoderID
        {
            get
            {
                MediaDescription md = null;
                if (GetVideoMedia(out md))
                {
                    var formats = md.MediaNameAndTransportAddress.MediaFormats;
                    // 256 lies outside the 0 to 127 RTP payload type range, so with no formats
                    // listed a regular rtpmap cannot match. A first format that is not a number
                    // makes TryParse write 0 instead.
                    var payloadType = 256;
                    if(formats != null && formats.Length > 0)
                        int.TryParse(md.MediaNameAndTransportAddress.MediaFormats[0], out payloadType);
                    DescriptionAttribute att = null;
                    if (md.GetAttribute(AttributeType.rtpmap, out att))
                    {
                        var rtpMap = (RtpmapAttribute)att;
                        // The rtpmap must describe the first listed format; an rtpmap for another
                        // payload type gives an empty result.
                        if (rtpMap.PayloadType == payloadType)
                        {
                            var encoding = rtpMap.EncodingName;
                            // "H264", ignoring case, maps to "AVC1"; names starting with "MP4V",
                            // such as "MP4V-ES", map to "MPEG4".
                            if (string.Equals(encoding, "H264", StringComparison.OrdinalIgnoreCase))
                                return "AVC1";
                            if (encoding.StartsWith("MP4V", StringComparison.OrdinalIgnoreCase))
                                return "MPEG4";
                        }
                    }
                }
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// t=&lt;start-time&gt; &lt;stop-time&gt;
    /// r=&lt;repeat interval&gt; &lt;active duration&gt; &lt;offsets from start-time&gt;
    /// </summary>
    internal class TimeDescription
    {
        /// <summary>
        /// Holds one "t=" line; RepeatTimes gathers the "r=" lines that Parse found directly after
        /// it, in order.
        /// </summary>
        public Times TimeTheSessionActive { get; set; }

        public List<RepeatInterval> RepeatTimes => repeatTimes;

        private List<RepeatInterval> repeatTimes = new List<RepeatInterval>();
    }

    internal class Times
    {
        UInt64 start;
        UInt64 stop;

        /// <summary>
        /// Needs exactly two tokens: "1000 2000" gives start 1000 and stop 2000, kept as raw
        /// numbers with no conversion. Any other count, or a token that does not parse, leaves the
        /// value 0.
        /// </summary>
        public Times(string line)
        {
            var tokens = line.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 2)
            {
                UInt64.TryParse(tokens[0], out start);
                UInt64.TryParse(tokens[1], out stop);
            }
        }

        public UInt64 Start => start;

        public UInt64 Stop => stop;
    }

    internal class TimeBase
    {
        /// <summary>
        /// Reads one optional trailing unit letter (s, m, h or d, lower case only) and parses the
        /// rest as a double in the current culture: "90m" is 90 minutes, "2h" is 2 hours, "3600" is
        /// 3600 seconds and "-1h" is minus one hour. Text that does not parse, including "" or a
        /// bare unit letter, yields TimeSpan.Zero.
        /// </summary>
        protected TimeSpan ConvertToTimespan(string value)
        {
            TimeSpan timespan = new TimeSpan();
            string unit = string.Empty;
            int len = value.Length;
            if (value.EndsWith("s"))
                unit = "s";
            if (value.EndsWith("m"))
                unit = "m";
            if (value.EndsWith("h"))
                unit = "h";
            if (value.EndsWith("d"))
                unit = "d";
            // A string has only one last character, so at most one unit check matches and exactly
            // one letter is cut off.
            if (unit.Length > 0)
                len--;
            
            var strValue = value.Substring(0, len);
            
            double d = 0.0;
            if (double.TryParse(strValue, out d))
            {
                switch (unit)
                {
                    case "":
                    case "s":
                        timespan = TimeSpan.FromSeconds(d);
                        break;
                    case "m":
                        timespan = TimeSpan.FromMinutes(d);
                        break;
                    case "h":
                        timespan = TimeSpan.FromHours(d);
                        break;
                    case "d":
                        timespan = TimeSpan.FromDays(d);
                        break;
                }
            }
            return timespan;
        }
    }

    /// <summary>
    /// z=&lt;adjustment time&gt; &lt;offset&gt; &lt;adjustment time&gt; &lt;offset&gt; ....
    /// </summary>
    internal class TimeZoneAdjustment : TimeBase
    {
        Dictionary<UInt64, TimeSpan> adjtimeoffsetpairs = new Dictionary<UInt64, TimeSpan>();

        /// <summary>
        /// Reads tokens in pairs, timestamp then offset: "1000 -1h 2000 0" gives key 1000 with
        /// minus one hour and key 2000 with zero. An odd final token is ignored, a timestamp that
        /// does not parse becomes key 0, and a repeated timestamp makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public TimeZoneAdjustment(string line)
        {
            var tokens = line.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < tokens.Length / 2; i++)
            {
                UInt64 NTPTimestamp = 0;
                UInt64.TryParse(tokens[i * 2], out NTPTimestamp);
                adjtimeoffsetpairs.Add(NTPTimestamp, ConvertToTimespan(tokens[i * 2 + 1]));
            }
        }

        public Dictionary<UInt64, TimeSpan> AdjustmentPairs => adjtimeoffsetpairs;
    }
}
