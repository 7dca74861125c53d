/*
 * Checks that a file logger set to Info drops a Debug line and writes a Warning line, with {ln}
 * rendered as the upper-case level name.
 */
using System.IO;
using qualelia.Logging;
using Xunit;

namespace qualelia.Tests
{
	public class LoggingTests
	{
		[Fact]
		public void FileLoggerWritesTheLinesAtOrAboveItsLevel()
		{
			// The random directory is not created by the test itself.
			string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "log.txt");
			var logger = Logger.CreateFileLogger(file, "[{ln}] {msg}");
			logger.Level = Level.Info;
			qualeliaLogger.Logger = logger;
			logger.Open();
			qualeliaLogger.DebugFormat("hidden {0}", 1);
			qualeliaLogger.LogFormat(Level.Warning, "shown {0}", 2);
			logger.Close();
			// Resetting the shared logger keeps later tests in the process from writing to this
			// closed file logger.
			qualeliaLogger.Logger = null;
			Assert.Equal(new[] { "[WARNING] shown 2" }, File.ReadAllLines(file));
		}
	}
}
