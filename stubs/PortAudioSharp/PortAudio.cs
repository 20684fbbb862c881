// Stand-in for the PortAudioSharp binding, with only the members the dashboard calls. It hands on
// to the real PortAudio library (PortAudio.dll on Windows, Debian's libportaudio2 under Mono).
using System;
using System.Runtime.InteropServices;

namespace PortAudioSharp
{
    public static class PortAudio
    {
        /// <summary>
        /// Only three host API ids are listed here, while PortAudio defines more; a host API of
        /// another type still marshals, but as an unnamed value.
        /// </summary>
        public enum PaHostApiTypeId
        {
            paDirectSound = 1,
            paMME = 2,
            paWASAPI = 13
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PaHostApiInfo
        {
            public int structVersion;
            public PaHostApiTypeId type;
            [MarshalAs(UnmanagedType.LPStr)]
            public string name;
            public int deviceCount;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PaDeviceInfo
        {
            public int structVersion;
            [MarshalAs(UnmanagedType.LPStr)]
            public string name;
            public int hostApi;
            public int maxInputChannels;
            public int maxOutputChannels;
        }

        [DllImport("PortAudio.dll")]
        public static extern int Pa_GetVersion();

        [DllImport("PortAudio.dll")]
        public static extern int Pa_HostApiTypeIdToHostApiIndex(PaHostApiTypeId type);

        [DllImport("PortAudio.dll")]
        public static extern int Pa_GetDeviceCount();

        [DllImport("PortAudio.dll", EntryPoint = "Pa_GetHostApiInfo")]
        private static extern IntPtr IntPtr_Pa_GetHostApiInfo(int hostApi);

        [DllImport("PortAudio.dll", EntryPoint = "Pa_GetDeviceInfo")]
        private static extern IntPtr IntPtr_Pa_GetDeviceInfo(int device);

        // PortAudio owns the returned structures; their leading fields are copied, nothing is freed.
        public static PaHostApiInfo Pa_GetHostApiInfo(int hostApi)
        {
            IntPtr info = IntPtr_Pa_GetHostApiInfo(hostApi);
            return info == IntPtr.Zero ? new PaHostApiInfo() : (PaHostApiInfo)Marshal.PtrToStructure(info, typeof(PaHostApiInfo));
        }

        public static PaDeviceInfo Pa_GetDeviceInfo(int device)
        {
            IntPtr info = IntPtr_Pa_GetDeviceInfo(device);
            return info == IntPtr.Zero ? new PaDeviceInfo() : (PaDeviceInfo)Marshal.PtrToStructure(info, typeof(PaDeviceInfo));
        }
    }
}
