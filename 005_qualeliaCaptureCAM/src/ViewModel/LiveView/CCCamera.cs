/*
 * Models a camera channel. It is either built from its parts or from a channel id string that
 * ParseChannelId splits into server, name and id. An error camera carries a message instead and
 * shows that message in the tree. The same object supplies cell text to the virtual tree and drag
 * text and image for drag and drop. Upgrade and downgrade rewrite the channel id and parse it
 * again.
 */
using System;
using qualelia.Logging;
using qualelia.CaptureCAM.Util;
using qualelia.CaptureCAM.Utility;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace qualelia.CaptureCAM.ViewModel.LiveView
{
    /// <summary>
    /// A camera channel shown in the tree and dragged between views. A channel id has the form
    /// server~name~id, with a qualelia\ prefix on the server part for Qualelia servers.
    /// </summary>
    public class CCCamera : TreeList.IVirtualTreeListData, IDraggableObject
    {
        public const char ChannelSeparator = '~';
        #region public members

        public string Name { get; set; }
        public string Id { get; set; }
        public string ChannelId { get; set; }
        /// <summary>
        /// Set only by ParseChannelId, either to the passed server or to a new CCServer built from
        /// the first channel part.
        /// </summary>
        public CCServer ServerInfo { get; private set; }

        // Use these parameter only for search
        public string ServerName => ServerInfo == null ? "" : ServerInfo.Name;
        public string ServerHost => ServerInfo == null ? "" : ServerInfo.Host;
        public bool? IsQualeliaServer => ServerInfo?.IsQualeliaServer;

        public bool SuccessfullyParsedFromChannel { get; private set; }
        /// <summary>
        /// Host plus Id, e.g. host "cam1" and Id "7" give "cam1~7"; empty while no server is known.
        /// </summary>
        public string Key { get { return ServerInfo == null ? "" : ServerInfo.Host + ChannelSeparator + Id; } }

        public bool IsErrorCam { get { return !string.IsNullOrEmpty(ErrorMsg); } }
        public string ErrorMsg { get; private set; }
        public bool IsEnabled { get; set; }

        /// <summary>
        /// The leading line break lets a multi-line dump start on its own line inside a log entry;
        /// ToString leaves it out.
        /// </summary>
        public string DumpInfo(bool withEnter = true)
        {
            string enter = withEnter ? "\r\n" : "";
            return $"{enter}" +
                $"Name = <<{Name}>>\r\n" +
                $"Id = <<{Id}>>\r\n" +
                $"ChannelId = <<{ChannelId}>>\r\n" +
                $"SuccessfullyParsedFromChannel = <<{SuccessfullyParsedFromChannel}>>\r\n" +
                $"IsErrorCam = <<{IsErrorCam}>>\r\n" +
                $"ErrorMsg = {ErrorMsg}";
        }
        public override string ToString() { return DumpInfo(withEnter: false); }

        #endregion

        #region ctor

        /// <summary>
        /// The string is parsed as a channel id, not stored as an error.
        /// </summary>
        public CCCamera(string id)
            : this(id, false, null)
        { }

        public CCCamera(string servername, string camname, string camid, bool isQualeliaServer)
            : this(servername, camname, camid, isQualeliaServer, null)
        { }

        /// <summary>
        /// An empty camid falls back to camname, e.g. ("srv", "Door", "", true) builds
        /// "qualelia\srv~Door~Door". Any failure leaves the object as an error camera with the init
        /// error text.
        /// </summary>
        public CCCamera(string servername, string camname, string camid, bool isQualeliaServer, CCServer srv)
        {
            try
            {
                if (string.IsNullOrEmpty(servername))
                    throw new Exception("No servername");
                if (string.IsNullOrEmpty(camname))
                    throw new Exception("No camname");
                if (string.IsNullOrEmpty(camid))
                    camid = camname;

                // The prefix is added only once, so a servername already starting with qualelia\
                // is kept as it is.
                string qualelia = isQualeliaServer && !servername.StartsWith(@"qualelia\") ? @"qualelia\" : string.Empty;
                string id = $"{qualelia}{servername}{ChannelSeparator}{camname}{ChannelSeparator}{camid}";

                ParseChannelId(id, srv);
            }
            catch (Exception ex)
            {
                // Any failure turns the object into an error camera; Name, Id and ServerInfo may
                // stay unset.
                ex.HandleWithErrorForm(Properties.Resources.ErrorMsg_Init_Camera, "CCCamera ctor");
                ErrorMsg = Properties.Resources.ErrorMsg_Init_Camera;
            }
        }


        /// <summary>
        /// With isErrorCam the string becomes the error message and nothing is parsed, so Name
        /// stays null.
        /// </summary>
        public CCCamera(string id, bool isErrorCam, CCServer srv)
        {
            if (!isErrorCam)
                ParseChannelId(id, srv);
            else
                ErrorMsg = id;
        }

        /// <summary>
        /// Prefixes the current ChannelId and parses it again with a new server object, e.g.
        /// "srv~Door~7" becomes "qualelia\srv~Door~7". A camera without ServerInfo is upgraded too.
        /// </summary>
        public void UpgradeToQualeliaServer()
        {
            // exit if this is an qualelia Server
            if (ServerInfo != null && ServerInfo.IsQualeliaServer) return;

            ParseChannelId($@"qualelia\{ChannelId}", null);
        }

        public void DowngradeQualeliaServer()
        {
            // exit if this is an normal (non-qualelia) Server
            if (ServerInfo != null && !ServerInfo.IsQualeliaServer) return;

            // The camera name is used as both name and id, because the Qualelia id is not kept for
            // a normal server.
            var s = ServerName;
            // Without a server name nothing is changed.
            if (!string.IsNullOrEmpty(s))
                ParseChannelId($@"{s}{ChannelSeparator}{Name}{ChannelSeparator}{Name}", null);
        }

        /// <summary>
        /// ChannelId is always replaced, even when parsing stops early. With fewer than two parts,
        /// the previous Name, Id and ServerInfo stay as they were. "srv~Door" gives Name and Id
        /// "Door", and parts after the third are ignored.
        /// </summary>
        private void ParseChannelId(string id, CCServer srv)
        {
            ChannelId = id;
            if (string.IsNullOrEmpty(id))
                return;

            try
            {
                var split = id.Split(new[] { ChannelSeparator });
                if (split.Length < 2)
                    return;

                // Ugly, but if the server already exists, then do not create a new one
                ServerInfo = srv ?? new CCServer(split[0], true);
                Name = split[1];
                if (split.Length > 2)
                    Id = split[2];
                else
                    Id = split[1];
                SuccessfullyParsedFromChannel = true;
            }
            catch (Exception e)
            {
                qualeliaLogger.Log(e, "CCCamera ParseChannelId");
                Name = null;
                Id = null;
                ServerInfo = null;
                SuccessfullyParsedFromChannel = false;
            }
        }

        #endregion ctor

        #region public static

        /// <summary>
        /// Requires at least one separator, the same condition under which ParseChannelId gets two
        /// parts to work with.
        /// </summary>
        public static bool CanParse(string channelId)
        {
            return !string.IsNullOrEmpty(channelId) && channelId.CountCharOccurences(ChannelSeparator) > 0;
        }

        #endregion

        #region virtual members

        public void VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo info)
        {
            // Error cameras show their message instead of a name.
            info.CellData = IsErrorCam ? ErrorMsg : Name;
        }

        public void VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo info)
        {
            // Cameras are leaves with no child nodes.
            info.Children = null;
        }

        /// <summary>
        /// Edits in the tree are always cancelled, so names cannot be changed there.
        /// </summary>
        public void VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo info) { info.Cancel = true; }

        #endregion

        #region IDraggableObject

        public System.Drawing.Image DragImage => TreeImages.GetImage(TreeImageIndex.Camera);
        public string DragText => Name;
        public bool AllowDrag =>  true;

        #endregion
    }

}
