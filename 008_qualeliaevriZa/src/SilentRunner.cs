/*
 * Tries a SupportFileForm's last path, uses a custom path when that returns false, then disposes
 * the form.
 */
namespace qualelia.evriZa
{
	public static class SilentRunner
	{
		public static void CreateSupportFile()
		{
			using (SupportFileForm supportFileForm = new SupportFileForm())
			{
				if (!supportFileForm.SetLastPath())
				{
					supportFileForm.SetCustomPath();
				}
			}
		}
	}
}
