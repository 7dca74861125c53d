using System;
using System.IO;
using System.Linq;

namespace qualelia.Utility
{
	/// <summary>Moves a file aside under a time-stamped name before it is written anew.</summary>
	public static class FileBackup
	{
		/// <summary>
		/// Renames <paramref name="fileName"/> to <c>prefix_yyyyMMdd_HHmmss.ext</c> in <paramref name="backupDir"/>
		/// and deletes the oldest backups of that prefix past <paramref name="maxBackups"/>; past
		/// <paramref name="maxAgeDays"/> days (when given) a backup goes too.
		/// </summary>
		public static void Backup(string fileName, string backupDir, string prefix, int maxBackups, int maxAgeDays = 0)
		{
			Directory.CreateDirectory(backupDir);
			if (File.Exists(fileName))
			{
				string target = Path.Combine(backupDir, string.Format("{0}_{1:yyyyMMdd_HHmmss}{2}", prefix, File.GetLastWriteTime(fileName), Path.GetExtension(fileName)));
				if (File.Exists(target))
					File.Delete(target);
				File.Move(fileName, target);
			}
			var backups = new DirectoryInfo(backupDir).GetFiles(prefix + "_*")
				.OrderByDescending(f => f.LastWriteTime).ToList();
			for (int i = 0; i < backups.Count; i++)
			{
				if (i >= maxBackups || (maxAgeDays > 0 && backups[i].LastWriteTime < DateTime.Now.AddDays(-maxAgeDays)))
					backups[i].Delete();
			}
		}
	}
}
