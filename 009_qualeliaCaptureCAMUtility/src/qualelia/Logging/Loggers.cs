using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace qualelia.Logging.Loggers
{
	/// <summary>
	/// Writes events as lines into one file; starts a new file when the day changes (archiving the old
	/// one when MakeDailyArchive is set) or when the file outgrows MaximumFileSize.
	/// </summary>
	public class FileLogger : Logger
	{
		private StreamWriter writer;
		private DateTime day;

		public string FileName { get; private set; }
		public string DailyString { get; set; }
		public bool MakeDailyArchive { get; set; }
		public int MaximumArchiveFiles { get; set; } = 10;
		public int MaximumZipFiles { get; set; } = 10;
		public long MaximumFileSize { get; set; }

		public FileLogger(string fileName)
		{
			FileName = fileName;
		}

		public override void Open()
		{
			string dir = Path.GetDirectoryName(FileName);
			if (!string.IsNullOrEmpty(dir))
				Directory.CreateDirectory(dir);
			OpenWriter();
			base.Open();
		}

		// A file whose stream is closed already (its finalizer ran first, when a context is finalized
		// at exit) has nothing left to write.
		public override void Close()
		{
			base.Close();
			if (writer != null && writer.BaseStream.CanWrite)
				writer.Dispose();
			writer = null;
		}

		private void OpenWriter()
		{
			writer = new StreamWriter(new FileStream(FileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite), Encoding.UTF8);
			day = DateTime.Today;
			if (!string.IsNullOrEmpty(DailyString))
				writer.Write(DailyString);
		}

		protected override void Write(Event e)
		{
			if (writer == null)
				return;
			if (e.Timestamp.Date != day || (MaximumFileSize > 0 && writer.BaseStream.Length > MaximumFileSize))
				Roll();
			writer.WriteLine(EventFormatter.Format(e));
			if (!IsBufferingEnabled)
				writer.Flush();
		}

		protected override void FlushWritten()
		{
			if (writer != null && writer.BaseStream.CanWrite)
				writer.Flush();
		}

		private void Roll()
		{
			writer.Dispose();
			if (MakeDailyArchive)
			{
				string archive = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(FileName)),
					Path.GetFileNameWithoutExtension(FileName) + "_" + day.ToString("yyyyMMdd") + ".zip");
				if (File.Exists(archive))
					File.Delete(archive);
				using (ZipArchive zip = ZipFile.Open(archive, ZipArchiveMode.Create))
					zip.CreateEntryFromFile(FileName, Path.GetFileName(FileName));
			}
			File.Delete(FileName);
			OpenWriter();
		}
	}

	/// <summary>Hands every event on to each of its loggers.</summary>
	public class CompositeLogger : Logger
	{
		private readonly Logger[] loggers;

		public CompositeLogger(Logger[] loggers)
		{
			this.loggers = loggers;
		}

		public override void Open()
		{
			foreach (Logger l in loggers)
				l.Open();
			base.Open();
		}

		public override void Close()
		{
			base.Close();
			foreach (Logger l in loggers)
				l.Close();
		}

		protected override void Write(Event e)
		{
			foreach (Logger l in loggers)
				l.Log(e);
		}
	}
}
