/*
 * Logs leveled events through a shared base class. Log drops events below Level, then writes each
 * event at once or queues it until the buffer fills, a timer fires, or Flush or Close runs.
 * Subclasses supply Write, and FlushWritten, which runs after each flush. qualeliaLogger forwards
 * static calls to one logger that must be set and opened first.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using qualelia.Logging.EventFormatters;
using qualelia.Logging.Loggers;

namespace qualelia.Logging
{
	/// <summary>Severity of a log event; a logger writes the events at or above its own level.</summary>
	public sealed class Level
	{
		/// <summary>
		/// Filtering compares ID only. A logger at Warning (3) writes Warning and Exception and
		/// drops Debug and Info, while All (0) lets every event through.
		/// </summary>
		public static readonly Level All = new Level(0, "ALL");
		public static readonly Level Debug = new Level(1, "DEBUG");
		public static readonly Level Info = new Level(2, "INFO");
		public static readonly Level Warning = new Level(3, "WARNING");
		public static readonly Level Exception = new Level(4, "EXCEPTION");

		public int ID { get; private set; }
		public string Name { get; private set; }

		private Level(int id, string name)
		{
			ID = id;
			Name = name;
		}

		public override string ToString()
		{
			return Name;
		}
	}

	/// <summary>One log entry with the context it was raised in.</summary>
	public class Event
	{
		public Level Level { get; private set; }
		public DateTime Timestamp { get; private set; }
		public string Message { get; private set; }
		public int ThreadId { get; private set; }
		public string ThreadName { get; private set; }

		public Event(Level level, string message)
		{
			Level = level;
			Message = message;
			// Time and thread are taken when the event is created, so a buffered event written
			// later keeps the moment and thread of the Log call.
			Timestamp = DateTime.Now;
			ThreadId = Thread.CurrentThread.ManagedThreadId;
			ThreadName = Thread.CurrentThread.Name ?? string.Empty;
		}
	}

	/// <summary>
	/// Base of all loggers: filters by level, buffers when asked and hands each event to Write.
	/// </summary>
	public abstract class Logger
	{
		private readonly List<Event> buffer = new List<Event>();
		private Timer flushTimer;

		public Level Level { get; set; } = Level.All;
		public bool IsBufferingEnabled { get; set; }
		public bool IsContextEnabled { get; set; }
		public int BufferSize { get; set; } = 100;
		public int AutoFlushInterval { get; set; }
		public PatternEventFormatter EventFormatter { get; set; } = new PatternEventFormatter("{ts} [{ln}] {msg}");
		public bool IsOpen { get; private set; }

		public static FileLogger CreateFileLogger(string fileName, string pattern)
		{
			return new FileLogger(fileName) { EventFormatter = new PatternEventFormatter(pattern) };
		}

		public static Logger CreateCompositeLogger(params Logger[] loggers)
		{
			return new CompositeLogger(loggers);
		}

		public virtual void Open()
		{
			IsOpen = true;
			// The auto-flush timer is made only here, from the settings at Open. It calls Flush on
			// a thread-pool thread, and the buffer lock keeps that call apart from Log.
			if (IsBufferingEnabled && AutoFlushInterval > 0)
				flushTimer = new Timer(_ => Flush(), null, AutoFlushInterval, AutoFlushInterval);
		}

		public virtual void Close()
		{
			if (flushTimer != null)
				flushTimer.Dispose();
			flushTimer = null;
			Flush();
			IsOpen = false;
		}

		public void Log(Level level, string message)
		{
			Log(new Event(level, message));
		}

		public virtual void Log(Event e)
		{
			if (e.Level.ID < Level.ID)
				return;
			if (!IsBufferingEnabled)
			{
				// Even without buffering, the lock is taken, so each Write runs under the buffer
				// lock, as it does in Flush.
				lock (buffer)
					Write(e);
				return;
			}
			bool full;
			lock (buffer)
			{
				buffer.Add(e);
				// With BufferSize 100, the hundredth queued event triggers the flush, and a
				// BufferSize of 0 or less flushes on every event. Flush runs after this lock is
				// left and takes it again.
				full = buffer.Count >= BufferSize;
			}
			if (full)
				Flush();
		}

		public virtual void Flush()
		{
			lock (buffer)
			{
				foreach (Event e in buffer)
					Write(e);
				buffer.Clear();
				FlushWritten();
			}
		}

		protected abstract void Write(Event e);

		protected virtual void FlushWritten()
		{
		}
	}

	/// <summary>The process-wide logger that the program sets at start.</summary>
	public static class qualeliaLogger
	{
		public static Logger Logger { get; set; }

		public static void Log(Level level, string message)
		{
			Logger logger = Logger;
			// The property is read once into a local, so the check and the call use the same
			// logger. Nothing is logged until a logger is set and opened.
			if (logger != null && logger.IsOpen)
				logger.Log(level, message);
		}

		public static void Log(string message)
		{
			Log(Level.Info, message);
		}

		public static void Log(Exception ex)
		{
			Log(Level.Exception, ex.ToString());
		}

		public static void Log(Exception ex, string message)
		{
			Log(Level.Exception, message + ": " + ex);
		}

		public static void LogFormat(Level level, string format, params object[] args)
		{
			// With no arguments the format is logged unchanged, so braces in a plain message never
			// reach string.Format, which would throw on "{x}".
			Log(level, args == null || args.Length == 0 ? format : string.Format(format, args));
		}

		public static void DebugFormat(string format, params object[] args)
		{
			LogFormat(Level.Debug, format, args);
		}
	}
}

namespace qualelia.Logging.EventFormatters
{
	/// <summary>Formats an event by a pattern: {ts} time, {ln} level, {ti} thread id, {tn} thread name, {msg} text.</summary>
	public class PatternEventFormatter
	{
		public string Pattern { get; private set; }

		public PatternEventFormatter(string pattern)
		{
			Pattern = pattern;
		}

		public string Format(Event e)
		{
			// {msg} is replaced last, so token text inside a message stays literal. Timestamps
			// carry milliseconds.
			return Pattern.Replace("{ts}", e.Timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff"))
				.Replace("{ln}", e.Level.Name)
				.Replace("{ti}", e.ThreadId.ToString())
				.Replace("{tn}", e.ThreadName)
				.Replace("{msg}", e.Message);
		}
	}
}
