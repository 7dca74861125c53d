using System;

namespace qualelia.OnvifLib.Rtp
{
    /// <summary>
    /// One session participant known by its SSRC: whether it sends, when it was last seen and when
    /// its BYE arrived (DateTime.MinValue when none).
    /// </summary>
    struct rtcp_member_item
    {
        public uint ssrc;
        public bool sender;
        public DateTime last_seen;
        public DateTime bye_received;
    }
}
