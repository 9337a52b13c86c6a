using System;
using System.Runtime.CompilerServices;
using log4net;

namespace Utilities.Device
{
	/// <summary>
	/// Wraps a log4net ILog and prefixes every message with the calling member and source line,
	/// as ValvoRo's Log4NetExt does for the QUALETRO side.
	/// </summary>
	public class Log4netExt
	{
		private readonly ILog log;

		public Log4netExt(ILog log)
		{
			this.log = log;
		}

		public void Debug(object message, [CallerMemberName] string callSite = "", [CallerLineNumber] int lineNumber = 0)
		{
			this.log.Debug($"{callSite} | line {lineNumber} | " + message);
		}

		public void Debug(object message, Exception exception, [CallerMemberName] string callSite = "", [CallerLineNumber] int lineNumber = 0)
		{
			this.log.Debug($"{callSite} | line {lineNumber} | " + message, exception);
		}

		public void Error(object message, [CallerMemberName] string callSite = "", [CallerLineNumber] int lineNumber = 0)
		{
			this.log.Error($"{callSite} | line {lineNumber} | " + message);
		}

		public void Error(object message, Exception exception, [CallerMemberName] string callSite = "", [CallerLineNumber] int lineNumber = 0)
		{
			this.log.Error($"{callSite} | line {lineNumber} | " + message, exception);
		}

		public void Fatal(object message, [CallerMemberName] string callSite = "", [CallerLineNumber] int lineNumber = 0)
		{
			this.log.Fatal($"{callSite} | line {lineNumber} | " + message);
		}

		public void Fatal(object message, Exception exception, [CallerMemberName] string callSite = "", [CallerLineNumber] int lineNumber = 0)
		{
			this.log.Fatal($"{callSite} | line {lineNumber} | " + message, exception);
		}
	}
}
