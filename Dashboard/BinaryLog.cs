/*
 * Writes each received byte array to a log file as one line of uppercase two-digit hex, flushing
 * after every line.
 */
using System.IO;
using System.Timers;

namespace Dashboard
{
    public static class BinaryLog
    {
        /// <summary>
        /// Opened once per process in the working directory, with the file name built from the
        /// current UTC tick count.
        /// </summary>
        private static StreamWriter _writer = new StreamWriter($@".\Binary{System.DateTime.UtcNow.Ticks}.log", false);

        public static void WriteLine(byte[] raw)
        {
            var str = new System.Text.StringBuilder();
            for (int i = 0; i < raw.Length; i++)
            {
                str.AppendFormat("{0:X2}", raw[i]);
            }

            _writer.WriteLine(str.ToString());
            _writer.Flush();
        }
    }
}
