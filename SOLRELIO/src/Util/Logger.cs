/*
 * Serializes calls to two log4net loggers, an application log and an optional traffic log, chosen
 * per call by LogType. The constructors name the loggers after the LogType values, set the LogFile
 * and Date context properties and load the XML configuration. Each method forwards to the chosen
 * logger only when that level is enabled. Messages of type Traffic are dropped when the traffic
 * logger was not created.
 */
using System;
using System.Globalization;
using System.IO;

using SOLRELIO.Util;
using log4net;
using log4net.Config;

namespace SOLRELIO.Util
{
    public class Logger : ILogger
    {
        /// <summary>
        /// Every LogType other than Traffic is written here.
        /// </summary>
        private readonly ILog _AppLog = null;
        /// <summary>
        /// Stays null unless the four-argument constructor is used.
        /// </summary>
        private readonly ILog _TrafficLog = null;


        /// <summary>
        /// The logger names are the ToString of the LogType values, so logger sections in the
        /// configuration are matched by those names.
        /// </summary>
        public Logger(string logFileName, string logConfigPath, LogType appType)
        {
            _AppLog = log4net.LogManager.GetLogger(appType.ToString());
            // LogFile and Date are set before XmlConfigurator.Configure loads the file, so
            // appenders built from it can already read them. The Date value is fixed when this
            // runs and sits only on the constructing thread's context.
            log4net.GlobalContext.Properties["LogFile"] = logFileName;
            // Clears cached culture data before the configuration is loaded, so culture-dependent
            // output reflects the current system settings.
            CultureInfo.CurrentCulture.ClearCachedData();
            log4net.ThreadContext.Properties["Date"] = System.DateTime.Now;
            log4net.Config.XmlConfigurator.Configure(new FileInfo(logConfigPath));
        }
        /// <summary>
        /// Chains to the three-argument constructor, so the configuration is loaded there before
        /// the traffic logger is fetched.
        /// </summary>
        public Logger(string logFileName, string logConfigPath, LogType appType, LogType trafficType)
            : this(logFileName, logConfigPath,appType)
        {
            _TrafficLog = log4net.LogManager.GetLogger(trafficType.ToString());
        }

        #region ILogger Members
        public void Debug(string message, LogType type)
        {
            // Every method locks on this instance, so calls from different threads write one at a
            // time, and any outside code locking the same Logger object shares that lock.
            lock (this)
            {
                // Nothing is written when the chosen logger is missing or Debug is disabled for
                // it.
                if (type == LogType.Traffic)
                {
                    if (_TrafficLog != null)
                    {
                        if (_TrafficLog.IsDebugEnabled)
                        {
                            _TrafficLog.Debug(message);
                        }
                    }
                }
                else
                {
                    if (_AppLog != null)
                    {
                        if (_AppLog.IsDebugEnabled)
                        {
                            _AppLog.Debug(message);
                        }
                    }

                }
            }
        }

        public void Info(string message, LogType type)
        {
            lock (this)
            {
                if (type == LogType.Traffic)
                {
                    if (_TrafficLog != null)
                    {
                        if (_TrafficLog.IsInfoEnabled)
                        {
                            _TrafficLog.Info(message);
                        }
                    }
                }
                else
                {
                    if (_AppLog != null)
                    {
                        if (_AppLog.IsInfoEnabled)
                        {
                            _AppLog.Info(message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps to log4net's Warn level.
        /// </summary>
        public void Warning(string message, LogType type)
        {
            lock (this)
            {
                if (type == LogType.Traffic)
                {
                    if (_TrafficLog != null)
                    {
                        if (_TrafficLog.IsWarnEnabled)
                        {
                            _TrafficLog.Warn(message);
                        }
                    }
                }
                else
                {
                    if (_AppLog != null)
                    {
                        if (_AppLog.IsWarnEnabled)
                        {
                            _AppLog.Warn(message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Errors reach the application log for every non-Traffic type, which is where calls
        /// passing LogType.Application end up.
        /// </summary>
        public void Error(string message, LogType type)
        {
            lock (this)
            {
                if (type == LogType.Traffic)
                {
                    if (_TrafficLog != null)
                    {
                        if (_TrafficLog.IsErrorEnabled)
                        {
                            _TrafficLog.Error(message);
                        }
                    }
                }
                else
                {
                    if (_AppLog != null)
                    {
                        if (_AppLog.IsErrorEnabled)
                        {
                            _AppLog.Error(message);
                        }
                    }
                }
            }
        }

        public void Fatal(string message, LogType type)
        {
            lock (this)
            {
                if (type == LogType.Traffic)
                {
                    if (_TrafficLog != null)
                    {
                        if (_TrafficLog.IsFatalEnabled)
                        {
                            _TrafficLog.Fatal(message);
                        }
                    }
                }
                else
                {
                    if (_AppLog != null)
                    {
                        if (_AppLog.IsFatalEnabled)
                        {
                            _AppLog.Fatal(message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs the message and the exception at Fatal level, so it is written only when Fatal is
        /// enabled.
        /// </summary>
        public void Exception(string message, Exception ex, LogType type)
        {
            lock (this)
            {
                if (type == LogType.Traffic)
                {
                    if (_TrafficLog != null)
                    {
                        if (_TrafficLog.IsFatalEnabled)
                        {
                            _TrafficLog.Fatal(message, ex);
                        }
                    }
                }
                else
                {
                    if (_AppLog != null)
                    {
                        if (_AppLog.IsFatalEnabled)
                        {
                            _AppLog.Fatal(message, ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Block entry and exit markers are written at Info level and follow the same routing as
        /// Info.
        /// </summary>
        public void EnterBlockMessage(string message, LogType type)
        {
            lock (this)
            {
                if (type == LogType.Traffic)
                {
                    if (_TrafficLog != null)
                    {
                        if (_TrafficLog.IsInfoEnabled)
                        {
                            _TrafficLog.Info(message);
                        }
                    }
                }
                else
                {
                    if (_AppLog != null)
                    {
                        if (_AppLog.IsInfoEnabled)
                        {
                            _AppLog.Info(message);
                        }
                    }
                }
            }
        }

        public void LeaveBlockMessage(string message, LogType type)
        {
            lock (this)
            {
                if (type == LogType.Traffic)
                {
                    if (_TrafficLog != null)
                    {
                        if (_TrafficLog.IsInfoEnabled)
                        {
                            _TrafficLog.Info(message);
                        }
                    }
                }
                else
                {
                    if (_AppLog != null)
                    {
                        if (_AppLog.IsInfoEnabled)
                        {
                            _AppLog.Info(message);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
