using System;
using System.Timers;

namespace Dashboard
{
    /// <summary>
    /// Data source that makes random 256-byte frames at the playback pace, for trying the views
    /// without a receiver.
    /// </summary>
    public class RandomDataCollect : DataCollect
    {
        private Random random = new Random();
        private Timer makeData = new Timer(Properties.Settings.Default.RecPlaybackSpeed);

        public RandomDataCollect()
        {
            makeData.Elapsed += MakeData_Elapsed;
        }

        public override bool Initialise()
        {
            makeData.Enabled = true;
            return base.Initialise();
        }

        public override bool Shutdown()
        {
            makeData.Enabled = false;
            return base.Shutdown();
        }

        private void MakeData_Elapsed(object sender, ElapsedEventArgs e)
        {
            byte[] frame = new byte[256];
            lock (random)
                random.NextBytes(frame);
            AddData(frame, 0f, 0);
        }
    }
}
