/*
 * SAC validation error kinds, and an item that carries its error type and message.
 */
namespace qualelia.CaptureCAM.ViewModel.ServerConfig.SAC
{
    public enum SACErrorType
    {
        None = 0,
        LicenseEmptyClientName,
        RangeFromBiggerThanTo
    }

    interface IValidationItem
    {
        string ErrorMessage { get; }
        SACErrorType ErrorType { get; set; }
    }
}
