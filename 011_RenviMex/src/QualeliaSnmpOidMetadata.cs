/*
 * Holds the display and MIB text for one OID. The OID is fixed after construction, while the
 * caption, MIB name and description can change. The copy constructor copies each field and shares
 * the same Oid object.
 */
namespace RenviMex
{
    public class QualeliaSnmpOidMetadata
    {
        public static char ParentWildcard { get; } = '~';

        public QualeliaSnmpOid Oid { get; private set; }
        public string GuiCaption { get; set; }
        public string MibName { get; set; }
        public string MibDescription { get; set; }

        public QualeliaSnmpOidMetadata(QualeliaSnmpOid oid, string mibName = null, string mibDescription = null, string guiCaption = null)
        {
            Oid = oid;
            MibName = mibName;
            GuiCaption = guiCaption;
            MibDescription = mibDescription;
        }

        public QualeliaSnmpOidMetadata(QualeliaSnmpOidMetadata md)
        {
            Oid = md.Oid;
            MibName = md.MibName;
            GuiCaption = md.GuiCaption;
            MibDescription = md.MibDescription;
        }

        public override string ToString()
        {
            // Null fields print as empty text; MibName "x" with the others null gives "x, , ".
            return $"{MibName}, {MibDescription}, {GuiCaption}";
        }
    }
}
