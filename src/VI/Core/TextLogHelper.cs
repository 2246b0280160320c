using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using System;
using System.IO;
using System.Text;

namespace VI.Core
{
    /// <summary>
    /// Makes log4net loggers that write to Log/&lt;folder&gt;/&lt;fileName&gt; under the application's base folder.
    /// </summary>
    public static class TextLogHelper
    {
        private static readonly object Sync = new object();

        /// <summary>
        /// The logger named in the setting, with one file appender rolled by size; a second call
        /// for the same name returns the same logger and adds no second appender.
        /// </summary>
        public static ILog Create(TextLogWriterSetting setting)
        {
            lock (Sync)
            {
                ILog log = LogManager.GetLogger(typeof(TextLogHelper).Assembly, setting.LoggerName);
                Logger logger = (Logger)log.Logger;
                if (logger.GetAppender(setting.LoggerName) == null)
                {
                    PatternLayout layout = new PatternLayout("%date [%thread] %-5level %message%newline");
                    layout.ActivateOptions();
                    RollingFileAppender appender = new RollingFileAppender
                    {
                        Name = setting.LoggerName,
                        File = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", setting.Folder, setting.FileName),
                        AppendToFile = true,
                        RollingStyle = RollingFileAppender.RollingMode.Size,
                        MaxFileSize = setting.MaxFileSize,
                        MaxSizeRollBackups = 10,
                        StaticLogFileName = true,
                        Encoding = Encoding.UTF8,
                        Layout = layout
                    };
                    appender.ActivateOptions();
                    logger.AddAppender(appender);
                    logger.Hierarchy.Configured = true;
                }
                return log;
            }
        }
    }
}
