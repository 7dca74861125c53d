/*
 * Identifies products, numbered from 1 so that 0 matches no member; DisplayName gives some members
 * a different text name.
 */
namespace RenviMex
{
    public enum QualeliaSnmpProductId
    {
        [DisplayName("qualeliaPDA")]
        QualeliaPda = 1,
        QualeliaDatCoordinator,
        [DisplayName("qualeliaDaVIS")]
        QualeliaDaVis,
        [DisplayName("qualeliaHD-Server")]
        QualeliaHdServer,
        [DisplayName("qualeliaLicenseService-V2")]
        QualeliaLicenseServiceV2,
        GarreNix,
        QualeliaVision,
        QualeliaLogic,
    }
}
