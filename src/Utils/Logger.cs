/*
 * Collects log entries in memory, or, inside the "InstallerAppDomain" domain, sends each message
 * over a named pipe whose name comes from a process environment variable. Both Log overloads can
 * also pass errors on to ErrorReporting. Indentation is tracked per managed thread: an Indent
 * scope raises its thread's depth until it is disposed, and each entry stores its own level plus
 * that depth. GetCurrentLog formats the in-memory entries, and SaveCurrentLog appends them to a
 * file beside the executable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Security.Principal;
using System.Text;
using System.Threading;
using JetBrains.Annotations;
using Quaretix.Installer.Bootstrap.Utils;

namespace Quaretix.Installer.Utils
{
	internal static class Logger
	{
		private const string DefaultSource = "BOOT";

		// Indent level for each thread
		private static readonly Dictionary<int, uint> IndentLevels = new Dictionary<int, uint>();

		/// <summary>
		/// Filled only outside the installer domain and shared across threads, so every access
		/// locks it.
		/// </summary>
		private static readonly List<LogEntry> BootstrapLogEntries = new List<LogEntry>();

		private static uint GetIndentLevel()
		{
			lock (IndentLevels)
			{
				var currentThreadId = Thread.CurrentThread.ManagedThreadId;
				// A thread with no open Indent scope has no key and counts as depth 0.
				return IndentLevels.ContainsKey(currentThreadId) ? IndentLevels[currentThreadId] : 0;
			}
		}

		// ReSharper disable once InconsistentNaming
		public static void Log([NotNull] string message, string source = Logger.DefaultSource, Level level = Level.Info, bool doNotReportError = false, bool reportOnly = false, [CanBeNull] Dictionary<string, byte[]> files = null, uint indentLevel = 0)
		{
			if (!reportOnly)
				LogInternal(new LogEntry {Message = message, Source = source, Level = level, EntryIndentLevel = indentLevel + GetIndentLevel()});

			// Plain messages reach ErrorReporting only at Error level, unless doNotReportError is
			// set; reportOnly forces a report and skips the local log.
			if ((level == Level.Error && !doNotReportError) || reportOnly)
			{
				ErrorReporting.ReportError(message, source, files);
			}
		}

		public static void Log([NotNull] Exception exception, string source = Logger.DefaultSource, bool doNotReportError = false, bool reportOnly = false, [CanBeNull] Dictionary<string, byte[]> files = null, uint indentLevel = 0)
		{
			if (!reportOnly)
				LogInternal(new ExceptionEntry {Exception = exception, Source = source, Level = Level.Error, EntryIndentLevel = indentLevel + GetIndentLevel()});

			// Unlike the message overload, exceptions are reported at any level unless
			// doNotReportError is set without reportOnly.
			if (!doNotReportError || reportOnly)
			{
				ErrorReporting.ReportException(exception, source, files);
			}
		}

		[NotNull]
		public static string GetBreadcrumbs()
		{
			return String.Empty;
		}

		[NotNull]
		public static string GetCurrentLog()
		{
			var logLines = new StringBuilder();

			lock (BootstrapLogEntries)
			{
				foreach (var entry in BootstrapLogEntries)
				{
					logLines.AppendLine(entry.ToString());
				}
			}
			return logLines.ToString();
		}

		public static void SaveCurrentLog()
		{
			try
			{
				var path = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
				// Saving appends to "Quaretix.Installer.Log" beside the executable. Every failure
				// is swallowed so saving never throws.
				if (!String.IsNullOrEmpty(path))
				File.AppendAllText(Path.Combine(path, "Quaretix.Installer.Log"), GetCurrentLog());
			}
			catch
			{
			}
		}

		private static void LogInternal(LogEntry entry)
		{
			if (AppDomain.CurrentDomain.FriendlyName == "InstallerAppDomain")
			{
				try
				{
					var pipeName = Environment.GetEnvironmentVariable("Quaretix.Installer.Bootstrap.LogPipe", EnvironmentVariableTarget.Process);
					using (var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
					{
						// Waits at most 100 ms for the pipe server; a timeout throws, and like any
						// other failure here it drops the entry silently.
						pipe.Connect(100);
						if (pipe.IsConnected)
						{
							using (var writer = new StreamWriter(pipe))
							{
								// Only the message text goes through the pipe; the timestamp,
								// thread, level, source and indent are not sent.
								writer.Write(entry.Message);
							}
						}
					}
				}
				catch
				{
				}
			}
			else
			{
				lock (BootstrapLogEntries) BootstrapLogEntries.Add(entry);
			}
		}

		public class Indent : IDisposable
		{
			private readonly int _threadId;
			private readonly uint _tabs;

			public Indent(uint tabs = 1)
			{
				lock (Logger.IndentLevels)
				{
					_threadId = Thread.CurrentThread.ManagedThreadId;

					// The first scope on a thread creates its entry at 0, and nested scopes add to
					// it, so Indent(2) inside Indent() gives depth 3.
					if (!Logger.IndentLevels.ContainsKey(_threadId))
						Logger.IndentLevels.Add(_threadId, 0);

					_tabs = tabs;
					Logger.IndentLevels[_threadId] += _tabs;
				}
			}

			public void Dispose()
			{
				lock (Logger.IndentLevels)
				{
					Logger.IndentLevels[_threadId] -= _tabs;

					// Removing the key at zero keeps the dictionary from holding entries for
					// threads with no open scope.
					if (Logger.IndentLevels[_threadId] == 0)
						Logger.IndentLevels.Remove(_threadId);
				}
			}
		}

		private class LogEntry
		{
			private DateTime Timestamp { get; } = DateTime.UtcNow;

			/// <summary>
			/// The thread that logged the entry.
			/// </summary>
			private int ThreadId { get; } = Thread.CurrentThread.ManagedThreadId;

			private string _source;

			public virtual string Message { get; set; }

			public string Source
			{
				get { return _source; }
				// Pads short sources to four characters so the bracketed column lines up, so "UI"
				// becomes "UI  "; longer sources are kept whole.
				set { _source = value.PadRight(4); }
			}

			public Level Level { get; set; }

			public uint EntryIndentLevel { get; set; }

			[NotNull]
			public string ToString(bool debugOutput)
			{
				var line = "";

				if (!debugOutput)
				{
					// Log time (same in UTC for all users)
					line += $"{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Environment.UserDomainName}\\{Environment.UserName}] [{System.Diagnostics.Process.GetCurrentProcess().Id:D6}] ";
				}
				else
				{
					line += $"{Timestamp:HH:mm:ss.fff}";
				}

				line += $"[{ThreadId:D3}] [{Level}] [{Source}]:\t";

				// Tabs are the entry's own level plus the indent depth of the logging thread when
				// it logged. For example, an entry with level 1 logged inside two nested Indent
				// scopes gets 3 tabs.
				for (uint i = 0; i < EntryIndentLevel; i++)
				{
					line += '\t';
				}

				line += Message;

				return line;
			}

			public override string ToString()
			{
				return ToString(false);
			}
		}

		private class ExceptionEntry : LogEntry
		{
			public Exception Exception { get; set; }

			/// <summary>
			/// Built from the exception on every read, and null when no exception is set.
			/// </summary>
			[CanBeNull]
			public override string Message => Exception?.ToString();
		}

		public enum Level
		{
			// ReSharper disable once UnusedMember.Local
			Info = 0,
			Warning = 10,
			Error = 20
		}
	}
}
