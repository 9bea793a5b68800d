/*
 * Builds the default logger by joining a file logger and a trace logger into one composite,
 * setting its level from the debugging options, then opening it and registering it under the
 * shared name that code such as XmlDataManager looks up.
 */
using Certes.Diagnostics;
using Certes.Diagnostics.Loggers;

using Certes.AuctionSearcher.Client.UI;

namespace Certes.AuctionSearcher.Client.DEBUG
{
    public class Log
    {
        /// <summary>
        /// Only static members, so no instances are made.
        /// </summary>
        private Log() {}

        public static CompositeLogger CreateDefaultLogger()
        {
            FileLogger flog = Logger.CreateFileLogger(Constants.LOG_FILE_DIR + Constants.LOG_FILE_NAME);
            TraceLogger tlog = Logger.CreateTraceLogger();
            
            flog.IsArchivingEnabled = true;
            flog.ArchiveDirectoryPath = Constants.LOG_FILE_DIR;
            flog.IsBufferingEnabled = false;
            flog.MaximumFileSize = 100000;
            
            CompositeLogger log = Logger.CreateCompositeLogger(flog, tlog);
            log.Level = UI.ToolsOptions.DebuggingOptions.LoggingLevel;

            log.Open();
            log.RegisterAs(Constants.LOG_NAME_DEFAULT_LOGGER);

            return log;
        }
    }
}
