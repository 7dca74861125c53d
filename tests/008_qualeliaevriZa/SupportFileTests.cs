/*
 * Checks that SilentRunner.CreateSupportFile writes exactly one SupportFile_*.zip into the folder
 * stored as LastPath under the current user's registry key, and that the zip holds a file put into
 * the client's log folder.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.Win32;
using qualelia.CaptureCAM.Utility;
using qualelia.evriZa;
using Xunit;

namespace qualelia.Tests
{
	public class SupportFileTests
	{
		/// <summary>The support file holds the Manager's log files (the folder its logger writes to).</summary>
		[Fact]
		public void SupportFileGoesToTheLastFolderWithTheLogs()
		{
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			// The log folder may not exist yet on a test machine; CreateDirectory does nothing if
			// it does.
			Directory.CreateDirectory(ClientPath.GetAbsolutePath("log"));
			File.WriteAllText(Path.Combine(ClientPath.GetAbsolutePath("log"), "support-test.txt"), "line");
			// The support file goes to the folder in this value, so a fresh random folder is
			// written here first.
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\qualelia\\garreNix-CAM\\evriZa"))
				key.SetValue("LastPath", folder);

			SilentRunner.CreateSupportFile();

			// Single fails unless exactly one zip matches, so the file name must start with
			// SupportFile_ and end in .zip.
			string zip = Directory.GetFiles(folder, "SupportFile_*.zip").Single();
			using (ZipArchive archive = ZipFile.OpenRead(zip))
				Assert.Contains(archive.Entries, e => e.Name == "support-test.txt");
		}
	}
}
