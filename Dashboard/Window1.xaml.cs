/*
 * Runs the main dashboard window: it wires the view models from XAML resources, the capture
 * sources (sound card, dongle, WAV file, random data), session and layout files, clipboard export
 * and the telemetry charts. The constructor hooks assembly resolution and exception logging before
 * Initialise builds the XAML, and Window_Loaded then migrates settings, fills the audio device
 * lists and reads the command-line switches. The capture handlers come in start/stop pairs that
 * share one pattern: start the source in the DashboardViewModel, switch tuning updates on in the
 * TuningViewModel, and disable the other sources' menu items so that only one source runs at a
 * time. The two hyperlink handlers add a telemetry series to a docked chart, or remove it if it is
 * already there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.IO;
using System.Reflection;

using AudioLib;

using Microsoft.Win32;
using Microsoft.Research.DynamicDataDisplay.Charts;
using System.Windows.Controls.DataVisualization.Charting;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System.Xml.Serialization;
using System.Windows.Data;
using Microsoft.Research.DynamicDataDisplay;
using PortAudioSharp;
using System.Threading;

namespace Dashboard
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Main view model, taken from the "vm" resource in Initialise and used as the window's
        /// DataContext; nearly every handler goes through it.
        /// </summary>
        private DashboardViewModel vm;
        /// <summary>
        /// Tuning view model from the "tuningViewModel" resource; it owns the audio device lists,
        /// the tuning chart and whether tuning updates are on.
        /// </summary>
        private TuningViewModel tvm;

        /// <summary>
        /// Relative path, so the layout is saved to and restored from the process's current working
        /// directory.
        /// </summary>
        private const string LayoutFileName = "SampleLayout.xml";

        /// <summary>
        /// Line series that draws its data points with zero opacity, so only the line shows, and
        /// that records the units its values are in.
        /// </summary>
        private class LineSeriesEx : LineSeries
        {
            protected override DataPoint CreateDataPoint()
            {
                return new LineDataPoint() { Opacity = 0};
            }
            /// <summary>
            /// Units shown on the series' Y axis; series with equal Units share one axis, which
            /// also decides when that axis is removed.
            /// </summary>
            public string Units { get; set; }
        }
        
        /// <summary>
        /// Polls for the dongle on the UI thread, because a DispatcherTimer raises Tick through the
        /// window's dispatcher.
        /// </summary>
        DispatcherTimer _dongleDetectTimer = new DispatcherTimer();

        public Window1()
        {
            // Removing before adding keeps the resolver attached only once, even if a second
            // window is created.
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            // Attached before Initialise, so an assembly the XAML needs that the runtime cannot
            // find is looked up through EmbeddedAssemblyLoader.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionHandler);
            
            Initialise();
        }
        
        /// <summary>
        /// Only logs the exception and whether the runtime is terminating; it does not stop the
        /// process from ending.
        /// </summary>
        private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;
            Log.WriteLine(String.Format("Exception {0}: IsTerminating={1}", e, args.IsTerminating));
        }

        /// <summary>
        /// Returns whatever EmbeddedAssemblyLoader finds for the requested full assembly name, to
        /// be used as the resolved assembly.
        /// </summary>
        private System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            return EmbeddedAssemblyLoader.GetAssembly(args.Name);
        }

        private void Initialise()
        {
            try
            {
                // The resources "vm" and "tuningViewModel" are defined in the XAML, so
                // FindResource only works after InitializeComponent has built it.
                InitializeComponent();
                vm = FindResource("vm") as DashboardViewModel;
                tvm = FindResource("tuningViewModel") as TuningViewModel;
            }
            catch (Exception e)
            {
                Log.WriteLine("Exception: " + e.ToString());
            }

            // Bindings in the window resolve against the main view model unless an element sets
            // its own DataContext.
            DataContext = vm;

            // Worker threads fill these collections, each under a lock on the collection itself.
            BindingOperations.EnableCollectionSynchronization(vm.PacketStore.Packets, vm.PacketStore.Packets);
            BindingOperations.EnableCollectionSynchronization(vm.PacketStoreWO.Samples, vm.PacketStoreWO.Samples);
            BindingOperations.EnableCollectionSynchronization(vm.FitterStore.Packets, vm.FitterStore.Packets);

            // Settings
            CommandBindings.Add(new CommandBinding(
                DashboardCommands.ShowSettings,
                ExecuteShowSettings,
                CanShowSettings));

            // Capture from Dongle menu item
            CommandBindings.Add(new CommandBinding(
                DashboardCommands.CaptureFromDongle,
                null,
                CanCaptureFromDongle));

            // Apply the default dark theme to the DockingManager
            AvalonDock.ThemeFactory.ChangeTheme(new Uri("/AvalonDock.Themes;component/themes/ExpressionDark.xaml",UriKind.RelativeOrAbsolute));

            // Every 2.5 seconds (2500 ms) the dongle check is repeated, so the dongle menu state
            // follows a device being plugged in or removed.
            _dongleDetectTimer.Interval = new TimeSpan(0,0,0,0,2500);
            _dongleDetectTimer.Tick += DongleDetectTimer_Tick;
            _dongleDetectTimer.Start();
        }

        private void DongleDetectTimer_Tick(object sender, EventArgs e)
        {
            // Stores the check's result as a string because CanCaptureFromDongle tests this
            // property with IsNullOrEmpty.
            vm.DongleDetected = AudioLib.Dongle.Exists().ToString();
        }

        public void CanUploadToWarehouse(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = vm.CanUploadToWarehouse();
        }

        /// <summary>
        /// Refreshes the device lists every time settings are opened, so devices attached since
        /// start-up show up, then focuses the settings document.
        /// </summary>
        public void ExecuteShowSettings(object sender, ExecutedRoutedEventArgs e)
        {
            PopulateAudioDeviceList();
            
            SettingsPanel panel = null;
            // The panel is found by its title, so at most one Settings document is docked; a
            // second request activates the existing one.
            if (dockManager.Documents.Any(d => d.Title == "Settings"))
            {
                panel = (SettingsPanel)dockManager.Documents.First(d => d.Title == "Settings");
            }
            else
            {
                // Add new SettingPanel window
                panel = new SettingsPanel();
                panel.DataContext = vm;
                panel.Show(dockManager);
            }
            panel.Activate();
        }

        private void PopulateAudioDeviceList()
        {
            // The device list is refreshed in the decode library before PortAudio is enumerated
            // below.
            AudioLib.Decode.RefreshAudioDevices();
            tvm.InputAudioDevices.Clear();
            // Index -1 with host "Any" stands for the default device and always stays first in
            // each list, so each list's Count is 1 while nothing else has been added.
            tvm.InputAudioDevices.Add(new AudioDevice(-1, "Any", "Default Device"));
            tvm.OutputAudioDevices.Clear();
            tvm.OutputAudioDevices.Add(new AudioDevice(-1, "Any", "Default Device"));

            // Take devices from preferred host APIs only
            PortAudio.PaHostApiTypeId[] preferredHostApi =
                new PortAudio.PaHostApiTypeId[] {
                    PortAudio.PaHostApiTypeId.paMME,
                    PortAudio.PaHostApiTypeId.paWASAPI,
                    PortAudio.PaHostApiTypeId.paDirectSound};
            // Each preferred host API type is mapped to its PortAudio host API index, in order of
            // preference: MME, then WASAPI, then DirectSound.
            int[] suitableHostApis = new int[preferredHostApi.Length];
            for (int i = 0; i < preferredHostApi.Length; ++i)
            {
                suitableHostApis[i] = PortAudio.Pa_HostApiTypeIdToHostApiIndex(preferredHostApi[i]);
            }
            // The loop goes on only while both lists still hold just the default entry, so the
            // first host API that yields any input or output device is the only one used.
            for (int i = 0; (i < suitableHostApis.Length) && (tvm.InputAudioDevices.Count==1) && (tvm.OutputAudioDevices.Count == 1); ++i)
            {
                var hostApiInfo = PortAudio.Pa_GetHostApiInfo(suitableHostApis[i]);

                int deviceCount = PortAudio.Pa_GetDeviceCount();
                // Every PortAudio device is scanned and kept only if it belongs to the host API
                // now being tried; a host API that reports no devices is skipped entirely.
                for (int j = 0; j < deviceCount && hostApiInfo.deviceCount > 0; ++j)
                {
                    var deviceInfo = PortAudio.Pa_GetDeviceInfo(j);
                    if (deviceInfo.hostApi == suitableHostApis[i] && !string.IsNullOrEmpty(deviceInfo.name))
                    {
                        // Remove the CODEC string from the device names as carriage returns aren't allowed
                        var displayName = deviceInfo.name.Replace(")", "").Replace("(", "").Replace("CODEC", "").Trim();

                        // We also get output devices unless we check here
                        var dev = new AudioDevice(j, hostApiInfo.name, displayName);
                        // A device with both input and output channels goes into both lists, and
                        // the output list gets its own AudioDevice instance.
                        if (deviceInfo.maxInputChannels > 0)
                        {
                            tvm.InputAudioDevices.Add(dev);
                        }

                        if (deviceInfo.maxOutputChannels > 0)
                        {
                            tvm.OutputAudioDevices.Add(new AudioDevice(j, hostApiInfo.name, displayName));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Settings can always be opened, whatever the capture state.
        /// </summary>
        public void CanShowSettings(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Enables the dongle capture command whenever the timer has stored a non-empty dongle
        /// status string.
        /// </summary>
        public void CanCaptureFromDongle(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !String.IsNullOrEmpty(vm.DongleDetected);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Raises the UI thread's priority for the rest of the process, not only for this
            // handler.
            Thread.CurrentThread.Priority = ThreadPriority.AboveNormal;
            // Left null when the previous-version lookup throws, and then the settings upgrade
            // below is skipped.
            string version = null;
            try
            {
                // Get the version number from the last successfuly run application, if it was run
                version = Properties.Settings.Default.GetPreviousVersion("LastRunRevision") as string;
            }
            catch (Exception) { }

            // Test if the last time we successfully ran this application was not this revision (normally it would be, because
            // in the calling code we save the settings automatically)
            if(!Properties.Settings.Default.LastRunRevision.Equals("1177"))
                if (!string.IsNullOrEmpty(version))
                {
                    // Upgrade the settings
                    Properties.Settings.Default.Upgrade();

                    // Confirm to the user that the version was succesfully changed
                    MessageBox.Show(this, string.Format("Successfully copied settings from dashboard version 1.0.{0}.1", version),
                                    "ESEO", MessageBoxButton.OK, MessageBoxImage.Information);
                }

            // Set this each time the application is run
            Properties.Settings.Default.LastRunRevision = "1177";
            // Saved right away so the stored revision matches this build, and the upgrade prompt
            // is not shown on the next start.
            Properties.Settings.Default.Save();

            // The tuning view model draws to the window's plotter, and starts on the 48k scale
            // with the dongle frequency stored in settings.
            tvm.TuningChart = tuningPlotter;
            tvm.TuningDisplayMode = TuningViewModel.TuningDisplayModeEnum.Scale48k;
            tvm.DongleFrequencyInHz = Properties.Settings.Default.DongleFrequency;

            // Filled here at start-up so the capture handlers have devices to pick from before
            // settings is ever opened.
            PopulateAudioDeviceList();

            // The first element is the program path; every argument is lower-cased so switches
            // match in any case, e.g. "/AutoStart" matches "/autostart".
            string[] args = Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length; i++)
                args[i] = args[i].ToLowerInvariant();

            // Only exact matches count, because Contains compares whole arguments.
            if (args.Contains("/minimized"))
                WindowState = System.Windows.WindowState.Minimized;

            if (args.Contains("/showstream"))
                Properties.Settings.Default.ESEOScienceTab = "Visible";

            // Auto-start only checks a capture menu item; "/source=dongle" is ignored unless a
            // dongle status is present, and with no matching source nothing starts.
            if (args.Contains("/autostart"))
            {
                if (args.Contains("/source=dongle") && !String.IsNullOrEmpty(vm.DongleDetected))
                {
                    CaptureFromDongle.IsChecked = true;
                }
                else if (args.Contains("/source=soundcard"))
                {
                    CaptureFromSoundcard.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Does nothing until both the centre-frequency marker and the tuning view model exist; the
        /// marker is yellow when auto-tune is on and red otherwise.
        /// </summary>
        void tunerState_CheckChanged(object sender, RoutedEventArgs e)
        {
            if (centreFreq != null && tvm != null)
            {
                if (tvm.AutoTune)
                {
                    centreFreq.Stroke = Brushes.Yellow;
                }
                else
                {
                    centreFreq.Stroke = Brushes.Red;
                }
            }
        }

        /// <summary>
        /// Runs before the window closes, giving the view model a chance to stop its work.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            vm.Shutdown();
        }

        #region [ UI ]

        private void SaveLayout_Click(object sender, RoutedEventArgs e)
        {
            dockManager.SaveLayout(LayoutFileName);
        }

        private void LoadLayout_Click(object sender, RoutedEventArgs e)
        {
            // Restoring is skipped when no layout has been saved yet, so the current layout stays
            // as it is.
            if (File.Exists(LayoutFileName))
            {
                dockManager.RestoreLayout(LayoutFileName);
            }
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Same find-or-create logic as ExecuteShowSettings, but without refreshing the audio
        /// device lists.
        /// </summary>
        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            SettingsPanel panel = null;
            if(dockManager.Documents.Any(d => d.Title == "Settings"))
            {
                panel = (SettingsPanel)dockManager.Documents.First(d => d.Title == "Settings");
            }
            else
            {
                // Add new SettingPanel window
                panel = new SettingsPanel();
                panel.DataContext = vm;
                panel.Show(dockManager);
            }
            panel.Activate();
        }

        private void OpenSession_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.FileName = string.Empty;
            dlg.DefaultExt = ".funcubebin";
            dlg.Filter = "FUNcube Binary Files (.funcubebin)|*.funcubebin";
            // ShowDialog returns a nullable bool; only an explicit true (OK) loads a file, while
            // cancel or closing the dialog does nothing.
            var result = dlg.ShowDialog();
            if (result == true)
            {
                string filename = dlg.FileName;
                vm.LoadSessionFromDisk(filename);
            }
        }

        private void SaveSession_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SaveFileDialog();
            dlg.FileName = string.Empty;
            dlg.DefaultExt = ".funcubebin";
            dlg.Filter = "FUNcube Binary Files (.funcubebin)|*.funcubebin";
            var result = dlg.ShowDialog();
            if (result == true)
            {
                string filename = dlg.FileName;
                vm.WriteSessionToDisk(filename);
            }
        }

        /// <summary>
        /// Starts capture and playback on the selected sound-card devices with the tuning display
        /// on the 48k scale, and locks out the file and dongle sources.
        /// </summary>
        private void StartSoundcardCapture(object sender, RoutedEventArgs e)
        {
            bool status = false;
            // If StartCapture throws, status stays false, so an exception is handled the same way
            // as a refused start.
            try
            {
                tvm.TuningDisplayMode = TuningViewModel.TuningDisplayModeEnum.Scale48k;
                status = vm.StartCapture(tvm.SelectedInputAudioDevice, tvm.SelectedOutputAudioDevice);
                tvm.TuningUpdatesEnabled = true;
                CaptureFromFile.IsEnabled = false;
                CaptureFromDongle.IsEnabled = false;
            }
            catch (Exception) { }
            if (!status)
            {
                // Undoes the partial start (tuning updates off, capture stopped, other sources
                // enabled again) before the warning names both devices.
                StopSoundcardCapture(null, null);
                MessageBox.Show(this, string.Format("Sorry, unable to capture/playback using audio devices:\n{0}\n{1}\nPlease select a device that supports 96kHz sampling rate or seek help at http://forum.example", tvm.SelectedInputAudioDevice.DisplayName, tvm.SelectedOutputAudioDevice.DisplayName), "ESEO Dashboard", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Also used as the clean-up after a failed start, which is why it accepts null arguments;
        /// tuning updates are switched off before capture stops.
        /// </summary>
        private void StopSoundcardCapture(object sender, RoutedEventArgs e)
        {
            tvm.TuningUpdatesEnabled = false;
            vm.StopCapture();
            CaptureFromFile.IsEnabled = true;
            CaptureFromDongle.IsEnabled = true;
        }

        private void WriteToDisk_Unchecked(object sender, RoutedEventArgs e)
        {
            vm.StopWritingToDisk();
        }

        /// <summary>
        /// Asks where to write the capture, with "capture.funcubebin" offered as the default name.
        /// </summary>
        private void WriteToDisk_Checked(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.FileName = "capture.funcubebin";
            dlg.DefaultExt = ".funcubebin";
            dlg.Filter = "FUNcube Binary Files (.funcubebin)|*.funcubebin";
            var result = dlg.ShowDialog();
            if (result == true)
            {
                string filename = dlg.FileName;
                vm.StartWritingToDisk(filename);
            }
            else
            {
                // Cancelling leaves the menu item unchecked, so its checked state matches whether
                // writing started.
                WriteToDisk.IsChecked = false;
            }
        }

        /// <summary>
        /// Capture from a WAV file uses the 96k tuning scale and locks out the sound-card and
        /// dongle sources.
        /// </summary>
        private void StartFileCapture(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.FileName = "";
            dlg.DefaultExt = ".wav";
            dlg.Filter = "WAV Files (.wav)|*.wav";
            var result = dlg.ShowDialog();
            if (result == true)
            {
                string filePath = dlg.FileName;
                // The dialog result variable is reused for the capture result; it is reset so that
                // an exception inside the try counts as a failure.
                result = false;
                try
                {
                    result = vm.StartAudioFileCapture(filePath);
                    tvm.TuningDisplayMode = TuningViewModel.TuningDisplayModeEnum.Scale96k;
                    tvm.TuningUpdatesEnabled = true;
                    CaptureFromSoundcard.IsEnabled = false;
                    CaptureFromDongle.IsEnabled = false;
                }
                catch (Exception) { }
            }
            else
            {
                // A cancelled dialog is no failure: no warning is shown, and the menu item is
                // unchecked again, as for Write To Disk.
                CaptureFromFile.IsChecked = false;
                return;
            }
            // Reached only after a file was chosen; a failed or throwing start is cleaned up the
            // same way as a normal stop.
            if (result == false)
            {
                StopFileCapture(null, null);
                MessageBox.Show(this, "Sorry, unable to capture from file\nPlease try another or seek help at http://forum.example", "ESEO Dashboard", MessageBoxButton.OK, MessageBoxImage.Warning);                    
            }
        }

        /// <summary>
        /// Same clean-up as the sound-card stop, except it re-enables the sound-card and dongle
        /// items instead.
        /// </summary>
        private void StopFileCapture(object sender, RoutedEventArgs e)
        {
            tvm.TuningUpdatesEnabled = false;
            vm.StopCapture();
            CaptureFromSoundcard.IsEnabled = true;
            CaptureFromDongle.IsEnabled = true;
        }

        private void ClearCapture_Click(object sender, RoutedEventArgs e)
        {
            // Clearing only happens after an explicit Yes; No or closing the box keeps the data.
            if (MessageBoxResult.Yes == MessageBox.Show("Are you sure you wish to clear all captured data?", "Clear Data", MessageBoxButton.YesNo))
            {
                vm.ClearData();
            }
        }
        
        /// <summary>
        /// Stops through the view model's dongle-specific method rather than StopCapture, and
        /// re-enables the file and sound-card sources.
        /// </summary>
        private void StopDongleCapture(object sender, RoutedEventArgs e)
        {
            tvm.TuningUpdatesEnabled = false;
            vm.StopDongleCapture();
            CaptureFromFile.IsEnabled = true;
            CaptureFromSoundcard.IsEnabled = true;
        }

        /// <summary>
        /// Uses the selected sound-card devices with the dongle and the 96k tuning scale; as with
        /// the sound-card path, an exception leaves status false.
        /// </summary>
        private void StartDongleCapture(object sender, RoutedEventArgs e)
        {
            bool status = false;
            try
            {
                status = vm.StartDongleCapture(tvm.SelectedInputAudioDevice, tvm.SelectedOutputAudioDevice);
                tvm.TuningDisplayMode = TuningViewModel.TuningDisplayModeEnum.Scale96k;
                tvm.TuningUpdatesEnabled = true;
                CaptureFromFile.IsEnabled = false;
                CaptureFromSoundcard.IsEnabled = false;
            }
            catch (Exception) { }
            if (!status)
            {
                // Clean-up runs before the warning so the menu items are usable again while the
                // message is shown.
                StopDongleCapture(null, null);
                MessageBox.Show(this, "Sorry, unable to capture using FUNcube Dongle\nPlease try another device or seek help at http://forum.example", "ESEO Dashboard", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void About_Click(object sender, RoutedEventArgs args)
        {
            // Shown modally with this window as owner.
            WPFAboutBox1 about = new WPFAboutBox1(this);
            about.ShowDialog();
        }

        private void CheckForUpdates_Click(object sender, RoutedEventArgs args)
        {
            vm.CheckForUpdate();
        }

        private void ClearDecodeCounter_Click(object sender, RoutedEventArgs args)
        {
            vm.ClearDecodeCounter();
        }

        private void ClearMissedCounter_Click(object sender, RoutedEventArgs args)
        {
            vm.ClearMissedCounter();
        }

        #endregion
        #region [ Fitter ]

        private void Fitter_CopySelectedMessage(object sender, RoutedEventArgs e)
        {
            Fitter_CopySelectedToClipboard(false);
        }

        private void Fitter_CopySelectedComplete(object sender, RoutedEventArgs e)
        {
            Fitter_CopySelectedToClipboard(true);
        }

        /// <summary>
        /// Walks the list's Items, not SelectedItems, so copied lines follow the list's order
        /// rather than the order they were selected in. With allinformation each line is "time,
        /// sequence, name, message"; otherwise only the message. Nothing is copied when nothing is
        /// selected.
        /// </summary>
        private void Fitter_CopySelectedToClipboard(bool allinformation)
        {
            if (fitterlist.SelectedItems.Count > 0)
            {
                string selected = "";
                foreach (Fitter item in fitterlist.Items)
                {
                    if (fitterlist.SelectedItems.Contains(item))
                    {
                        if (allinformation)
                        {
                            selected += item.ReceiveTime + ", ";
                            selected += item.SequenceNumber + ", ";
                            selected += item.PacketName + ", ";
                        }
                        selected += item.Message + "\n";
                    }
                }
                Clipboard.SetText(selected);
            }            
        }
        #endregion
        #region [ Hexdump ]

        private void HexDump_CopyLatest(object sender, RoutedEventArgs e)
        {
            HexDumpToClipboard(1);
        }

        /// <summary>
        /// Copies the first 24 packets in list order, or fewer if the list is shorter.
        /// </summary>
        private void HexDump_CopyCycle(object sender, RoutedEventArgs e)
        {
            HexDumpToClipboard(24);
        }

        private void HexDump_CopyAll(object sender, RoutedEventArgs e)
        {
            HexDumpToClipboard(rawframehexdump.Items.Count);
        }

        /// <summary>
        /// Copies the first items hex dumps in list order, one per line, with the count clamped to
        /// the list size; e.g. 24 requested from 10 rows copies 10. The clipboard is left unchanged
        /// when the list is empty or items is 0 or less.
        /// </summary>
        private void HexDumpToClipboard(int items)
        {
            string selected = "";
            if(items > rawframehexdump.Items.Count)
            {
                items = rawframehexdump.Items.Count;
            }
            int i = 0;
            for (; i < items; i++)
            {                
                selected += ((Packet)rawframehexdump.Items[i]).HexDump;
                selected += "\n";
            }
            if (i > 0)
            {
                Clipboard.SetText(selected);
            }
        }

        #endregion
        #region [ Plotting ]

        /// <summary>
        /// Finds the linear Y axis titled with the given units, or creates one with grid lines and
        /// adds it to the chart, so every series in e.g. "V" plots against a single shared axis.
        /// </summary>
        private LinearAxis GetAxis(Chart chart, string units)
        {
            LinearAxis newAxis = null;

            foreach (IAxis axis in chart.Axes)
            {
                LinearAxis linAxis = axis as LinearAxis;

                if (linAxis != null && units.Equals(linAxis.Title))
                {
                    newAxis = linAxis;
                    break;
                }
            }

            if (newAxis == null)
            {
                newAxis = new LinearAxis();
                newAxis.Title = units;
                newAxis.Orientation = AxisOrientation.Y;
                newAxis.ShowGridLines = true;
                chart.Axes.Add(newAxis);
            }
            return newAxis;
        }

        /// <summary>
        /// Removes the first linear axis titled with these units; the break matters because
        /// removing from the collection while enumerating it would make the next iteration throw.
        /// </summary>
        private void RemoveAxis(Chart chart, string units)
        {
            foreach (IAxis axis in chart.Axes)
            {
                LinearAxis linAxis = axis as LinearAxis;
                if (linAxis != null && units.Equals(linAxis.Title))
                {
                    chart.Axes.Remove(linAxis);
                    break;
                }
            }
        }

        /// <summary>
        /// Toggles a telemetry item in the single "RealTime Graph" document: the first click adds a
        /// series bound to the live packet store, and a second click on the same item removes it.
        /// </summary>
        private void RealtimeHyperlink_Click(object sender, RoutedEventArgs e)
        {
            PopupChart chartWnd = null;
            Hyperlink originalSource = e.OriginalSource as Hyperlink;
            if (originalSource == null)
                return;
            LayoutTelemetryItem item = originalSource.DataContext as LayoutTelemetryItem;
            if (item == null)
                return;
            
                                                  
            if (dockManager.Documents.Any(d => d.Title == "RealTime Graph"))
            {
                chartWnd = (PopupChart)dockManager.Documents.First(d => d.Title == "RealTime Graph");
            }
            else
            {                                
                chartWnd = new PopupChart();
            }

            // The first call occurs before we have telemetry values appended to the original final set of
            // datapoints - doh!
            vm.PacketStore.FirstPacket.Telemetry.Add(new RawTelemetryValue(0, item.dataIndex));
            
            // Bound to the live packet list, with receive time as X and the item's telemetry value
            // as Y.
            LineSeriesEx telemLine = new LineSeriesEx();
            telemLine.ItemsSource = vm.PacketStore.Packets;

            telemLine.IndependentValueBinding = new Binding("ReceiveTime");
            // For dataIndex 5 with raw data off the path is
            // "Telemetry.TelemetryValues[5].AsDouble"; with it on it ends in ".AsRaw".
            telemLine.DependentValueBinding = new Binding(String.Format("Telemetry.TelemetryValues[{0}]{1}", item.dataIndex, (ShowRawData.IsChecked ? ".AsRaw" : ".AsDouble")));
            telemLine.Name = item.dataIndex.ToString();
            telemLine.Units = ShowRawData.IsChecked ? "raw" : item.units;
            // E.g. description "Battery voltage" with units "V" gives "Battery voltage (V)"; empty
            // units give the description alone. Raw series all carry "raw" units, so they share
            // one axis.
            telemLine.Title = item.description + (String.IsNullOrEmpty(telemLine.Units) ? "" : " (" + telemLine.Units + ")");
            // Runs before the duplicate check, so the axis exists for this series' units whether
            // the series is added or removed below.
            telemLine.DependentRangeAxis = GetAxis(chartWnd.TheChart, telemLine.Units);

            // Try to find the current series with the same title
            bool replace = false; int axisCount = 0;
            // Series are matched by Title, which carries both the item and its units, so the same
            // item in raw and scaled form counts as two series. After a match, telemLine refers to
            // the existing series, and axisCount counts how many series share its units.
            foreach (LineSeriesEx lineSeries in chartWnd.TheChart.Series)
            {
                if (lineSeries != null && lineSeries.Title != null && lineSeries.Title.Equals(telemLine.Title))
                {
                    // Existing series to be replaced
                    telemLine = lineSeries;
                    replace = true;
                }

                if (lineSeries != null && lineSeries.Units != null && lineSeries.Units.Equals(telemLine.Units))
                {
                    ++axisCount;
                }
            }

            // The existing series is removed only after the loop ends, so the collection is not
            // changed while it is being enumerated.
            if (replace)
            {
                // Close the series
                chartWnd.TheChart.Series.Remove(telemLine);

                // A count of 1 means the series being removed was the only one on that axis, so
                // the axis goes too; with others still on it, the axis stays.
                if (axisCount == 1)
                {
                    RemoveAxis(chartWnd.TheChart, telemLine.Units);
                }
            }
            else
            {
                chartWnd.TheChart.Series.Add(telemLine);
            }

            // The title is set on every path because the next click finds this document by that
            // title.
            chartWnd.Title = "RealTime Graph";
            chartWnd.Show(dockManager);
            chartWnd.Activate();
        }

        /// <summary>
        /// Same toggle as the real-time graph, but in the "Whole Orbit Graph" document and bound to
        /// whole-orbit samples, with collect time as X.
        /// </summary>
        private void wholeOrbitHyperlink_Click(object sender, RoutedEventArgs e)
        {
            PopupChart chartWnd = null;
            Hyperlink originalSource = e.OriginalSource as Hyperlink;
            if (originalSource == null)
                return;
            LayoutTelemetryItem item = originalSource.DataContext as LayoutTelemetryItem;
            if (item == null)
                return;

            if (dockManager.Documents.Any(d => d.Title == "Whole Orbit Graph"))
            {
                chartWnd = (PopupChart)dockManager.Documents.First(d => d.Title == "Whole Orbit Graph");
            }
            else
            {
                chartWnd = new PopupChart();
                // Only a newly created window gets the samples as its DataContext; an existing one
                // keeps what it has.
                chartWnd.DataContext = vm.PacketStoreWO.Samples;
            }
            LineSeriesEx telemLine = new LineSeriesEx();
            telemLine.ItemsSource = vm.PacketStoreWO.Samples;
            
            telemLine.IndependentValueBinding = new Binding("CollectTime");
            // Whole-orbit samples hold their values directly, so the path has no "Telemetry."
            // prefix, e.g. "TelemetryValues[5].AsDouble".
            telemLine.DependentValueBinding = new Binding(String.Format("TelemetryValues[{0}]{1}", item.dataIndex, (ShowRawData.IsChecked ? ".AsRaw" : ".AsDouble")));
            telemLine.Name = item.dataIndex.ToString();
            telemLine.Units = ShowRawData.IsChecked ? "raw" : item.units;
            telemLine.Title = item.description + (String.IsNullOrEmpty(telemLine.Units) ? "" : " (" + telemLine.Units + ")");
            telemLine.DependentRangeAxis = GetAxis(chartWnd.TheChart, telemLine.Units);

            // Try to find the current series with the same title
            bool replace = false; int axisCount = 0;
            // As in the real-time handler: match on Title to toggle, count series sharing the
            // units to decide whether the axis goes.
            foreach (LineSeriesEx lineSeries in chartWnd.TheChart.Series)
            {
                if (lineSeries != null && lineSeries.Title != null && lineSeries.Title.Equals(telemLine.Title))
                {
                    // Existing series to be replaced
                    telemLine = lineSeries;
                    replace = true;
                }

                if (lineSeries != null && lineSeries.Units != null && lineSeries.Units.Equals(telemLine.Units))
                {
                    ++axisCount;
                }
            }

            if (replace)
            {
                // Close the series
                chartWnd.TheChart.Series.Remove(telemLine);

                if (axisCount == 1)
                {
                    RemoveAxis(chartWnd.TheChart, telemLine.Units);
                }
            }
            else
            {
                chartWnd.TheChart.Series.Add(telemLine);
            }
            chartWnd.Title = "Whole Orbit Graph";
            chartWnd.Show(dockManager);
            chartWnd.Activate();
        }

        #endregion
        #region [ Themes ]

        private void SetDefaultTheme(object sender, RoutedEventArgs e)
        {
            // Same dark theme that Initialise applies at start-up.
            AvalonDock.ThemeFactory.ChangeTheme(new Uri("/AvalonDock.Themes;component/themes/ExpressionDark.xaml", UriKind.RelativeOrAbsolute));
        }

        private void ChangeCustomTheme(object sender, RoutedEventArgs e)
        {
            // The menu item's Tag holds the theme resource URI as a string.
            AvalonDock.ThemeFactory.ChangeTheme(new Uri((string)((MenuItem)sender).Tag, UriKind.RelativeOrAbsolute));
        }

        private void ChangeStandardTheme(object sender, RoutedEventArgs e)
        {
            // Here the Tag is passed to ChangeTheme as a string rather than turned into a URI.
            AvalonDock.ThemeFactory.ChangeTheme((string)((MenuItem)sender).Tag);
        }

        private void ChangeColor(object sender, RoutedEventArgs e)
        {
            // The menu item's Header text is parsed as a colour name, e.g. "Green"; ColorConverter
            // throws a FormatException for text it cannot parse.
            AvalonDock.ThemeFactory.ChangeColors((Color)ColorConverter.ConvertFromString(((MenuItem)sender).Header.ToString()));
        }
        #endregion
        #region [ Random Data]

        private void StartRandomDataCapture(object sender, RoutedEventArgs e)
        {
            // Random data is started before tuning updates are switched on; stopping does the
            // reverse.
            vm.StartRandomData();
            tvm.TuningUpdatesEnabled = true;
        }

        private void StopRandomDataCapture(object sender, RoutedEventArgs e)
        {
            tvm.TuningUpdatesEnabled = false;
            vm.StopRandomData();
        }

        private void ShowRawData_CheckChanged(object sender, RoutedEventArgs e)
        {
            // A null property name in a PropertyChanged event tells WPF bindings that every
            // property may have changed, so the values shown for the current packet are read again
            // under the new raw or scaled choice.
            if (vm.Realtime.CurrentPacket != null)
            {
                vm.Realtime.CurrentPacket.NotifyPropertyChanged(null);
            }
        }

        #endregion
    }
}
