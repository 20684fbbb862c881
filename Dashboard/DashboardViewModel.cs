/*
 * Receives decoded frames from up to four sources that can run at once: one audio capture
 * (soundcard or wave file), the dongle, a session playback and random data. Each frame takes one
 * path: into the packet store, then to the fitter-debug, fitter or whole-orbit store by packet
 * kind, then to both forwarding managers, then to any open recording file, and finally into the
 * decode and missed-frame counters. That path runs under frameLock, which the recording start and
 * stop and ClearData also take, so a frame never meets a half-swapped recording file or a
 * half-cleared store. Every source is created through Listen, which hooks it to DataReceived, and
 * ended through Stop, which shuts it down and empties its field.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;

namespace Dashboard
{
    /// <summary>
    /// Joins the frame sources, the stores, the recording and the two forwarding managers. Frames
    /// arrive on the sources' worker threads; nothing here needs WPF.
    /// </summary>
    public class DashboardViewModel : INotifyPropertyChanged
    {
        private PacketDataStore packetStore = new PacketDataStore();
        private WholeOrbitDataStore packetStoreWO = new WholeOrbitDataStore();
        private FitterDataStore fitterStore = new FitterDataStore();
        private FitterDebug fitterDebug = new FitterDebug();
        private LayoutWholeOrbit wholeOrbitLayout = new LayoutWholeOrbit();
        private Realtime realtime;
        private WarehouseManager warehouse;
        private PayloadStreamManager scienceStream;

        // soundcard or .wav file, dongle, session file, random data
        private DataCollect capture;
        /// <summary>
        /// The soundcard and wave-file sources share the capture field, so starting one replaces
        /// the other. dongleCapture, session and randomData each have their own field and can run
        /// alongside it.
        /// </summary>
        private DataCollect dongleCapture;
        private DataCollect session;
        private DataCollect randomData;

        /// <summary>
        /// Serialises the frame path against recording start and stop and ClearData, and against
        /// other sources delivering frames at the same moment.
        /// </summary>
        private object frameLock = new object();
        private FileStream recording;
        private int decodeCount;
        private int missedCount;
        /// <summary>
        /// Stays -1 until the first frame with an id from 0 to 23 arrives, so that frame only sets
        /// the baseline and adds nothing to missedCount.
        /// </summary>
        private int lastFrameId = -1;
        private string dongleDetected;
        private string statusText;

        public event PropertyChangedEventHandler PropertyChanged;

        public DashboardViewModel()
        {
            // Realtime reads the same packetStore that DataReceived fills, and both managers are
            // given this instance.
            realtime = new Realtime(packetStore, new LayoutRealTime());
            warehouse = new WarehouseManager(this);
            scienceStream = new PayloadStreamManager(this);
            // Asked once of the native library here; later changes come only through the
            // DongleDetected setter.
            dongleDetected = AudioLib.Dongle.Exists();
        }

        #region Properties
        public PacketDataStore PacketStore { get { return packetStore; } }
        public WholeOrbitDataStore PacketStoreWO { get { return packetStoreWO; } }
        public FitterDataStore FitterStore { get { return fitterStore; } }
        public FitterDebug FitterDebug { get { return fitterDebug; } }
        public Realtime Realtime { get { return realtime; } }
        public LayoutWholeOrbit WholeOrbitLayout { get { return wholeOrbitLayout; } }
        public int DecodeCount { get { return decodeCount; } }
        public int MissedCount { get { return missedCount; } }

        /// <summary>
        /// The attached dongle's name; empty when there is none.
        /// </summary>
        public string DongleDetected
        {
            get { return dongleDetected; }
            set
            {
                dongleDetected = value;
                NotifyPropertyChanged("DongleDetected");
            }
        }

        public string UploadsText
        {
            // Built from the manager's counters on each read, with no backing field, so bound
            // views update only when a PropertyChanged for "UploadsText" is raised.
            get { return string.Format("Warehouse: {0}, {1} waiting, {2} sent", warehouse.SubmitOK, warehouse.SubmitWaitingCount, warehouse.TotalSubmitCount); }
        }

        public string ESEOStreamText
        {
            get { return string.Format("ESEO stream: {0}, {1} waiting, {2} sent", scienceStream.SubmitOK, scienceStream.SubmitWaitingCount, scienceStream.TotalSubmitCount); }
        }

        /// <summary>
        /// The outcome of the last update check or session load.
        /// </summary>
        public string StatusText
        {
            get { return statusText; }
            private set
            {
                statusText = value;
                NotifyPropertyChanged("StatusText");
            }
        }
        #endregion

        /// <summary>
        /// Public, so code outside the class that holds this instance can raise notices. Handlers
        /// run on the caller's thread, which for frames is the source's worker thread.
        /// </summary>
        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        #region Frames
        private DataCollect Listen(DataCollect source)
        {
            source.OnDataReceived += DataReceived;
            return source;
        }

        /// <summary>
        /// May be called by several sources' worker threads at once; the lock makes them take
        /// turns.
        /// </summary>
        private void DataReceived(byte[] data, float frequency, int errorCount, DateTime receivedTime)
        {
            lock (frameLock)
            {
                Packet packet = new Packet(data, frequency, errorCount, receivedTime);
                // Added first, so the packet takes its missing readings from the previous packet
                // before the other stores and the managers see it.
                packetStore.Add(packet);

                // The debug-fitter test comes first, so such a packet never reaches fitterStore
                // even if IsFitter is also true. Every packet, whatever its kind, still goes to
                // both managers.
                if (packet.IsDebugFitter)
                    fitterDebug.Initialise(((PayloadTelemetryValue)packet.Telemetry.Get(Telemetry.DataIndex.Payload)).AsBytes);
                else if (packet.IsFitter)
                    fitterStore.Add(packet);
                else if (packet.IsWholeOrbit)
                    packetStoreWO.Add(packet);

                warehouse.SendPacket(packet);
                scienceStream.SendPacket(packet);

                if (recording != null)
                {
                    recording.Write(data, 0, data.Length);
                    // Flushed after every frame, so the file holds each frame written so far even
                    // if the program ends without StopWritingToDisk.
                    recording.Flush();
                }

                // Frame ids run 0 to 23 in order; a jump shows how many were missed.
                decodeCount++;
                // Ids outside 0 to 23 count as decoded but leave lastFrameId and missedCount
                // alone. For example, last 5 and now 8 gives (3+23)%24 = 2 missed, last 23 and now
                // 0 gives 0, and 5 followed by 5 again gives 23.
                if (packet.FrameId >= 0 && packet.FrameId < 24)
                {
                    if (lastFrameId >= 0)
                        missedCount += (packet.FrameId - lastFrameId + 23) % 24;
                    lastFrameId = packet.FrameId;
                }
            }

            // Raised after the lock is released, on the delivering worker thread.
            NotifyPropertyChanged("Realtime");
            NotifyPropertyChanged("FitterDebug");
            NotifyPropertyChanged("DecodeCount");
            NotifyPropertyChanged("MissedCount");
        }
        #endregion

        #region Capture
        public bool StartCapture(AudioDevice input, AudioDevice output)
        {
            StopCapture();
            // Hooked to DataReceived before Initialise, so the handler is attached by the time
            // decoding begins. If Initialise fails, the source stays in capture and the next
            // StopCapture still shuts it down.
            capture = Listen(new AudioDeviceDataCollect(false));
            return capture.Initialise(input, output);
        }

        public bool StartAudioFileCapture(string fileName)
        {
            StopCapture();
            capture = Listen(new AudioFileDataCollect());
            return capture.Initialise(fileName);
        }

        public void StopCapture()
        {
            Stop(ref capture);
        }

        public bool StartDongleCapture(AudioDevice input, AudioDevice output)
        {
            StopDongleCapture();
            dongleCapture = Listen(new AudioDeviceDataCollect(true));
            return dongleCapture.Initialise(input, output);
        }

        public void StopDongleCapture()
        {
            Stop(ref dongleCapture);
        }

        public void StartRandomData()
        {
            StopRandomData();
            randomData = Listen(new RandomDataCollect());
            // Initialise's result is not passed on; the timer is enabled there.
            randomData.Initialise();
        }

        public void StopRandomData()
        {
            Stop(ref randomData);
        }

        /// <summary>
        /// Takes the field by ref so the caller's field itself is cleared. An empty field is simply
        /// left null.
        /// </summary>
        private static void Stop(ref DataCollect source)
        {
            if (source != null)
                source.Shutdown();
            source = null;
        }
        #endregion

        #region Sessions and recording
        /// <summary>
        /// Plays the session file back; a file that can't be opened is reported in StatusText.
        /// </summary>
        public bool LoadSessionFromDisk(string fileName)
        {
            // Replaces only an earlier session playback; live capture keeps running.
            Stop(ref session);
            try
            {
                session = Listen(new SessionFileDataCollect());
                return session.Initialise(fileName);
            }
            catch (Exception e)
            {
                // Nothing was opened, so there is nothing to shut down.
                session = null;
                StatusText = "Unable to open session: " + e.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes every stored frame, oldest first, back to back: the format sessions are read in.
        /// </summary>
        public void WriteSessionToDisk(string fileName)
        {
            Packet[] packets;
            // Copied under the collection's own lock, the one PacketDataStore.Add takes, and
            // written out after it is released so arriving frames don't wait on disk writes.
            // Reverse turns the newest-first store into oldest-first.
            lock (packetStore.Packets)
                packets = packetStore.Packets.Reverse().ToArray();
            using (FileStream file = File.Create(fileName))
            {
                foreach (Packet packet in packets)
                    file.Write(packet.Raw, 0, packet.Raw.Length);
            }
        }

        public void StartWritingToDisk(string fileName)
        {
            lock (frameLock)
            {
                // StopWritingToDisk takes frameLock again, which a thread already holding it may
                // do, and closes any earlier recording first.
                StopWritingToDisk();
                recording = File.Create(fileName);
            }
        }

        public void StopWritingToDisk()
        {
            lock (frameLock)
            {
                if (recording != null)
                    recording.Close();
                recording = null;
            }
        }
        #endregion

        #region Counters and data
        public void ClearData()
        {
            lock (frameLock)
            {
                // The decode and missed counters and lastFrameId are left as they were.
                packetStore.Clear();
                packetStoreWO.Clear();
                lock (fitterStore.Packets)
                    fitterStore.Packets.Clear();
            }
            NotifyPropertyChanged("Realtime");
        }

        public void ClearDecodeCounter()
        {
            // Changed without frameLock, unlike the increments in DataReceived.
            decodeCount = 0;
            NotifyPropertyChanged("DecodeCount");
        }

        public void ClearMissedCounter()
        {
            missedCount = 0;
            NotifyPropertyChanged("MissedCount");
        }
        #endregion

        public bool CanUploadToWarehouse()
        {
            return warehouse.SettingsValid;
        }

        /// <summary>
        /// Asks the update address for the newest version number and says whether it is newer
        /// than this program's.
        /// </summary>
        public void CheckForUpdate()
        {
            // An empty setting, its default, ends the check here without any network request.
            string url = Properties.Settings.Default.UpdateCheckUrl;
            if (string.IsNullOrEmpty(url))
            {
                StatusText = "No update address is set";
                return;
            }
            try
            {
                Version newest;
                using (WebClient client = new WebClient())
                    newest = Version.Parse(client.DownloadString(url).Trim());
                Version current = typeof(DashboardViewModel).Assembly.GetName().Version;
                StatusText = newest > current ? string.Format("Version {0} is available", newest) : "This is the newest version";
            }
            catch (Exception e)
            {
                StatusText = "Update check failed: " + e.Message;
            }
        }

        /// <summary>
        /// Stops every source, the recording and the managers' threads, and closes the log.
        /// </summary>
        public void Shutdown()
        {
            // Sources stop first so no new frames begin. StopWritingToDisk then waits on frameLock
            // for any frame still in progress before closing the file.
            StopCapture();
            StopDongleCapture();
            StopRandomData();
            Stop(ref session);
            StopWritingToDisk();
            warehouse.StopThreadedSubmit();
            scienceStream.StopThreadedSubmit();
            // The log is closed last, after everything that might still write to it has stopped.
            Log.Close();
        }
    }
}
