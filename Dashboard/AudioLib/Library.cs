using System;
using System.Runtime.InteropServices;

namespace AudioLib
{
    /// <summary>
    /// Static wrapper over the native library's own checks, asked before the program starts.
    /// </summary>
    class Library
    {
        #region Library Functions

        // Revision of the native library
        [DllImport("AudioLib.dll", EntryPoint = "Library_GetVersion")]
        public static extern UInt64 GetVersion();

        // Whether the FFT library the decoder needs can be loaded
        [DllImport("AudioLib.dll", EntryPoint = "Library_CheckFftwExists")]
        public static extern bool CheckFftwExists();

        #endregion
    }
}
