using System;
using System.IO;
using System.Timers;


namespace Dashboard
{
    /// <summary>
    /// Utility class for recording telemetry to a data file and playing back the file to feed the debug UI.
    /// </summary>
    public class SessionFileDataCollect : DataCollect
    {
        BinaryReader reader;
        /// <summary>
        /// 500 ms applies only to the first tick. Later intervals come from RecPlaybackSpeed.
        /// </summary>
        System.Timers.Timer injectData = new System.Timers.Timer(500);
        private FileInfo[] files = new FileInfo[0];

        public SessionFileDataCollect()
        {
            injectData.Elapsed += _injectData_Elapsed;
        }

        /// <summary>
        /// The file is opened before the timer is enabled so the first tick finds a reader.
        /// File.OpenRead throws if the file cannot be opened.
        /// </summary>
        override public bool Initialise( string fileName )
        {
            OpenInputFile(fileName);
            injectData.Enabled = true;

            return base.Initialise(fileName);
        }

        override public bool Shutdown()
        {
            lock (injectData)
            {
                injectData.Enabled = false;
                // Assumes Initialise has opened a reader.
                reader.Close();
                reader = null;
            }
            
            return base.Shutdown();
        }

        private bool OpenInputFile(String sourceName)
        {
            if (reader != null)
                reader.Close();
 
            FileStream stream = File.OpenRead(sourceName);
            reader = new BinaryReader(stream);

            return reader != null;
        }

        /// <summary>
        /// System.Timers ticks run on the thread pool. Disabling the timer first stops ticks from
        /// overlapping while a read is in progress.
        /// </summary>
        private void _injectData_Elapsed(object sender, ElapsedEventArgs e)
        {
            // fake timer to simulate receipt of data over the network

            // Under the same lock as Shutdown, so a tick never reads a closed reader or restarts
            // the timer once playback has been shut down.
            lock (injectData)
            {
                injectData.Enabled = false; // prevent re-entry

                if (reader != null)
                {
                    byte[] input;
                    try
                    {
                        // At end of file ReadBytes returns a shorter array rather than throwing. A
                        // short trailing chunk therefore ends the session and is discarded.
                        input = reader.ReadBytes(256);
                    }
                    catch (EndOfStreamException)
                    {
                        injectData.Enabled = false;
                        return;     // end session
                    }

                    if (input.Length != 256)
                    {
                        injectData.Enabled = false;
                        return;     // end session
                    }

                    // add the entire packet data to the decoding queue
                    AddData(input, 0f, 0);

                    // Re-enabled only after a full 256-byte packet has been queued. The new interval
                    // takes effect from this point.
                    injectData.Enabled = true;
                    injectData.Interval = Dashboard.Properties.Settings.Default.RecPlaybackSpeed;
                }
            }
        }
    }
}
