using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using Microsoft.Win32;
using qualelia.CaptureCAM.Utility;

namespace qualelia.evriZa
{
	/// <summary>
	/// The support-file window: packs the Manager's log folder (below the user's application data) into a time-stamped zip file, in the folder
	/// used last time or in one the user picks.
	/// </summary>
	public class SupportFileForm : Form
	{
		private const string RegistryKey = "Software\\qualelia\\garreNix-CAM\\evriZa";
		private const string LastPathValue = "LastPath";

		/// <summary>Writes the support file into the folder used last time; false when there is none.</summary>
		public bool SetLastPath()
		{
			string lastPath = null;
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryKey))
				if (key != null)
					lastPath = key.GetValue(LastPathValue) as string;
			if (string.IsNullOrEmpty(lastPath) || !Directory.Exists(lastPath))
				return false;
			CreateSupportFile(lastPath);
			return true;
		}

		/// <summary>Asks for a folder, writes the support file there and remembers the folder.</summary>
		public void SetCustomPath()
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				if (dialog.ShowDialog(this) != DialogResult.OK)
					return;
				CreateSupportFile(dialog.SelectedPath);
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RegistryKey))
					key.SetValue(LastPathValue, dialog.SelectedPath);
			}
		}

		public string CreateSupportFile(string folder)
		{
			string file = Path.Combine(folder, string.Format("SupportFile_{0:yyyyMMdd_HHmmss}.zip", DateTime.Now));
			string logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "qualelia", "garreNix", "Manager", "log");
			using (ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create))
			{
				if (Directory.Exists(logFolder))
					foreach (string log in Directory.GetFiles(logFolder))
					{
						using (Stream source = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
						using (Stream target = zip.CreateEntry(Path.GetFileName(log)).Open())
							source.CopyTo(target);
					}
			}
			return file;
		}
	}
}
