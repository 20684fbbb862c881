using AudioLib;
using System;

namespace Dashboard
{
    /// <summary>
    /// Data source that decodes a recorded sound file instead of a live device.
    /// </summary>
    public class AudioFileDataCollect : DataCollect
    {
        #region Constructor
        /// <summary>
        /// Handlers are subscribed on construction and removed at Shutdown, so an instance that
        /// has been shut down no longer receives decoder events.
        /// </summary>
        public AudioFileDataCollect()
        {
            // setup decode event handlers
            Decode.OnDataReceived += DecodeDataReceived;
            Decode.OnDataStopped += DecodeDataStopped;
        }

        #endregion

        #region Callback Methods
        private void DecodeDataStopped(int reasonCode)
        {
        }
        #endregion

        #region Public Methods
        
        /// <summary>
        /// Each step runs only if the previous one succeeded, and the first failure is returned.
        /// </summary>
        public override bool Initialise(string audioFileName)
        {
            // setup AudioLib
            bool retVal = base.Initialise();
            if (retVal)
            {
                retVal = Decode.Initialize();

                // start decoding
                if (retVal)
                {
                    retVal = Decode.Start(audioFileName);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Runs on the decoder's callback thread, not on the UI thread.
        /// </summary>
        protected void DecodeDataReceived(byte[] decodeData, float frequency, int errorCount)
        {
            // includes CHBELL filter frequency offset
            UInt32 chBellOffset = Dongle.GetFrequency();

            // Reported frequency is the decoder estimate plus the dongle offset, both in the same
            // units.
            AddData(decodeData, frequency + chBellOffset, errorCount);
        }
        #endregion

        // Dispose of any resources used, stop current activity
        public override bool Shutdown()
        {
            // Decoding is stopped before base cleanup so no callback arrives during teardown.
            Decode.Stop();
            Decode.OnDataReceived -= DecodeDataReceived;
            Decode.OnDataStopped -= DecodeDataStopped;
            return base.Shutdown();
        }
    }
}
