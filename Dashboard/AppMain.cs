/*
 * Entry point that checks the native audio libraries before any WPF object exists, then starts the
 * App. CheckDlls runs its checks in a fixed order: AudioLib load, FFTW presence, PortAudio load,
 * then the two minimum revisions. It stops at the first failure, shows a message and returns
 * false, and in that case Main returns without creating a window. Once running, exceptions that
 * reach the dispatcher are shown in a dialog instead of ending the process.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Runtime.CompilerServices;
using AudioLib;

namespace Dashboard
{
    public static class AppMain
    {
        /// <summary>
        /// Lowest accepted revisions; a library reporting one less than these (826 or 1898) is
        /// rejected, while an equal or higher value passes.
        /// </summary>
        private const long MIN_AUDIOLIB_REVISION = 827;
        private const long MIN_PORTAUDIO_REVISION = 1899;

        /// <summary>
        /// WPF requires the UI thread to be single-threaded apartment, so the attribute must stay
        /// on Main.
        /// </summary>
        [STAThread]
        [DebuggerNonUserCode]
        public static void Main()
        {
            if (CheckDlls())
                StartApplication();
        }

        /// <summary>
        /// Kept out of line so the JIT only resolves App and the types it uses when this method is
        /// first called, which is after CheckDlls has passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void StartApplication()
        {
            var app = new App();
            // Subscribed before Run so that an exception escaping any dispatcher operation is
            // routed here once the message loop starts.
            app.DispatcherUnhandledException += UnhandledExceptionHandler;
            app.InitializeComponent();
            app.Run();
        }

        private static void UnhandledExceptionHandler(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            MessageBox.Show(string.Format("Sorry, an error has occured please seek help at forum.example copying (CTRL+C) the following information\n\n{0}", e.Exception), "ESEO Dashboard Error", MessageBoxButton.OK, MessageBoxImage.Error);
            // Setting Handled keeps the dispatcher loop and the application alive after the dialog
            // closes; the operation that threw is abandoned.
            e.Handled = true;
        }

        private static bool CheckDlls()
        {
            // Defaults are only read after their own check succeeded, because every failed call
            // returns early; fftwAvailable starting false makes a throwing check count as missing.
            UInt64 audioLibVersion = 0;
            long portAudioVersion = 0;
            bool fftwAvailable = false;

            try
            {
                audioLibVersion = Library.GetVersion();
            }
            catch (Exception)
            {
                MessageBox.Show("Sorry, unable to start, could not find AudioLib.dll, try running repair from the installer...", "ESEO Dashboard Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            try
            {
                // Exceptions are swallowed so that a failing check falls through to the same
                // not-found message as a false result.
                fftwAvailable = Library.CheckFftwExists();
            }
            catch (Exception)
            {
            }

            if (!fftwAvailable)
            {
                MessageBox.Show("Sorry, unable to start, could not find libfftw3f-3.dll, try running repair from the installer...", "ESEO Dashboard Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            try
            {
                portAudioVersion = PortAudioSharp.PortAudio.Pa_GetVersion();
            }
            catch (Exception)
            {
                MessageBox.Show("Sorry, unable to start, could not find PortAudio.dll, try running repair from the installer...", "ESEO Dashboard Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // audioLibVersion is unsigned, so the constant is cast to ulong for the comparison;
            // e.g. a reported 900 passes and 800 fails.
            if ((ulong)MIN_AUDIOLIB_REVISION > audioLibVersion)
            {
                MessageBox.Show("Sorry, wrong version of AudioLib.dll, found [" + audioLibVersion + "] but need [" + MIN_AUDIOLIB_REVISION + "] try running repair from the installer...", "ESEO Dashboard Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // Both values are signed longs; e.g. a reported 1899 passes and 1800 fails.
            if (MIN_PORTAUDIO_REVISION > portAudioVersion)
            {
                MessageBox.Show("Sorry, wrong version of PortAudio.dll, found [" + portAudioVersion + "] but need [" + MIN_PORTAUDIO_REVISION + "] try running repair from the installer...", "ESEO Dashboard Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            return true;
        }
    }
}
