/*
 * Plays back recorded telemetry from a binary file and decodes one fixed bit layout of debug
 * values. FileDataCollect opens the file in Initialise and starts a timer. Each tick reads the
 * next 256-byte frame and hands it to the base class through AddData, until a short read ends
 * playback. The reader and the timer are shared between the tick handler and Shutdown, and both
 * work under a lock on the timer, so Initialise must run before Shutdown. FitterDebug starts every
 * property at zero, then Initialise overwrites them by reading fields from a byte array in a fixed
 * order, but only when the first byte is 255.
 */
using System.Windows;
using System.Collections.ObjectModel;

using AvalonDock;
using System.Windows.Threading;
using Dashboard.Properties;

using System.Runtime.CompilerServices;
using BKSystem.IO;
using System.IO;
using Ookii.Dialogs.Wpf;

using System.Windows.Controls;

using System.Windows.Automation;
using System.Windows.Automation.Peers;

using System.Windows.Controls.Primitives;

using System.Timers;


using System.Xml.Serialization;


namespace Dashboard
{
    /// <summary>
    /// Replays a recorded file as if frames were arriving live, feeding 256-byte frames into the
    /// base DataCollect on a timer.
    /// </summary>
    public class FileDataCollect : DataCollect
    {
        /// <summary>
        /// Opened by OpenInputFile and closed and cleared by Shutdown; the tick handler reads
        /// frames only while this is non-null.
        /// </summary>
        BinaryReader reader;
        /// <summary>
        /// Starts at a 500 ms interval, and after the first frame the interval comes from
        /// Settings.Default.RecPlaybackSpeed. The timer object is also the lock that orders ticks
        /// against Shutdown.
        /// </summary>
        System.Timers.Timer injectData = new System.Timers.Timer(500);
        FileInfo[] files = new FileInfo[0];

        /// <summary>
        /// Only wires up the tick handler; the timer stays disabled until Initialise has opened a
        /// file, so no tick can run without a reader.
        /// </summary>
        public FileDataCollect() : base()
        {
            injectData.Elapsed += new ElapsedEventHandler(_injectData_Elapsed);
        }

        /// <summary>
        /// The file is opened before the timer is enabled, so the first tick always finds a reader.
        /// If File.OpenRead throws (missing file, no access), the exception leaves before the timer
        /// starts and before the base Initialise runs.
        /// </summary>
        public override bool Initialise(string fileName)
        {
            OpenInputFile(fileName);
            injectData.Enabled = true;
            return base.Initialise(fileName);
        }

        /// <summary>
        /// Stops the timer and closes the file under the tick lock, then defers to the base
        /// Shutdown. It expects Initialise to have opened a reader, because reader.Close is called
        /// without a null check.
        /// </summary>
        public override bool Shutdown()
        {
            lock (injectData)
            {
                injectData.Enabled = false;
                // BinaryReader.Close also closes the underlying FileStream, so this releases the
                // file handle.
                reader.Close();
                reader = null;
            }
            return base.Shutdown();
        }

        /// <summary>
        /// Closes any earlier reader first, so calling Initialise twice does not keep the old file
        /// open. The result is true whenever the method returns, because File.OpenRead reports
        /// failure by throwing.
        /// </summary>
        private bool OpenInputFile(string sourceName)
        {
            if (reader != null) reader.Close();
            FileStream fs = File.OpenRead(sourceName);
            reader = new BinaryReader(fs);
            return (null != reader);
        }

