// Stand-in for the report server SDK (its client libraries and, in process, its servers), which
// can't be had here. See Servers.cs for what runs. This file: the SDK's logging, handed on to log4net.
using System;
using log4net;

namespace BusinessObjects.Foundation.Logging
{
    public interface ILogger
    {
        bool IsDebugEnabled();
        bool IsInfoEnabled();
        bool IsWarnEnabled();
        bool IsErrorEnabled();
        void Debug(string message);
        void Info(string message);
        void Warn(string message);
        void Warn(string message, Exception e);
        void Error(string message);
        void Error(string message, Exception e);
        /// <summary>A failed assertion is logged as an error.</summary>
        void AssertTrue(bool condition, string message);
        void AssertNotNull(object value, string name);
    }

    public static class LoggerManager
    {
        public static ILogger GetLogger(Type type) { return GetLogger(type.FullName); }
        public static ILogger GetLogger(string name) { return new Log4netLogger(LogManager.GetLogger(typeof(LoggerManager).Assembly, name)); }
    }

    internal class Log4netLogger : ILogger, BusinessObjects.Enterprise.Tracing.Internal.ITracer
    {
        private readonly ILog m_log;
        internal Log4netLogger(ILog log) { m_log = log; }
        public bool IsDebugEnabled() { return m_log.IsDebugEnabled; }
        public bool IsInfoEnabled() { return m_log.IsInfoEnabled; }
        public bool IsWarnEnabled() { return m_log.IsWarnEnabled; }
        public bool IsErrorEnabled() { return m_log.IsErrorEnabled; }
        public void Debug(string message) { m_log.Debug(message); }
        public void Info(string message) { m_log.Info(message); }
        public void Warn(string message) { m_log.Warn(message); }
        public void Warn(string message, Exception e) { m_log.Warn(message, e); }
        public void Error(string message) { m_log.Error(message); }
        public void Error(string message, Exception e) { m_log.Error(message, e); }
        public void AssertTrue(bool condition, string message) { if (!condition) m_log.Error("Assertion failed: " + message); }
        public void AssertNotNull(object value, string name) { if (value == null) m_log.Error("Assertion failed: " + name + " is null"); }
        public void Assert(bool condition, string message) { AssertTrue(condition, message); }
    }
}

namespace BusinessObjects.Enterprise.Tracing.Internal
{
    public interface ITracer
    {
        void Assert(bool condition, string message);
        void Error(string message);
    }

    public static class EnterpriseTraceManager
    {
        public static ITracer getLogger(Type type) { return (ITracer)BusinessObjects.Foundation.Logging.LoggerManager.GetLogger(type); }
    }
}
