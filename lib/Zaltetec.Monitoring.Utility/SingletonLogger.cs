/*
 * Filters log messages by level and passes each remaining one to every attached observer. Callers
 * use SingletonLogger.Instance, attach observers once, and call Debug, Info, Error or Fatal; Write
 * drops levels below Severity, builds one LogEventArgs and calls each observer in attach order
 * while holding the list lock. The event log and file observers swallow their own failures; the
 * console observer does not.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Zaltetec.Monitoring.Log
{
    /// <summary>
    /// 日志级别，低于SingletonLogger.Severity的日志不记录
    /// </summary>
    public enum LogSeverity
    {
        /// <summary>
        /// Starting at 1 in ascending order makes the &lt; comparison in Write a level filter.
        /// </summary>
        Debug = 1,
        Info,
        Warning,
        Error,
        Fatal
    }

    /// <summary>
    /// 日志事件参数
    /// </summary>
    public class LogEventArgs : EventArgs
    {
        public LogSeverity Severity { get; private set; }
        public string Message { get; private set; }
        public Exception Exception { get; private set; }
        public DateTime Date { get; private set; }

        public LogEventArgs(LogSeverity severity, string message, Exception exception)
        {
            Severity = severity;
            Message = message;
            Exception = exception;
            // Taken once per Write, so every observer records the same time.
            Date = DateTime.Now;
        }

        public override string ToString()
        {
            // E.g. "... [Error] text - " followed by the exception's ToString, or nothing when
            // there is no exception.
            return string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] {2}{3}", Date, Severity, Message,
                Exception == null ? string.Empty : " - " + Exception);
        }
    }

    /// <summary>
    /// 日志观察者
    /// </summary>
    public interface ILog
    {
        void Log(object sender, LogEventArgs e);
    }

    /// <summary>
    /// 写Windows事件日志
    /// </summary>
    public class ObserverLogToEventlog : ILog
    {
        public void Log(object sender, LogEventArgs e)
        {
            try
            {
                // Error and Fatal become Error entries, the rest Information; any failure to write
                // is ignored.
                EventLog.WriteEntry("Application", e.ToString(),
                    e.Severity >= LogSeverity.Error ? EventLogEntryType.Error : EventLogEntryType.Information);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// 写控制台
    /// </summary>
    public class ObserverLogToConsole : ILog
    {
        public void Log(object sender, LogEventArgs e)
        {
            // Not guarded: an exception here propagates to the logging caller and skips observers
            // attached later.
            Console.WriteLine(e.ToString());
        }
    }

    /// <summary>
    /// 追加写日志文件
    /// </summary>
    public class ObserverLogToFile : ILog
    {
        private readonly string fileName;
        private readonly object fileLock = new object();

        public ObserverLogToFile(string fileName)
        {
            this.fileName = fileName;
        }

        public void Log(object sender, LogEventArgs e)
        {
            // The lock is per instance, so two instances on the same file do not coordinate.
            lock (fileLock)
            {
                try
                {
                    // Opens, appends and closes the file for every entry.
                    File.AppendAllText(fileName, e.ToString() + Environment.NewLine);
                }
                catch (Exception)
                {
                }
            }
        }
    }

    /// <summary>
    /// 全局日志：按级别过滤后分发给已附加的观察者
    /// </summary>
    public sealed class SingletonLogger
    {
        /// <summary>
        /// The constructor sets Debug, so everything is logged until Severity is raised.
        /// </summary>
        private static readonly SingletonLogger instance = new SingletonLogger();
        private readonly List<ILog> observers = new List<ILog>();

        private SingletonLogger()
        {
            Severity = LogSeverity.Debug;
        }

        public static SingletonLogger Instance
        {
            get { return instance; }
        }

        public LogSeverity Severity { get; set; }

        /// <summary>
        /// No duplicate check: attaching the same observer twice logs each message twice.
        /// </summary>
        public void Attach(ILog observer)
        {
            lock (observers)
            {
                observers.Add(observer);
            }
        }

        #region 各级日志
        public void Debug(string message)
        {
            Write(LogSeverity.Debug, message, null);
        }

        public void Info(string message)
        {
            Write(LogSeverity.Info, message, null);
        }

        public void Error(string message)
        {
            Write(LogSeverity.Error, message, null);
        }

        public void Error(string message, Exception e)
        {
            Write(LogSeverity.Error, message, e);
        }

        public void Fatal(string message)
        {
            Write(LogSeverity.Fatal, message, null);
        }
        #endregion

        private void Write(LogSeverity severity, string message, Exception e)
        {
            // E.g. with Severity at Error, Debug and Info calls return here.
            if (severity < Severity)
            {
                return;
            }
            LogEventArgs args = new LogEventArgs(severity, message, e);
            // Observers run while the lock is held, so Attach on another thread waits until they
            // finish.
            lock (observers)
            {
                foreach (ILog observer in observers)
                {
                    observer.Log(this, args);
                }
            }
        }
    }
}
