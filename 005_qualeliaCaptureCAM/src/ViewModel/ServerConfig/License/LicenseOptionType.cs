/*
 * State of a license option: error, not licensed, licensed or demo.
 */
namespace qualelia.CaptureCAM.ViewModel.ServerConfig.License
{

    public enum LicenseOptionType
    {
        Error = 0,
        NotLicensed = 1,
        Licensed = 2,
        Demo = 3
    }
}
