// The host's data interfaces of the viewer (qualelia.Client.Data): channels, their data and the
// providers that hand them out. Written from their callers in 005, 013 and 014.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace qualelia.Client.Data
{
    /// <summary>
    /// Kinds of channel an id can name.
    /// </summary>
    public enum ChannelType
    {
        Unknown,
        Analog,
        Event,
        Time,
        String,
        Signal,
        Combi,
        TechnologyCurve,
        VideoServer,
        // a camera is the view's signal: dropped (Signal) or added (Camera) it becomes a tile
        Camera = Signal,
        Video = Camera,
    }

    /// <summary>
    /// Kinds of data provider a channel tree may list.
    /// </summary>
    [Flags]
    public enum DataProviderType
    {
        None = 0,
        Cam = 1,
    }

    /// <summary>
    /// A time span in ticks; -1 marks an open end.
    /// </summary>
    public struct TimeRange
    {
        public long Begin;
        public long End;

        public TimeRange(long begin, long end)
        {
            Begin = begin;
            End = end;
        }
    }

    /// <summary>
    /// A channel as the host names it.
    /// </summary>
    public interface IChannel
    {
        string IdString { get; }
        string Name { get; }
        int Timebase { get; }
    }

    /// <summary>
    /// A camera channel: its server and camera id.
    /// </summary>
    public interface ICameraChannel
    {
        string Name { get; }
        string Camera { get; }
        string VideoServer { get; }
    }

    /// <summary>
    /// Walks the samples of a time range.
    /// </summary>
    public interface IChannelDataIterator
    {
        bool IsEob();
        void NextPoint();
        long CurrentX { get; }
        double CurrentDouble { get; }
    }

    /// <summary>
    /// The data of a channel.
    /// </summary>
    public interface IChannelData
    {
        long Timebase { get; }
        long GetLong(long timestamp);
        double GetDouble(long timestamp);
        IChannelDataIterator Read(ref TimeRange range);
    }

    /// <summary>
    /// A referenced channel handed out by a data provider.
    /// </summary>
    public interface IChannelInfo
    {
        string Id { get; }
        bool Valid { get; }
        IChannel Channel { get; }
        IChannelData Data { get; }
        IChannelData CloneData();
    }

    /// <summary>
    /// A channel info that knows the provider it came from (index into the AdvanceInfo array).
    /// </summary>
    public interface IChannelInfo2 : IChannelInfo
    {
        int ProviderId { get; }
    }

    /// <summary>
    /// Walks the texts of a time range.
    /// </summary>
    public interface ITextChannelDataIterator
    {
        long CurrentX { get; }
        string CurrentValue { get; }
    }

    /// <summary>
    /// The texts of a text channel.
    /// </summary>
    public interface ITextChannelData
    {
        ITextChannelDataIterator Read(TimeRange range);
    }

    /// <summary>
    /// A text channel (overlay text).
    /// </summary>
    public interface ITextChannelInfo : IChannelInfo
    {
        ITextChannelData GetTextData();
    }

    /// <summary>
    /// A text channel that may show images instead of text.
    /// </summary>
    public interface ITextChannelInfo3 : ITextChannelInfo
    {
        bool IsImage { get; }
        int MaxLength { get; }
    }

    /// <summary>
    /// Hands out reference-counted channel infos by id.
    /// </summary>
    public interface IDataProvider
    {
        IChannelInfo[] AddReferences(string[] ids);
        void RemoveReferences(string[] ids);
    }

    /// <summary>
    /// A data provider giving channel infos with their provider id.
    /// </summary>
    public interface IDataProvider2 : IDataProvider
    {
        bool AddReferencesEx(string[] ids, out IChannelInfo2[] infos);
    }

    /// <summary>
    /// Writes values to channels of the host.
    /// </summary>
    public interface IChannelDataWriter
    {
        void WriteChannelValue(string id, float value);
        void WriteTextChannelValue(string id, string value);
    }

    /// <summary>
    /// Reads what an id names without referencing it.
    /// </summary>
    public interface IChannelIdParser
    {
        ChannelType GetChannelType(string id);
        string GetDisplayName(string id);
        bool IsDigital(string id);
        int GetChannelDimension(string id);
        Image GetImage(string id);
        ImageList GetChannelImageList();
        string GetChannelIdFromClipboard(IDataObject dataObject);
    }

    /// <summary>
    /// Gives the channel object of an id.
    /// </summary>
    public interface IChannelPropertiesProvider
    {
        IChannel GetChannel(string id);
    }

    /// <summary>
    /// An object that receives its channel info when a two-pass reference change ends.
    /// </summary>
    public interface TwoPassProvidable
    {
        IChannelInfo2 ChannelInfo { set; }
    }
}
