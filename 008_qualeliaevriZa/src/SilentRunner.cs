namespace qualelia.evriZa
{
	public static class SilentRunner
	{
		public static void CreateSupportFile()
		{
			using (Form1 form1 = new Form1())
			{
				// Custom path is only set when setting the last path returns false.
				if (!form1.SetLastPath())
				{
					form1.SetCustomPath();
				}
			}
		}
	}
}
