/*
 * Managed declarations for the tone generator entry points in AudioLib.dll. Initialise passes the
 * output device, frequency offset, amplitude, duration and mark-to-space value in one call. The
 * get and set pairs read and change those values one at a time. PlayTone and PlayFrequency produce
 * output, and Shutdown is the matching native release call.
 */
using System;
using System.Runtime.InteropServices;

namespace AudioLib
{
    class Dtmf
    {
        #region Library Functions

        /// <summary>
        /// The device name is marshalled as a UTF-16 string; duration and mark-to-space are UInt16,
        /// so only 0 to 65535 can be passed.
        /// </summary>
        [DllImport("AudioLib.dll", EntryPoint = "Dtmf_Initialise", CharSet = CharSet.Unicode)]
        public static extern bool Initialise(string outAudioDevice, float freqOffset, float amplitude, UInt16 duration, UInt16 markToSpace);

        [DllImport("AudioLib.dll", EntryPoint = "Dtmf_Shutdown")]
        public static extern bool Shutdown();

        /// <summary>
        /// The getter and setter share the UInt16 range used by Initialise.
        /// </summary>
        [DllImport("AudioLib.dll", EntryPoint = "Dtmf_GetMarkSpaceRatio")]
        public static extern UInt16 GetMarkSpaceRatio();
        [DllImport("AudioLib.dll", EntryPoint = "Dtmf_SetMarkSpaceRatio")]
        public static extern void SetMarkSpaceRatio(UInt16 newVal);

        [DllImport("AudioLib.dll", EntryPoint = "Dtmf_GetDurationMs")]
        public static extern UInt16 GetDurationMs();
        [DllImport("AudioLib.dll", EntryPoint = "Dtmf_SetDurationMs")]
        public static extern void SetDurationMs(UInt16 newVal);

        [DllImport("AudioLib.dll", EntryPoint = "Dtmf_GetFrequencyOffsetPercent")]
        public static extern float GetFrequencyOffsetPercent();
        [DllImport("AudioLib.dll", EntryPoint = "Dtmf_SetFrequencyOffsetPercent")]
        public static extern void SetFrequencyOffsetPercent(float newVal);

        [DllImport("AudioLib.dll", EntryPoint = "Dtmf_GetAmplitude")]
        public static extern float GetAmplitude();

        [DllImport("AudioLib.dll", EntryPoint = "Dtmf_SetAmplitude")]
        public static extern void SetAmplitude(float newVal);

        /// <summary>
        /// Declared as Int64, so the count is read as a 64-bit signed value.
        /// </summary>
        [DllImport("AudioLib.dll", EntryPoint = "Dtmf_GetQueuedTonesCount")]
        public static extern Int64 GetQueuedTonesCount();

        /// <summary>
        /// Keys are marshalled as a UTF-16 string, as in Initialise.
        /// </summary>
        [DllImport("AudioLib.dll", EntryPoint = "Dtmf_PlayTone", CharSet = CharSet.Unicode)]
        public static extern bool PlayTone(string keys);

        /// <summary>
        /// Amplitude is passed here per call, separately from the value set with SetAmplitude;
        /// channel is a UInt16.
        /// </summary>
        [DllImport("AudioLib.dll", EntryPoint = "Dtmf_PlayFrequency")]
        public static extern bool PlayFrequency(float frequency, float amplitude, UInt16 channel);

        // set audio device by device name
        [DllImport("AudioLib.dll", EntryPoint = "Dtmf_SetAudioDevice", CharSet = CharSet.Unicode)]
        public static extern bool SetAudioDevice(string outAudioDevice);
        #endregion
    }
}
