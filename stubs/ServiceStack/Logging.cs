// Stands in for the ServiceStack framework (not served): its logging facade (ServiceStack.Logging)
// and the log4net adapter (ServiceStack.Logging.Log4Net), which hands every call to log4net. Only
// the members the device code uses.
using System;
using System.IO;
using System.Reflection;

namespace ServiceStack.Logging
{
    /// <summary>A logger.</summary>
    public interface ILog
    {
        void Debug(object message);

        void Debug(object message, Exception exception);

        void Info(object message);

        void Info(object message, Exception exception);

        void Warn(object message);

        void Warn(object message, Exception exception);

        void Error(object message);

        void Error(object message, Exception exception);
    }

    /// <summary>Makes the loggers.</summary>
    public interface ILogFactory
    {
        ILog GetLogger(Type type);

        ILog GetLogger(string typeName);
    }

    /// <summary>The loggers of the application, from the factory it sets (none: nothing is logged).</summary>
    public static class LogManager
    {
        public static ILogFactory LogFactory { get; set; }

        public static ILog GetLogger(Type type)
        {
            return LogFactory?.GetLogger(type) ?? NullLog.Instance;
        }

        public static ILog GetLogger(string typeName)
        {
            return LogFactory?.GetLogger(typeName) ?? NullLog.Instance;
        }

        private class NullLog : ILog
        {
            public static readonly NullLog Instance = new NullLog();

            public void Debug(object message) { }

            public void Debug(object message, Exception exception) { }

            public void Info(object message) { }

            public void Info(object message, Exception exception) { }

            public void Warn(object message) { }

            public void Warn(object message, Exception exception) { }

            public void Error(object message) { }

            public void Error(object message, Exception exception) { }
        }
    }
}

namespace ServiceStack.Logging.Log4Net
{
    /// <summary>Loggers of log4net, configured from an XML file (watched for changes).</summary>
    public class Log4NetFactory : ILogFactory
    {
        public Log4NetFactory(string log4NetConfigurationFile)
        {
            var repository = log4net.LogManager.GetRepository(Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly());
            log4net.Config.XmlConfigurator.ConfigureAndWatch(repository, new FileInfo(log4NetConfigurationFile));
        }

        public ILog GetLogger(Type type)
        {
            return new Log4NetLogger(log4net.LogManager.GetLogger(type));
        }

        public ILog GetLogger(string typeName)
        {
            return new Log4NetLogger(log4net.LogManager.GetLogger(Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly(), typeName));
        }
    }

    /// <summary>A log4net logger.</summary>
    public class Log4NetLogger : ILog
    {
        private readonly log4net.ILog log;

        public Log4NetLogger(log4net.ILog log)
        {
            this.log = log;
        }

        public void Debug(object message) { log.Debug(message); }

        public void Debug(object message, Exception exception) { log.Debug(message, exception); }

        public void Info(object message) { log.Info(message); }

        public void Info(object message, Exception exception) { log.Info(message, exception); }

        public void Warn(object message) { log.Warn(message); }

        public void Warn(object message, Exception exception) { log.Warn(message, exception); }

        public void Error(object message) { log.Error(message); }

        public void Error(object message, Exception exception) { log.Error(message, exception); }
    }
}
