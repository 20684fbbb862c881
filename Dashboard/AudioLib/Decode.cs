using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace AudioLib
{
    /// <summary>
    /// Static wrapper over the native decoder. Initialize must precede Start, and Stop detaches the
    /// data callback so no further events are raised.
    /// </summary>
    class Decode
    {
        #region Library Functions

        // Initialize decoder, must be called first.
        [DllImport("AudioLib.dll", EntryPoint = "Decode_Initialize")]
        public static extern bool Initialize();

        // Dispose of any resources used, stop current activity.
        [DllImport("AudioLib.dll", EntryPoint = "Decode_Shutdown")]
        public static extern bool Shutdown();

        // Mask to use for limiting FFT bin range
        public const int MASK_FFT_RANGE_LIMIT = 0b0000_0111;     // limit range bits

        // Mask to use for the number of FFT points used for frequency estimation
        public const int MASK_FFT_TUNER = 0b0011_0000;         // fft tuner bits

        // Use this mask to enable or disable pre-mix mode. index 0b0100 0000.
        public const int MASK_PREMIX_ENABLE = 0b0100_0000;     // premix Enable

        // Start decoding from a named .wav file
        [DllImport("AudioLib.dll", EntryPoint = "Decode_StartFile", CharSet = CharSet.Unicode)]
        static extern bool Decode_StartFile(string fileName);

        // Start decoding from the specified index audio device.
        [DllImport("AudioLib.dll", EntryPoint = "Decode_StartByIndex")]
        static extern bool Decode_StartByIndex(int inDevice, int outDevice, bool stereoIn, bool isFCDongle);

        // Stop decoding.
        [DllImport("AudioLib.dll", EntryPoint = "Decode_Stop")]
        public static extern bool Decode_Stop();

        // Callback function definition
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        private delegate void OnDecodeSuccessDelegate(IntPtr buffer, int bufferSize, float frequency, int errorCount);

        // Set Data callback function
        [DllImport("AudioLib.dll", EntryPoint = "Decode_SetOnDataCallback")]
        static extern bool Decode_SetOnDataCallback([MarshalAs(UnmanagedType.FunctionPtr)] OnDecodeSuccessDelegate callbackFunc);

        // Clear Data callback function
        [DllImport("AudioLib.dll", EntryPoint = "Decode_SetOnDataCallback")]
        static extern bool Decode_ClearOnDataCallback(IntPtr nullFunc);

        // Get Centre Frequency
        [DllImport("AudioLib.dll", EntryPoint = "Decode_GetCentreFrequency")]
        public static extern float GetCentreFrequency();

        // Set Centre Frequency
        [DllImport("AudioLib.dll", EntryPoint = "Decode_SetCentreFrequency")]
        public static extern void SetCentreFrequency(float frequency);

        // Set Auto Tune Frequency Range, low <= freq < high
        [DllImport("AudioLib.dll", EntryPoint = "Decode_SetAutoTuneFrequencyRange")]
        public static extern void SetAutoTuneFrequencyRange(float low, float high);


        // Enable monitor of Audio Input to Audio Output device
        [DllImport("AudioLib.dll", EntryPoint = "Decode_EnableMonitorAudio")]
        public static extern void EnableMonitorAudio(bool enabled);

        // Enable DC offset removal for startFileDecode, ignored for live decode
        [DllImport("AudioLib.dll", EntryPoint = "Decode_RemoveDCOffset")]
        public static extern void RemoveDCOffset(bool remove);

        // Refresh list of audio devices
        [DllImport("AudioLib.dll", EntryPoint = "Decode_RefreshAudioDevices")]
        public static extern bool RefreshAudioDevices(); 

        /// <summary>
        /// Reports whether a live or file decode is running.
        /// </summary>
        [DllImport("AudioLib.dll", EntryPoint = "Decode_IsStarted")]
        public static extern bool IsStarted();

        // Set decoder process params
        [DllImport("AudioLib.dll", EntryPoint = "Decode_SetTrackingParams")]
        public static extern bool SetTrackingParams(int param);

        /// <summary>
        /// Raw export behind CollectFftOutput; bufferSize is in values, not bytes.
        /// </summary>
        [DllImport("AudioLib.dll", EntryPoint = "Decode_CollectFftOutputByRange")]
        static extern bool Decode_CollectFftOutputByRange(float freqStart, float freqEnd, IntPtr buffer, ref uint bufferSize);

        // Collect the last set of FFT data
        // buffer is a pointer to a caller array to recieve the data bufferSize must be set to the size of the buffer and shall be set to number of values actually returned
        // values will be returned log base 10
        public static bool CollectFftOutput(float freqStart, float freqEnd, float[] buffer)
        {
            // Stays false when the native call fails or the buffer is null.
            bool ret = false;

            if (buffer is null)
                return false;

            // Passed by ref; the native side overwrites it with the count actually written, but
            // that count is not returned, so unfilled entries keep their prior contents.
            uint BufferSize = (uint)buffer.Length;

            // Pinning stops the collector moving the array while native code writes into it; the
            // finally block always unpins, even if the call throws.
            GCHandle pinnedBuffer = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                ret = Decode_CollectFftOutputByRange(freqStart, freqEnd, pinnedBuffer.AddrOfPinnedObject(), ref BufferSize);
            }
            finally
            {
                pinnedBuffer.Free();
            }
            return ret;
        }
        #endregion

        #region Callback Events
        public delegate void OnDataReceivedDelegate(byte[] decodeData, float frequency, int errorCount);
        public static event OnDataReceivedDelegate OnDataReceived;

        public delegate void OnDataStoppedDelegate(int reasonCode);
        public static event OnDataStoppedDelegate OnDataStopped;

        // Keeps the native callback alive while the decoder holds it
        static OnDecodeSuccessDelegate _onDecodeSuccess;

        static void SetCallback()
        {
            // The delegate is stored in a static field so the garbage collector cannot collect it
            // while native code still holds the function pointer; a local would leave the decoder
            // calling freed memory.
            _onDecodeSuccess = (buffer, bufferSize, frequency, errorCount) =>
            {
                // A positive size carries a decoded frame, a size of zero signals that decoding
                // stopped, with errorCount then carrying the reason code. Negative sizes are
                // dropped.
                if (bufferSize > 0)
                {
                    // The native buffer is only valid during the callback, so the bytes are copied
                    // into a managed array that the handlers may keep.
                    var decodeData = new byte[bufferSize];

                    System.Runtime.InteropServices.Marshal.Copy(buffer, decodeData, 0, bufferSize);

                    InvokeOnDataReceived(decodeData, frequency, errorCount);
                }
                else if (bufferSize == 0)
                {
                    InvokeOnDataStopped(errorCount);
                }
            };
            // Registering replaces any earlier callback, so calling Start again does not stack
            // callbacks.
            Decode_SetOnDataCallback(_onDecodeSuccess);
        }

        static void InvokeOnDataReceived(byte[] decodeData, float frequency, int errorCount)
        {
            // Copying the event to a local avoids a race with a handler unsubscribing between the
            // null check and the invocation.
            var handler = OnDataReceived;
            if (handler != null)
            {
                // Each handler runs in turn on the native callback thread, so frames are handled one
                // at a time in the order they arrive, and none after the decoder stops calling
                // back. A throwing handler is only logged and does not stop the other handlers.
                foreach (OnDataReceivedDelegate handler2 in handler.GetInvocationList())
                {
                    try
                    {
                        handler2(decodeData, frequency, errorCount);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Exception Invoking OnDataReceived Event handler: {0}", e.Message);
                    }
                }
            }
        }
        /// <summary>
        /// Each handler is started separately on a thread-pool thread, carrying only the stop
        /// reason, so a handler may stop the decoder without waiting on its own callback thread.
        /// </summary>
        static void InvokeOnDataStopped(int reasonCode)
        {
            var handler = OnDataStopped;
            if (handler != null)
            {
                foreach (OnDataStoppedDelegate handler2 in handler.GetInvocationList())
                {
                    try
                    {
                        handler2.BeginInvoke(reasonCode, ar =>
                        {
                            var result = (ar as System.Runtime.Remoting.Messaging.AsyncResult);
                            var invokedMethod = (OnDataStoppedDelegate)result.AsyncDelegate;
                            try
                            {
                                invokedMethod.EndInvoke(ar);
                            }
                            catch (Exception ce)
                            {
                                Console.WriteLine("Exception in OnDataStopped Event handler: {0}", ce.Message);
                            }
                        }, null);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("Exception Invoking OnDataStopped Event handler: {0}", e.Message);
                    }
                }
            }
        }
        #endregion

        #region helper functions
        /// <summary>
        /// The callback is registered before decoding starts so the first frames are not missed.
        /// </summary>
        public static bool Start(int inputDevice, int outputDevice, bool stereoInput, bool isFCDongle)
        {
            SetCallback();
            return Decode_StartByIndex(inputDevice, outputDevice, stereoInput, isFCDongle);
        }

        public static bool Start(string audioFileName)
        {
            SetCallback();
            return Decode_StartFile(audioFileName);
        }

        public static bool Stop()
        {
            var ret = Decode_Stop();
            // Passing a zero pointer clears the native callback through the same entry point used
            // to set it.
            Decode_ClearOnDataCallback(IntPtr.Zero);
            return ret;
        }

        #endregion
    }
}