        /// <summary>
        /// Disables the timer on entry so a slow read or AddData cannot overlap the next tick. The
        /// timer is switched back on only after a complete frame, which makes playback stop by
        /// itself at the end of the file.
        /// </summary>
        void _injectData_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Under the same lock as Shutdown, so a tick never reads a closed reader or restarts
            // the timer once playback has been shut down.
            lock (injectData)
            {
                injectData.Enabled = false;
                if (reader != null)
                {
                    byte[] frame;
                    try
                    {
                        // BinaryReader.ReadBytes returns fewer bytes, or an empty array, at the
                        // end of the stream rather than throwing, so the length check below is
                        // what normally detects the end.
                        frame = reader.ReadBytes(256);
                    }
                    catch (EndOfStreamException)
                    {
                        // Playback stops without closing the reader; Shutdown still closes it
                        // later.
                        injectData.Enabled = false;
                        return;
                    }
                    // A trailing partial frame is dropped. For example, a 600-byte file yields two
                    // full frames (512 bytes), and the third read returns 88 bytes, so playback
                    // stops without passing those bytes on.
                    if (frame.Length != 256)
                    {
                        injectData.Enabled = false;
                    }
                    else
                    {
                        // The whole 256-byte frame goes to the base class's AddData with fixed
                        // values for the other two arguments.
                        AddData(frame, 0.0f, 0);
                        injectData.Enabled = true;
                        // The new interval only affects later ticks. So the first frame arrives
                        // after 500 ms, and every later frame uses the configured playback speed
                        // read fresh on each tick, so a settings change takes effect on the next
                        // frame.
                        injectData.Interval = Settings.Default.RecPlaybackSpeed;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Holds one decoded set of debug telemetry: plain numbers as RawTelemetryValue, and single-bit
    /// flags (the Ants and Auto groups) as BoolOnOffTelemetryValue.
    /// </summary>
    public class FitterDebug
    {
        public TelemetryValue DtmfRejectedToneCount { get; set; }
        public TelemetryValue DeployCount0 { get; set; }
        public TelemetryValue DeployCount1 { get; set; }
        public TelemetryValue DeployCount2 { get; set; }
        public TelemetryValue StateCycle { get; set; }
        public TelemetryValue StateDeviceCycle { get; set; }
        public TelemetryValue StateSequence { get; set; }
        public TelemetryValue StateDeviceError { get; set; }
        public TelemetryValue StateDeviceEnable { get; set; }
        public TelemetryValue StateCksum { get; set; }
        public TelemetryValue EclipseThresholdCurrent { get; set; }
        public TelemetryValue EclipseThresholdVolts { get; set; }
        public TelemetryValue EclipseHysteresisCurrent { get; set; }
        public TelemetryValue EclipseHysteresisVolts { get; set; }
        public TelemetryValue EclipsePanelEnableCurrent { get; set; }
        public TelemetryValue EclipsePanelEnableVolts { get; set; }
        public TelemetryValue EclipseMinNewModeDuration { get; set; }
        public TelemetryValue EclipseNewModeDuration { get; set; }
        public TelemetryValue EclipseActiveCountRxonly { get; set; }
        public TelemetryValue EclipseActiveCountAmateur { get; set; }
        public TelemetryValue EclipseActiveCountRxonlyRemaining { get; set; }
        public TelemetryValue EclipseActiveCountAmateurRemaining { get; set; }
        public TelemetryValue EclipseModulationDivider { get; set; }
        public TelemetryValue EclipseCksum { get; set; }
        public TelemetryValue SafeEpsTemp0 { get; set; }
        public TelemetryValue SafeEpsTemp1 { get; set; }
        public TelemetryValue SafeEpsTemp2 { get; set; }
        public TelemetryValue SafeEpsTemp3 { get; set; }
        public TelemetryValue SafeEpsTemp4 { get; set; }
        public TelemetryValue SafeThresholdVolts0 { get; set; }
        public TelemetryValue SafeThresholdVolts1 { get; set; }
        public TelemetryValue SafeThresholdVolts2 { get; set; }
        public TelemetryValue SafeThresholdVolts3 { get; set; }
        public TelemetryValue SafeThresholdVolts4 { get; set; }
        public TelemetryValue SafeHysteresis { get; set; }
        public TelemetryValue SafeMinModeDuration { get; set; }
        public TelemetryValue SafeCurrentModeDuration { get; set; }
        public TelemetryValue SafeCksum { get; set; }
        public TelemetryValue AntsARM { get; set; }
        public TelemetryValue AntsA4B { get; set; }
        public TelemetryValue AntsA4T { get; set; }
        public TelemetryValue AntsA4S { get; set; }
        public TelemetryValue AntsA3B { get; set; }
        public TelemetryValue AntsA3T { get; set; }
        public TelemetryValue AntsA3S { get; set; }
        public TelemetryValue AntsIGN { get; set; }
        public TelemetryValue AntsA2B { get; set; }
        public TelemetryValue AntsA2T { get; set; }
        public TelemetryValue AntsA2S { get; set; }
        public TelemetryValue AntsA1B { get; set; }
        public TelemetryValue AntsA1T { get; set; }
        public TelemetryValue AntsA1S { get; set; }
        public TelemetryValue BurnSideA0 { get; set; }
        public TelemetryValue BurnSideA1 { get; set; }
        public TelemetryValue BurnSideA2 { get; set; }
        public TelemetryValue BurnSideA3 { get; set; }
        public TelemetryValue BurnSideB0 { get; set; }
        public TelemetryValue BurnSideB1 { get; set; }
        public TelemetryValue BurnSideB2 { get; set; }
        public TelemetryValue BurnSideB3 { get; set; }
        public TelemetryValue BurnCksum { get; set; }
        public TelemetryValue AutoBootloadFittermsgs { get; set; }
        public TelemetryValue AutoErrorDevice { get; set; }
        public TelemetryValue AutoAntsPowerCycle { get; set; }
        public TelemetryValue AutoEnableFitterUpload { get; set; }
        public TelemetryValue AutoEclipseSwitch { get; set; }
        public TelemetryValue AutoEclipseForce { get; set; }
        public TelemetryValue AutoSafemodeDetect { get; set; }
        public TelemetryValue AutoSafemodeForce { get; set; }
        public TelemetryValue AutoDebugMode { get; set; }
        public TelemetryValue AutoCycleFitterMsgs { get; set; }
        public TelemetryValue AutoDelayBoot { get; set; }

        /// <summary>
        /// Gives every property a zero value of the same kind that Initialise later stores, so
        /// readers of this object see values of the same types before any frame has been decoded.
        /// </summary>
        public FitterDebug()
        {
            DtmfRejectedToneCount = new RawTelemetryValue(0);
            DeployCount0 = new RawTelemetryValue(0);
            DeployCount1 = new RawTelemetryValue(0);
            DeployCount2 = new RawTelemetryValue(0);
            StateCycle = new RawTelemetryValue(0);
            StateDeviceCycle = new RawTelemetryValue(0);
            StateSequence = new RawTelemetryValue(0);
            StateDeviceError = new RawTelemetryValue(0);
            StateDeviceEnable = new RawTelemetryValue(0);
            StateCksum = new RawTelemetryValue(0);
            EclipseThresholdCurrent = new RawTelemetryValue(0);
            EclipseThresholdVolts = new RawTelemetryValue(0);
            EclipseHysteresisCurrent = new RawTelemetryValue(0);
            EclipseHysteresisVolts = new RawTelemetryValue(0);
            EclipsePanelEnableCurrent = new RawTelemetryValue(0);
            EclipsePanelEnableVolts = new RawTelemetryValue(0);
            EclipseMinNewModeDuration = new RawTelemetryValue(0);
            EclipseNewModeDuration = new RawTelemetryValue(0);
            EclipseActiveCountRxonly = new RawTelemetryValue(0);
            EclipseActiveCountAmateur = new RawTelemetryValue(0);
            EclipseActiveCountRxonlyRemaining = new RawTelemetryValue(0);
            EclipseActiveCountAmateurRemaining = new RawTelemetryValue(0);
            EclipseModulationDivider = new RawTelemetryValue(0);
            EclipseCksum = new RawTelemetryValue(0);
            SafeEpsTemp0 = new RawTelemetryValue(0);
            SafeEpsTemp1 = new RawTelemetryValue(0);
            SafeEpsTemp2 = new RawTelemetryValue(0);
            SafeEpsTemp3 = new RawTelemetryValue(0);
            SafeEpsTemp4 = new RawTelemetryValue(0);
            SafeThresholdVolts0 = new RawTelemetryValue(0);
            SafeThresholdVolts1 = new RawTelemetryValue(0);
            SafeThresholdVolts2 = new RawTelemetryValue(0);
            SafeThresholdVolts3 = new RawTelemetryValue(0);
            SafeThresholdVolts4 = new RawTelemetryValue(0);
            SafeHysteresis = new RawTelemetryValue(0);
            SafeMinModeDuration = new RawTelemetryValue(0);
            SafeCurrentModeDuration = new RawTelemetryValue(0);
            SafeCksum = new RawTelemetryValue(0);
            AntsARM = new BoolOnOffTelemetryValue(0);
            AntsA4B = new BoolOnOffTelemetryValue(0);
            AntsA4T = new BoolOnOffTelemetryValue(0);
            AntsA4S = new BoolOnOffTelemetryValue(0);
            AntsA3B = new BoolOnOffTelemetryValue(0);
            AntsA3T = new BoolOnOffTelemetryValue(0);
            AntsA3S = new BoolOnOffTelemetryValue(0);
            AntsIGN = new BoolOnOffTelemetryValue(0);
            AntsA2B = new BoolOnOffTelemetryValue(0);
            AntsA2T = new BoolOnOffTelemetryValue(0);
            AntsA2S = new BoolOnOffTelemetryValue(0);
            AntsA1B = new BoolOnOffTelemetryValue(0);
            AntsA1T = new BoolOnOffTelemetryValue(0);
            AntsA1S = new BoolOnOffTelemetryValue(0);
            BurnSideA0 = new RawTelemetryValue(0);
            BurnSideA1 = new RawTelemetryValue(0);
            BurnSideA2 = new RawTelemetryValue(0);
            BurnSideA3 = new RawTelemetryValue(0);
            BurnSideB0 = new RawTelemetryValue(0);
            BurnSideB1 = new RawTelemetryValue(0);
            BurnSideB2 = new RawTelemetryValue(0);
            BurnSideB3 = new RawTelemetryValue(0);
            BurnCksum = new RawTelemetryValue(0);
            AutoBootloadFittermsgs = new BoolOnOffTelemetryValue(0);
            AutoErrorDevice = new BoolOnOffTelemetryValue(0);
            AutoAntsPowerCycle = new BoolOnOffTelemetryValue(0);
            AutoEnableFitterUpload = new BoolOnOffTelemetryValue(0);
            AutoEclipseSwitch = new BoolOnOffTelemetryValue(0);
            AutoEclipseForce = new BoolOnOffTelemetryValue(0);
            AutoSafemodeDetect = new BoolOnOffTelemetryValue(0);
            AutoSafemodeForce = new BoolOnOffTelemetryValue(0);
            AutoDebugMode = new BoolOnOffTelemetryValue(0);
            AutoCycleFitterMsgs = new BoolOnOffTelemetryValue(0);
            AutoDelayBoot = new BoolOnOffTelemetryValue(0);
        }

        /// <summary>
        /// Copies the bytes into a BitStream, rewinds it, and reads fields one after another. Each
        /// helper consumes its bit count, so the order of these calls is the frame layout; adding,
        /// removing or resizing one read shifts every field after it. Tracing the reads, the marker
        /// byte and the State group end at bit 128 (byte 16), the Eclipse group at bit 296, the
        /// Safe group at bit 512 (byte 64), and the Ants, Burn and Auto groups at bit 680, so the
        /// layout spans 85 bytes.
        /// </summary>
        public void Initialise(byte[] rawData)
        {
            BitStream bs = new BitStream();
            bs.Write(rawData);
            // Writing leaves the stream position at the end, so it must be reset to 0 before
            // reading, or the first read would start past the data.
            bs.Position = 0;
            // The marker byte is consumed even when it fails the check. When it is not 255, no
            // property is touched and the earlier values stay as they were.
            if (Get8bitsAsUInt(bs) == 255)
            {
                DtmfRejectedToneCount = new RawTelemetryValue(Get16bitsAsUInt(bs));
                DeployCount0 = new RawTelemetryValue(Get8bitsAsUInt(bs));
                DeployCount1 = new RawTelemetryValue(Get8bitsAsUInt(bs));
                DeployCount2 = new RawTelemetryValue(Get8bitsAsUInt(bs));
                StateCycle = new RawTelemetryValue(Get8bitsAsUInt(bs));
                StateDeviceCycle = new RawTelemetryValue(Get8bitsAsUInt(bs));
                StateSequence = new RawTelemetryValue(Get32bitsAsUInt(bs));
                StateDeviceError = new RawTelemetryValue(Get8bitsAsUInt(bs));
                StateDeviceEnable = new RawTelemetryValue(Get8bitsAsUInt(bs));
                StateCksum = new RawTelemetryValue(Get8bitsAsUInt(bs));
                // This byte is read only to skip it, which keeps the Eclipse fields starting at
                // bit 128. The same junk variable absorbs every other skipped byte or bit below.
                TelemetryValue junk = new RawTelemetryValue(Get8bitsAsUInt(bs));
                EclipseThresholdCurrent = new RawTelemetryValue(Get16bitsAsUInt(bs));
                EclipseThresholdVolts = new RawTelemetryValue(Get16bitsAsUInt(bs));
                EclipseHysteresisCurrent = new RawTelemetryValue(Get16bitsAsUInt(bs));
                EclipseHysteresisVolts = new RawTelemetryValue(Get16bitsAsUInt(bs));
                EclipsePanelEnableCurrent = new RawTelemetryValue(Get8bitsAsUInt(bs));
                EclipsePanelEnableVolts = new RawTelemetryValue(Get8bitsAsUInt(bs));
                EclipseMinNewModeDuration = new RawTelemetryValue(Get16bitsAsUInt(bs));
                EclipseNewModeDuration = new RawTelemetryValue(Get16bitsAsUInt(bs));
                EclipseActiveCountRxonly = new RawTelemetryValue(Get8bitsAsUInt(bs));
                EclipseActiveCountAmateur = new RawTelemetryValue(Get8bitsAsUInt(bs));
                EclipseActiveCountRxonlyRemaining = new RawTelemetryValue(Get8bitsAsUInt(bs));
                EclipseActiveCountAmateurRemaining = new RawTelemetryValue(Get8bitsAsUInt(bs));
                EclipseModulationDivider = new RawTelemetryValue(Get8bitsAsUInt(bs));
                EclipseCksum = new RawTelemetryValue(Get8bitsAsUInt(bs));
                junk = new RawTelemetryValue(Get8bitsAsUInt(bs));
                // The temperatures are read as signed 16-bit values, so a raw 0xFFFF decodes to -1
                // rather than 65535. The threshold and duration fields that follow are read
                // unsigned.
                SafeEpsTemp0 = new RawTelemetryValue(Get16bitsAsInt(bs));
                SafeEpsTemp1 = new RawTelemetryValue(Get16bitsAsInt(bs));
                SafeEpsTemp2 = new RawTelemetryValue(Get16bitsAsInt(bs));
                SafeEpsTemp3 = new RawTelemetryValue(Get16bitsAsInt(bs));
                SafeEpsTemp4 = new RawTelemetryValue(Get16bitsAsInt(bs));
                SafeThresholdVolts0 = new RawTelemetryValue(Get16bitsAsUInt(bs));
                SafeThresholdVolts1 = new RawTelemetryValue(Get16bitsAsUInt(bs));
                SafeThresholdVolts2 = new RawTelemetryValue(Get16bitsAsUInt(bs));
                SafeThresholdVolts3 = new RawTelemetryValue(Get16bitsAsUInt(bs));
                SafeThresholdVolts4 = new RawTelemetryValue(Get16bitsAsUInt(bs));
                SafeHysteresis = new RawTelemetryValue(Get16bitsAsUInt(bs));
                SafeMinModeDuration = new RawTelemetryValue(Get16bitsAsUInt(bs));
                SafeCurrentModeDuration = new RawTelemetryValue(Get16bitsAsUInt(bs));
                SafeCksum = new RawTelemetryValue(Get8bitsAsUInt(bs));
                // The Ants flags occupy two bytes, and their read order (A3S, A3T, A3B, skip, A4S,
                // A4T, A4B, ARM, and so on) differs from the declaration order above. This
                // sequence, not the property list, decides which bit lands in which property.
                AntsA3S = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AntsA3T = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AntsA3B = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                junk = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AntsA4S = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AntsA4T = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AntsA4B = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AntsARM = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AntsA1S = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AntsA1T = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AntsA1B = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                junk = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AntsA2S = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AntsA2T = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AntsA2B = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AntsIGN = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                // Each Burn counter is read as an unsigned 16-bit value, so the eight counters
                // plus their 8-bit checksum take bits 528 to 663.
                BurnSideA0 = new RawTelemetryValue(Get16bitsAsUInt(bs));
                BurnSideA1 = new RawTelemetryValue(Get16bitsAsUInt(bs));
                BurnSideA2 = new RawTelemetryValue(Get16bitsAsUInt(bs));
                BurnSideA3 = new RawTelemetryValue(Get16bitsAsUInt(bs));
                BurnSideB0 = new RawTelemetryValue(Get16bitsAsUInt(bs));
                BurnSideB1 = new RawTelemetryValue(Get16bitsAsUInt(bs));
                BurnSideB2 = new RawTelemetryValue(Get16bitsAsUInt(bs));
                BurnSideB3 = new RawTelemetryValue(Get16bitsAsUInt(bs));
                BurnCksum = new RawTelemetryValue(Get8bitsAsUInt(bs));
                // The Auto flags are the last 16 bits. Eight named flags come first, then five
                // skipped bits, and then the final three flags, which ends the layout at bit 680.
                AutoSafemodeForce = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AutoSafemodeDetect = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AutoEclipseForce = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AutoEclipseSwitch = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AutoEnableFitterUpload = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AutoAntsPowerCycle = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AutoErrorDevice = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AutoBootloadFittermsgs = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                junk = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                junk = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                junk = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                junk = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                junk = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AutoDelayBoot = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AutoCycleFitterMsgs = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
                AutoDebugMode = new BoolOnOffTelemetryValue(Get1bitsAsInt(bs));
            }
        }

        /// <summary>
        /// Reads one bit into an int, so the result is 0 or 1 and the stream advances by one bit.
        /// </summary>
        private int Get1bitsAsInt(BitStream bs)
        {
            int data = 0;
            bs.Read(out data, 0, 1);
            return data;
        }

        /// <summary>
        /// Each of these helpers reads the given number of bits into a variable of the matching
        /// type and advances the stream by that many bits. The read order in Initialise depends on
        /// those widths.
        /// </summary>
        private byte Get8bitsAsUInt(BitStream bs)
        {
            byte data = 0;
            bs.Read(out data, 0, 8);
            return data;
        }
        /// <summary>
        /// Keeps the 16 bits in a short, so values with the top bit set come out negative.
        /// </summary>
        private short Get16bitsAsInt(BitStream bs)
        {
            short data = 0;
            bs.Read(out data, 0, 16);
            return data;
        }
        /// <summary>
        /// Returns the 16 bits in a uint, so the value always lies between 0 and 65535 even though
        /// the type is wider.
        /// </summary>
        private uint Get16bitsAsUInt(BitStream bs)
        {
            uint data = 0;
            bs.Read(out data, 0, 16);
            return data;
        }
        /// <summary>
        /// Reads a full 32-bit unsigned field; StateSequence is the only field that uses this
        /// width.
        /// </summary>
        private uint Get32bitsAsUInt(BitStream bs)
        {
            uint data = 0;
            bs.Read(out data, 0, 32);
            return data;
        }
    }



}
