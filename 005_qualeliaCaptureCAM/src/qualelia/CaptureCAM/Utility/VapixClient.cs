using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;

namespace qualelia.CaptureCAM.Utility
{
    /// <summary>
    /// A stream profile stored in an Axis camera (group StreamProfile of its parameters): name,
    /// description and the stream settings of its parameter string.
    /// </summary>
    public class StreamProfile
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public Size Resolution { get; set; }
        public int GOP { get; set; }
        public int Framerate { get; set; }
        public int Compression { get; set; }
        public string VideoCodec { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Client of the Axis camera HTTP interface (VAPIX): reads the stream profiles through
    /// /axis-cgi/param.cgi.
    /// </summary>
    public class VapixClient
    {
        public int Timeout { get; set; }

        public VapixClient()
        {
            // In milliseconds. It applies both to getting the response and to each read of it.
            Timeout = 10000;
        }

        /// <summary>address is host or host:port.</summary>
        public bool GetStreamProfiles(string address, string user, string pwd, out List<StreamProfile> profiles)
        {
            // profiles stays null when the request fails. On success the list may be empty.
            profiles = null;
            string text = Request(address, user, pwd, "/axis-cgi/param.cgi?action=list&group=StreamProfile");
            if (text == null)
                return false;

            // Lines like root.StreamProfile.S0.Name=..., .Description=..., .Parameters=videocodec=h264&resolution=1280x720&fps=15
            var byGroup = new SortedDictionary<string, StreamProfile>(StringComparer.Ordinal);
            foreach (string line in text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Split at the first '=' only, because a Parameters value itself holds '=' and
                // '&'.
                int eq = line.IndexOf('=');
                if (eq <= 0)
                    continue;
                string[] key = line.Substring(0, eq).Trim().Split('.');
                // Only four-part keys whose second part is StreamProfile are used; other groups
                // and deeper keys are skipped.
                if (key.Length != 4 || key[1] != "StreamProfile")
                    continue;
                string value = line.Substring(eq + 1).Trim();
                StreamProfile profile;
                // Whichever line of a profile comes first creates it, so the lines may arrive in
                // any order.
                if (!byGroup.TryGetValue(key[2], out profile))
                    byGroup[key[2]] = profile = new StreamProfile();
                switch (key[3])
                {
                    case "Name":
                        profile.Name = value;
                        break;
                    case "Description":
                        profile.Description = value;
                        break;
                    case "Parameters":
                        SetParameters(profile, value);
                        break;
                }
            }
            profiles = new List<StreamProfile>();
            // Profiles come out in ordinal key order, so S10 precedes S2. Profiles without a Name
            // line are dropped.
            foreach (StreamProfile profile in byGroup.Values)
                if (!string.IsNullOrEmpty(profile.Name))
                    profiles.Add(profile);
            return true;
        }

        private static void SetParameters(StreamProfile profile, string parameters)
        {
            // Names are matched without regard to case, and values are kept as sent. A value that
            // does not parse leaves its field unchanged, which is 0 on a new profile.
            foreach (string pair in parameters.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq <= 0)
                    continue;
                string name = pair.Substring(0, eq).ToLowerInvariant();
                string value = pair.Substring(eq + 1);
                int number;
                switch (name)
                {
                    case "resolution":
                        // "1280x720" or "1280X720" gives 1280 by 720. Any other form leaves
                        // Resolution unset.
                        string[] wh = value.ToLowerInvariant().Split('x');
                        int w, h;
                        if (wh.Length == 2 && int.TryParse(wh[0], out w) && int.TryParse(wh[1], out h))
                            profile.Resolution = new Size(w, h);
                        break;
                    case "videokeyframeinterval":
                        if (int.TryParse(value, out number))
                            profile.GOP = number;
                        break;
                    case "fps":
                        if (int.TryParse(value, out number))
                            profile.Framerate = number;
                        break;
                    case "compression":
                        if (int.TryParse(value, out number))
                            profile.Compression = number;
                        break;
                    case "videocodec":
                        profile.VideoCodec = value;
                        break;
                }
            }
        }

        /// <summary>Returns the response text, or null when the camera answered with an error.</summary>
        private string Request(string address, string user, string pwd, string pathAndQuery)
        {
            // address goes into the URL unchanged, over plain http.
            var request = (HttpWebRequest)WebRequest.Create(new Uri("http://" + address + pathAndQuery));
            request.Timeout = Timeout;
            request.ReadWriteTimeout = Timeout;
            // Credentials are sent only with a user name, and a null password becomes empty.
            if (!string.IsNullOrEmpty(user))
                request.Credentials = new NetworkCredential(user, pwd ?? string.Empty);
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch (WebException ex)
            {
                // Only WebException is caught, so error statuses, timeouts and connection failures
                // give null. Any other exception reaches the caller.
                Logging.HandleSilent(ex, "VapixClient request {0}", pathAndQuery);
                return null;
            }
        }
    }
}
