/*
 * Checks two paths that run beside decoding. The first is SessionFileDataCollect replaying a
 * recorded file of 256-byte frames through its OnDataReceived event. The second is the CSV log
 * that creating a Packet writes when logging is enabled in Settings. Both tests change
 * process-wide Settings and remove their temporary file or directory at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dashboard.Properties;
using Xunit;

namespace Dashboard.Tests
{
    public class SessionAndLogTests
    {
        [Fact]
        public void SessionFilePlaysBackInOrderAndDropsShortChunk()
        {
            string file = Path.GetTempFileName();
            using (FileStream fs = File.Create(file))
            {
                for (int i = 0; i < 3; i++)
                    fs.Write(FrameWriter.WithHeader(1, i).Frame, 0, 256);
                // This trailing 100-byte chunk is shorter than a frame, so playback must drop it
                // rather than deliver a fourth frame.
                fs.Write(new byte[100], 0, 100);
            }
            Settings.Default.RecPlaybackSpeed = 10;
            List<byte[]> received = new List<byte[]>();
            SessionFileDataCollect collect = new SessionFileDataCollect();
            // The handler runs on the playback thread, so the list is locked while adding.
            collect.OnDataReceived += (data, frequency, errorCount, time) => { lock (received) received.Add(data); };

            Assert.True(collect.Initialise(file));
            Assert.True(Wait.Until(() => received.Count == 3));
            // The extra pause gives a wrongly sent fourth frame time to arrive before the count is
            // checked.
            System.Threading.Thread.Sleep(200);
            collect.Shutdown();

            Assert.Equal(3, received.Count);
            // Getting frame ids 0, 1 and 2 back in that order shows playback keeps file order.
            Assert.Equal(new[] { 0, 1, 2 }, received.Select(d => new Packet(d, 0, 0, DateTime.UtcNow).FrameId));
            File.Delete(file);
        }

        [Fact]
        public void CsvRowsLineUpWithTheHeader()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(dir, "logs"));
            Settings.Default.ESEOLoggingPath = Path.Combine(dir, "logs");
            Settings.Default.LoggingEnabled = true;
            try
            {
                // An empty frame writes nothing. The first frame logged writes the header; the next
                // ones write values.
                new Packet(new byte[0], 0f, 0, DateTime.UtcNow);
                // Stored ids 0, 2 and 4 are logged with error counts 0, 1 and 2 and frequency 437.
                for (int i = 0; i < 3; i++)
                    new Packet(FrameWriter.WithHeader(1, 2 * i).Frame, 437f, i, DateTime.UtcNow);

                // A log file that can't be opened (here its name is too long) leaves the frame
                // unlogged.
                Log.Close();
                Settings.Default.ESEOLoggingPath = Directory.CreateDirectory(Path.Combine(dir, new string('x', 240))).FullName;
                new Packet(FrameWriter.WithHeader(1, 0).Frame, 437f, 0, DateTime.UtcNow);
            }
            finally
            {
                Settings.Default.LoggingEnabled = false;
                Log.Close();
            }

            // Log names the file with a Windows separator, which is part of the name here.
            string log = Directory.GetFiles(dir, "*Dashboard_*.log", SearchOption.AllDirectories).Single();
            string[] rows = File.ReadAllLines(log);
            // There are three rows: the header from the first frame, then values for the second
            // and third. The frame sent after the path change adds none.
            Assert.Equal(3, rows.Length);
            string[] header = rows[0].Split(',');
            Assert.Equal("UTCTime", header[0]);
            int errors = Array.IndexOf(header, "DecodeErrorCount");
            Assert.Equal("DecodeFrequency", header[errors + 1]);
            // Every row has as many columns as the header, so no value shifts against its column
            // name.
            Assert.All(rows, row => Assert.Equal(header.Length, row.Split(',').Length));
            // The last row is the frame sent with error count 2. Its columns, found by name in the
            // header, hold 2 and 437.
            Assert.Equal("2", rows[2].Split(',')[errors]);
            Assert.Equal("437", rows[2].Split(',')[errors + 1]);
            Directory.Delete(dir, true);
        }
    }
}
