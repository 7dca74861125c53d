/*
 * Logs exceptions that callers swallow, and formats their messages without throwing. It also
 * resolves paths against the program folder and runs actions on the thread pool. Exceptions from
 * those actions go back into HandleSilent.
 */
using System;
using System.Threading.Tasks;
using qualelia.Logging;
using qualelia.Logging.Loggers;

namespace qualelia.CaptureCAM.Utility
{
	/// <summary>Logging helpers shared by all parts.</summary>
	public static class Logging
	{
		/// <summary>Largest size of a log file before it starts anew.</summary>
		public const long MaximumFileSize = 20L * 1024 * 1024;

		/// <summary>Logs an exception that is handled by carrying on.</summary>
		public static void HandleSilent(this Exception ex, string format, params object[] args)
		{
			// A null exception is ignored, so callers can pass an optional exception without
			// checking it.
			if (ex == null)
				return;
			string message = FormatMessage(format, args);
			if (string.IsNullOrEmpty(message))
				qualeliaLogger.Log(ex);
			else
				qualeliaLogger.Log(ex, message);
		}

		public static string FormatMessage(string format, params object[] args)
		{
			// With no arguments the text is returned unparsed, so braces in a plain message need
			// no escaping.
			if (string.IsNullOrEmpty(format) || args == null || args.Length == 0)
				return format;
			try
			{
				return string.Format(format, args);
			}
			catch (FormatException)
			{
				// Example: ("x {1}", 5) throws FormatException and yields "x {1} 5".
				return format + " " + string.Join(", ", args);
			}
		}

		public static void SetMaximumFileSize(FileLogger logger)
		{
			logger.MaximumFileSize = MaximumFileSize;
		}
	}

	/// <summary>Paths relative to the program's folder.</summary>
	public static class CPath
	{
		public static string GetAbsolutePath(string relativePath)
		{
			// Backslashes become the platform separator first, so a Windows-style relative path
			// also works elsewhere.
			string path = relativePath.Replace('\\', System.IO.Path.DirectorySeparatorChar);
			if (System.IO.Path.IsPathRooted(path))
				return path;
			return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
		}

		public static string RemoveInvalidFilenameChars(string name)
		{
			// Every invalid character is removed, not replaced. Example: "a/b" gives "ab".
			foreach (char c in System.IO.Path.GetInvalidFileNameChars())
				name = name.Replace(c.ToString(), string.Empty);
			return name;
		}
	}

	/// <summary>Runs work on the thread pool without waiting for it; failures are logged.</summary>
	public static class Parallellism
	{
		public static void FireAndForget(this Action action)
		{
			// OnlyOnFaulted runs the continuation only on failure, so t.Exception is non-null
			// there. The task itself is never awaited.
			Task.Run(action).ContinueWith(t => t.Exception.HandleSilent("FireAndForget"), TaskContinuationOptions.OnlyOnFaulted);
		}

		public static void FireAndForget<T>(this Action<T> action, T arg)
		{
			FireAndForget(() => action(arg));
		}

		public static void FireAndForget<T>(EventHandler<T> handler, object sender, T args)
		{
			FireAndForget(() => handler(sender, args));
		}

		public static Task<T> GetCompletedTask<T>(T result)
		{
			return Task.FromResult(result);
		}

		public static Task Delay(int milliseconds)
		{
			return Task.Delay(milliseconds);
		}
	}
}
