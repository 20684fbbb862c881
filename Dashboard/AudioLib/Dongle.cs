using System;
using System.Runtime.InteropServices;
using System.Text;

namespace AudioLib
{
    /// <summary>
    /// Static wrapper over the native USB receiver dongle control. Frequencies are in Hz.
    /// </summary>
    class Dongle
    {
        #region Library Functions

        // Name of the attached dongle, empty when there is none
        [DllImport("AudioLib.dll", EntryPoint = "Dongle_GetName")]
        static extern bool Dongle_GetName(StringBuilder name, int size);

        [DllImport("AudioLib.dll", EntryPoint = "Dongle_GetFrequency")]
        public static extern UInt32 GetFrequency();

        [DllImport("AudioLib.dll", EntryPoint = "Dongle_SetFrequency")]
        public static extern void SetFrequency(UInt32 frequency);

        [DllImport("AudioLib.dll", EntryPoint = "Dongle_EnableBiasT")]
        public static extern void EnableBiasT(bool enabled);

        #endregion

        #region helper functions
        /// <summary>
        /// The attached dongle's name, or an empty text when no dongle is attached.
        /// </summary>
        public static string Exists()
        {
            var name = new StringBuilder(256);
            Dongle_GetName(name, name.Capacity);
            return name.ToString();
        }
        #endregion
    }
}
