/*
 * One directory object as the picker read it: display name, sAMAccountName, the domain it was
 * searched in and the raw objectSid. ToString gives the display name.
 */
namespace qualelia.CaptureCAM.Utility.AD
{
    /// <summary>
    /// A user or group found in the domain.
    /// </summary>
    public class ADObject
    {
        public ADObject(string name, string logonName, string domain, byte[] sid)
        {
            Name = name;
            LogonName = logonName;
            Domain = domain;
            SID = sid;
        }

        public string Name { get; private set; }
        public string LogonName { get; private set; }
        public string Domain { get; private set; }
        /// <summary>
        /// Binary objectSid, or null when the search result had none.
        /// </summary>
        public byte[] SID { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
