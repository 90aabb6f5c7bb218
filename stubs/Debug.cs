// Stand-in for the device core SDK's debug/log library (SoldafenDbg); the real one can't be had here.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Calvalin.SOLDAFEN.Debug
{
    /// <summary>
    /// Log level. The callers use several spellings for the same level; each spelling shares the
    /// value of its level, and the levels rise from debug to critical.
    /// </summary>
    public enum Severity
    {
        DEBUG = 0,
        Debug = DEBUG,
        DebugInfo = DEBUG,
        DebugError = DEBUG,
        Trace = DEBUG,
        eVerbose = DEBUG,

        INFO = 1,
        Info = INFO,
        INFORM = INFO,

        WARNING = 2,
        MEDIUM = WARNING,
        Major = WARNING,
        NORMAL = WARNING,

        ERROR = 3,
        Error = ERROR,
        LOG_ERR = ERROR,
        FAULT = ERROR,

        CRITICAL = 4,
        Critical = CRITICAL,
        SOLDAFEN_CRITICAL = CRITICAL,
        Alert = CRITICAL,
        Page = CRITICAL,
        FORCED = CRITICAL
    }

    /// <summary>
    /// The part of the suite a log line comes from. Spellings that differ only in case or prefix
    /// share a value.
    /// </summary>
    public enum Block
    {
        GUI = 0,
        Gui = GUI,
        BLOCK_GUI = 1,
        BlockGui = BLOCK_GUI,
        BLOCK_WM_GUI = 2,

        LOGIC = 3,
        BLOCK_LOGIC = 4,
        LOGIC_CUSTOMIZATION = 5,
        Logic_Threads = 6,

        GPS = 7,
        GPSM = 8,
        GPSManager = 9,
        GIS = 10,

        BLOCK_UTIL = 11,
        BlockUtility = BLOCK_UTIL,

        SMS = 12,
        BLOCK_SMS_OPERATION = 13,
        SOLDAFEN_TRACE_SMS = 14,

        BLOCK_CONNECTION = 15,
        BLOCK_FRAMEWORK = 16,
        BLOCK_NETWORK = 17,
        BLOCK_PROFILES = 18,
        BLOCK_WM_CORE = 19,
        BLO_ProfileManager = 20,
        BL_WM_INITIALIZATION = 21,
        BL_WM_MANAGER = 22,
        BL_WM_STATISTICS = 23,
        BlockApp = 24,
        Monitor = 25,
        SOLDAFEN_IO = 26,
        SOLDAFEN_TRACE_CONTROL_AREA = 27,
        SYSTEM = 28,
        WMINT_calls = 29,
        XML_LOGIC = 30,
        XT_PHONEBOX = 31,
        eMobility = 32
    }

    /// <summary>
    /// Static logger. Every line goes to one log file shared by the programs of the suite
    /// (SoldafenDbg.log in the temporary folder). Logging never throws.
    /// </summary>
    public static class SoldafenDbg
    {
        /// <summary>
        /// Block used by callers that have no block of their own.
        /// </summary>
        public static Block block = Block.LOGIC;

        private static readonly object m_lock = new object();
        private static readonly string m_logFilePath = Path.Combine(Path.GetTempPath(), "SoldafenDbg.log");
        private static readonly int m_processId = Process.GetCurrentProcess().Id;

        public static void Logg(Severity severity, Block block, string source, string format, params object[] args)
        {
            write(levelName(severity), block, source, formatText(format, args));
        }

        public static void LogException(Exception ex, Block block, string source, string format, params object[] args)
        {
            StringBuilder text = new StringBuilder(formatText(format, args));
            if (ex != null)
            {
                text.Append(" | ").Append(ex.GetType().FullName).Append(": ").Append(ex.Message);
                if (ex.StackTrace != null)
                {
                    text.Append(Environment.NewLine).Append(ex.StackTrace);
                }
            }
            write("EXCEPTION", block, source, text.ToString());
        }

        /// <summary>
        /// The format is used as it is when there are no values, so texts that contain braces are
        /// logged unchanged. A format that does not match its values is logged with the values
        /// appended instead of failing.
        /// </summary>
        private static string formatText(string format, object[] args)
        {
            if (format == null)
            {
                format = string.Empty;
            }
            if (args == null || args.Length == 0)
            {
                return format;
            }
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                StringBuilder text = new StringBuilder(format);
                foreach (object arg in args)
                {
                    text.Append(" | ").Append(arg == null ? "null" : arg.ToString());
                }
                return text.ToString();
            }
        }

        private static string levelName(Severity severity)
        {
            switch (severity)
            {
                case Severity.DEBUG:
                    return "DEBUG";
                case Severity.INFO:
                    return "INFO";
                case Severity.WARNING:
                    return "WARNING";
                case Severity.ERROR:
                    return "ERROR";
                case Severity.CRITICAL:
                    return "CRITICAL";
                default:
                    return ((int)severity).ToString();
            }
        }

        private static void write(string level, Block block, string source, string text)
        {
            try
            {
                string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}:{2}] {3} {4} {5}: {6}",
                    DateTime.Now, m_processId, Thread.CurrentThread.ManagedThreadId,
                    level, block, source, text);

                lock (m_lock)
                {
                    // Several programs of the suite log at the same time, so the file is opened
                    // shared and only for the one append.
                    using (FileStream stream = new FileStream(m_logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                    using (StreamWriter writer = new StreamWriter(stream, new UTF8Encoding(false)))
                    {
                        writer.WriteLine(line);
                    }
                }
            }
            catch
            {
                // A log line that cannot be written is dropped.
            }
        }
    }
}
