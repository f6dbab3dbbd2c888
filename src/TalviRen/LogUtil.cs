/*
 * Sets up NLog output by adding console or file rules to whatever configuration is already active,
 * then reassigning LogManager.Configuration so the change takes effect. Because each call builds
 * on the current configuration, console and file logging combine, and each call adds another rule
 * rather than replacing earlier ones.
 */
using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Layouts;
using TalviRen;

namespace TalviRen
{
    public class LogUtil
    {
        public static void SetupConsoleLogging()
        {
            var loggingConfig = GetActiveLoggerConfiguration();

            var consoleTarget = new ConsoleTarget();
            // Local time with its offset, then the message and any exception.
            consoleTarget.Layout = "${date:universalTime=False:format=HH\\:mm\\:ss.fff K} ${message} ${exception}";

            var loggingRule = new LoggingRule("*", LogLevel.Trace, consoleTarget);
            loggingConfig.LoggingRules.Add(loggingRule);

            LogManager.Configuration = loggingConfig;
        }

        public static void SetupFileLogging(string logFilename)
        {
            // Covers every logger at Trace level and above.
            SetupFileLogging(logFilename, LogLevel.Trace, "*");
        }

        public static void SetupFileLogging(string logFilename, LogLevel logLevel, params string[] loggerNamePatterns)
        {
            var loggingConfig = GetActiveLoggerConfiguration();

            var fileTarget = new FileTarget();
            fileTarget.FileName = PathUtil.CombinePaths(Paths.ZenbeTroHomeDir, logFilename);
            fileTarget.Layout = "${date:universalTime=False:format=yyyy-MM-dd HH\\:mm\\:ss.fff K} ${message}";
            var asyncWrapper = new NLog.Targets.Wrappers.AsyncTargetWrapper(fileTarget);
            // When the async queue is full, new messages are dropped rather than blocking the
            // thread that logs.
            asyncWrapper.OverflowAction = NLog.Targets.Wrappers.AsyncTargetWrapperOverflowAction.Discard;

            // One rule per pattern, all sharing one async target; passing no patterns adds no
            // rules.
            foreach (var loggerPattern in loggerNamePatterns)
            {
                var loggingRule = new LoggingRule(loggerPattern, logLevel, asyncWrapper);
                loggingConfig.LoggingRules.Add(loggingRule);
            }


            LogManager.Configuration = loggingConfig;
        }

        public static LoggingConfiguration GetActiveLoggerConfiguration()
        {
            // Null until something has been configured, so start from an empty configuration.
            if (LogManager.Configuration == null)
                return new LoggingConfiguration();
            else
                return LogManager.Configuration;
        }
    }
}
