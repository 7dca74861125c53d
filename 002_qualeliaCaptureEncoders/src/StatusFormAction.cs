/*
 * Enumerates the six actions a status form can be asked to perform.
 */
namespace qualelia.Capture.Encoders
{
	internal enum StatusFormAction
	{
		/// <summary>
		/// Being first, this is zero and the enum's default value.
		/// </summary>
		ShowForm,
		HideIcon,
		ShowError,
		UpdateLog,
		ToggleAutoStart,
		DisableElevation
	}
}
