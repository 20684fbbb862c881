/*
 * Lazily opens a log file on the first Write or WriteLine made while LoggingEnabled is set. Each
 * message is echoed to the console, written and flushed. Close drops the writer, so the next write
 * opens a new file.
 */
using System;
using System.IO;

namespace Dashboard
{
    public static class Log
    {
        static string logfilename;
        static StreamWriter _writer = null;

        private static void InitLog()
        {
            if ((_writer == null) && Dashboard.Properties.Settings.Default.LoggingEnabled)
            {
                if (!Directory.Exists(Dashboard.Properties.Settings.Default.ESEOLoggingPath))
                {
                    // Changes the setting in memory, so later opens and other readers of
                    // ESEOLoggingPath use the fallback folder.
                    Dashboard.Properties.Settings.Default.ESEOLoggingPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ESEO";
                    if (!Directory.Exists(Dashboard.Properties.Settings.Default.ESEOLoggingPath))
                    {
                        try
                        {
                            Directory.CreateDirectory(Dashboard.Properties.Settings.Default.ESEOLoggingPath);
                        }
                        catch (Exception)
                        {
                            // try to create that dir, if it fails we cannot log anywhere
                        }
                    }
                }

                // The UTC timestamp goes to the second; reopening within the same second gives the
                // same name, and append false then overwrites that file.
                logfilename = string.Format(@"{0}\Dashboard_{1}.log", Dashboard.Properties.Settings.Default.ESEOLoggingPath, DateTime.UtcNow.ToString("yyyy-MM-dd_HH.mm.ss"));
                try
                {
                    _writer = new StreamWriter(logfilename, false);
                }
                catch (Exception)
                {
                    // The folder is missing, not writable or not a valid path: nothing is logged,
                    // and the next Write tries again.
                    _writer = null;
                }
            }
        }

        public static void  Write(string message)
        {
            InitLog();
            // LoggingEnabled is checked again, so turning it off stops output even while a writer
            // is still open.
            if (_writer != null && Dashboard.Properties.Settings.Default.LoggingEnabled)
            {
                Console.Write(message);
                _writer.Write(message);
                _writer.Flush(); // bit slow but extra safe for now
            }
        }

        public static void WriteLine(string message)
        {
            InitLog();
            if (_writer != null && Dashboard.Properties.Settings.Default.LoggingEnabled)
            {
                Console.WriteLine(message);
                _writer.WriteLine(message);
                _writer.Flush(); // bit slow but extra safe for now
            }
        }

        public static void Close()
        {
            if (_writer != null)
                _writer.Close();
            // Clearing the writer lets InitLog open a fresh, newly stamped file on the next write.
            _writer = null;
        }
    }
}
