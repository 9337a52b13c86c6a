/*
 * Wraps a log4net logger so that every message is prefixed with the calling member and source
 * line, which the compiler fills in through the caller-info attributes. Each level has a plain
 * overload and one that takes an exception. The level flags and the underlying ILogger are passed
 * straight through.
 */
using System;
using System.Runtime.CompilerServices;
using log4net;
using log4net.Core;

namespace ValvoRo.Utils
{
    public class Log4NetExt
    {
        private readonly ILog log;

        public Log4NetExt(ILog log)
        {
            this.log = log;
        }

        /// <summary>
        /// The prefix string is built on every call even when the level is off, so callers can
        /// check these flags first to avoid that cost.
        /// </summary>
        public bool IsDebugEnabled => this.log.IsDebugEnabled;

        public bool IsInfoEnabled => this.log.IsInfoEnabled;

        public bool IsWarnEnabled => this.log.IsWarnEnabled;

        public bool IsErrorEnabled => this.log.IsErrorEnabled;

        public bool IsFatalEnabled => this.log.IsFatalEnabled;

        /// <summary>
        /// Logging through Logger directly bypasses the call-site prefix.
        /// </summary>
        public ILogger Logger => this.log.Logger;

        /// <summary>
        /// A second string argument binds to callSite, not to the message; leave callSite and
        /// lineNumber to the compiler.
        /// </summary>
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

        public void Error(object message, Exception exception, [CallerMemberName] string callSite = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            this.log.Error($"{callSite} | line {lineNumber} | " + message, exception);
        }

        public void Fatal(object message, [CallerMemberName] string callSite = "", [CallerLineNumber] int lineNumber = 0)
        {
            this.log.Fatal($"{callSite} | line {lineNumber} | " + message);
        }

        public void Fatal(object message, Exception exception, [CallerMemberName] string callSite = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            this.log.Fatal($"{callSite} | line {lineNumber} | " + message, exception);
        }

        public void Info(object message, [CallerMemberName] string callSite = "", [CallerLineNumber] int lineNumber = 0)
        {
            this.log.Info($"{callSite} | line {lineNumber} | " + message);
        }

        public void Info(object message, Exception exception, [CallerMemberName] string callSite = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            this.log.Info($"{callSite} | line {lineNumber} | " + message, exception);
        }

        public void Warn(object message, [CallerMemberName] string callSite = "", [CallerLineNumber] int lineNumber = 0)
        {
            this.log.Warn($"{callSite} | line {lineNumber} | " + message);
        }

        public void Warn(object message, Exception exception, [CallerMemberName] string callSite = "",
            [CallerLineNumber] int lineNumber = 0)
        {
            this.log.Warn($"{callSite} | line {lineNumber} | " + message, exception);
        }
    }
}
