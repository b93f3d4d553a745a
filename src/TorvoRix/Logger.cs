/*
 * A single shared logger appends timestamped, level-tagged lines to a file under Logs in the
 * current directory and echoes each line to the console. A level is written only when its bit is
 * set in LogLevel, which starts with all four bits on; SetLogLevel replaces the whole mask.
 */
using System;
using System.IO;

namespace TorvoRix
{
    public sealed class Logger
    {
        private static readonly Logger _instance;
        private string LogFile;

        // bit flags : 1 = Debug, 2 = Info, 4 = Warn, 8 = Error
        private int LogLevel = 15;

        public static Logger Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// The static constructor builds the single instance the first time Logger is used.
        /// </summary>
        static Logger()
        {
            _instance = new Logger();
        }

        private Logger()
        {
            Create();
        }

        private bool Create()
        {
            string logDir = Environment.CurrentDirectory + "\\Logs";
            // The file name is computed once, when the instance is built, so a long run keeps
            // writing to the yyyyMMdd-HH.log of its starting hour.
            LogFile = logDir + "\\" + DateTime.Now.ToString("yyyyMMdd-HH") + ".log";

            DirectoryInfo dirInfo = new DirectoryInfo(logDir);
            if (!dirInfo.Exists)
            {
                dirInfo.Create();
                // Only a newly created Logs folder is marked hidden; an existing folder keeps its
                // attributes.
                if ((dirInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                {
                    dirInfo.Attributes |= FileAttributes.Hidden;
                }
            }
            return true;
        }

        /// <summary>
        /// Takes a bit mask: for example 12 (4 + 8) keeps only Warn and Error, and 0 silences all
        /// output.
        /// </summary>
        public void SetLogLevel(int level)
        {
            LogLevel = level;
        }

        public void Debug(string log)
        {
            if ((LogLevel & (int)LOG_LEVEL.DEBUG) == (int)LOG_LEVEL.DEBUG)
            {
                Log("[Debug] " + log);
            }
        }

        public void Info(string log)
        {
            if ((LogLevel & (int)LOG_LEVEL.INFO) == (int)LOG_LEVEL.INFO)
            {
                Log("[Info] " + log);
            }
        }

        public void Warn(string log)
        {
            if ((LogLevel & (int)LOG_LEVEL.WARN) == (int)LOG_LEVEL.WARN)
            {
                Log("[Warn] " + log);
            }
        }

        public void Error(string log)
        {
            if ((LogLevel & (int)LOG_LEVEL.ERROR) == (int)LOG_LEVEL.ERROR)
            {
                Log("[Error] " + log);
            }
        }

        /// <summary>
        /// Opens the file in append mode for each line and closes it again. Any exception, such as
        /// a locked file, is swallowed, so a failed write never reaches the caller.
        /// </summary>
        private void Log(string log)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(LogFile, true))
                {
                    string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + log;
                    writer.WriteLine(line);
                    Console.WriteLine(line);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
