// RealTime and PowerSupply belong to another version of the satellite: they read DataIndex names
// and classes that this version lacks (RadioBoard, DataCollection, CommandCountTelemetryValue,
// Dtmf*, Asib*...). Nothing calls them, and Dashboard.csproj leaves this file out of the build.
using System.Collections.ObjectModel;

namespace Dashboard
{
    /// <summary>
    /// Contains all the real time data
    /// </summary>
    public class RealTime
    {
        /// <summary>
        /// Each component is built once in the constructor from the same telemetry, and its
        /// property always returns that instance.
        /// </summary>
        private Antenna antenna;
        private RadioBoard radio;
        private PowerAmplifier powerAmplifier;
        private PowerSupply powerSupply;
        private DataCollection dataCollection;

        /// <summary>
        /// Each panel is also the only member of its matching collection, so PanelX and PanelsX[0]
        /// are the same object.
        /// </summary>
        private SolarPanel panelX;
        private SolarPanel panelY;
        private SolarPanel panelZ;

        /// <summary>
        /// Filled once in the constructor; they keep whatever objects telemetry.Get returned at
        /// that moment.
        /// </summary>
        private TelemetryValue sequenceNumber;
        /// <summary>
        /// Unlike the other fields, this one is a new value made in the constructor from three
        /// AsInt readings rather than an object fetched from telemetry.
        /// </summary>
        private CommandCountTelemetryValue commandCount;
        private TelemetryValue inEclipse;
        private TelemetryValue inSafeMode;
        private TelemetryValue softwareABF;
        private TelemetryValue hardwareABF;
        private TelemetryValue deployWait;
        private TelemetryValue decodeFrequency;
        private TelemetryValue decodeErrorCount;

        /// <summary>
        /// One-element collections for views that bind to a list rather than a single panel.
        /// </summary>
        private ObservableCollection<SolarPanel> _panelsX = new ObservableCollection<SolarPanel>();
        private ObservableCollection<SolarPanel> _panelsY = new ObservableCollection<SolarPanel>();
        private ObservableCollection<SolarPanel> _panelsZ = new ObservableCollection<SolarPanel>();

        /// <summary>
        /// Every member is set here and none is reassigned afterwards, so this object reflects the
        /// telemetry handed in at construction.
        /// </summary>
        public RealTime(Telemetry telemetry)
        {
            _panelsX.Add(panelX = new SolarPanel("X Panels", SolarPanel.PanelName.X, telemetry));
            _panelsY.Add(panelY = new SolarPanel("Y Panels", SolarPanel.PanelName.Y, telemetry));
            _panelsZ.Add(panelZ = new SolarPanel("Z Panels", SolarPanel.PanelName.Z, telemetry));
            antenna = new Antenna(telemetry);
            radio = new RadioBoard(telemetry);
            powerAmplifier = new PowerAmplifier(telemetry);
            powerSupply = new PowerSupply(telemetry);
            dataCollection = new DataCollection(telemetry);

            sequenceNumber = telemetry.Get(Telemetry.DataIndex.SequenceNumber);
            // The count, success and last-command readings are read as integers at this point and
            // go into a single combined value.
            commandCount = new CommandCountTelemetryValue(
                            telemetry.Get(Telemetry.DataIndex.DtmfCommandCount).AsInt,
                            telemetry.Get(Telemetry.DataIndex.DtmfCommandSuccess).AsInt,
                            telemetry.Get(Telemetry.DataIndex.DtmfLastCommand).AsInt);
            inEclipse = telemetry.Get(Telemetry.DataIndex.InEclipse);
            inSafeMode = telemetry.Get(Telemetry.DataIndex.InSafeMode);
            softwareABF = telemetry.Get(Telemetry.DataIndex.SoftwareABF);
            hardwareABF = telemetry.Get(Telemetry.DataIndex.HardwareABF);
            deployWait = telemetry.Get(Telemetry.DataIndex.DeployWait);
            // Error count and frequency are fetched in the opposite order to their declaration;
            // each is an independent Get.
            decodeErrorCount = telemetry.Get(Telemetry.DataIndex.DecodeErrorCount);
            decodeFrequency = telemetry.Get(Telemetry.DataIndex.DecodeFrequency);
        }

        /// <summary>
        /// Return the single-panel collections filled in the constructor.
        /// </summary>
        public ObservableCollection<SolarPanel> PanelsX { get { return _panelsX; } }
        public ObservableCollection<SolarPanel> PanelsY { get { return _panelsY; } }
        public ObservableCollection<SolarPanel> PanelsZ { get { return _panelsZ; } }
        public SolarPanel PanelX { get { return panelX; } }
        public SolarPanel PanelY { get { return panelY; } }
        public SolarPanel PanelZ { get { return panelZ; } }
        public Antenna Antenna { get { return antenna; } }
        public RadioBoard Radio { get { return radio; } }
        public PowerSupply PowerSupply { get { return powerSupply; } }
        public PowerAmplifier PowerAmplifier { get { return powerAmplifier; } }
        public DataCollection DataCollection { get { return dataCollection; } }
        /// <summary>
        /// Exposed as TelemetryValue, so views treat the combined command count like the other
        /// single readings.
        /// </summary>
        public TelemetryValue CommandCount { get { return commandCount; } }
        public TelemetryValue InEclipse { get { return inEclipse; } }
        public TelemetryValue InSafeMode { get { return inSafeMode; } }
        public TelemetryValue HardwareABF { get { return hardwareABF; } }
        public TelemetryValue SoftwareABF { get { return softwareABF; } }
        public TelemetryValue DeployWait { get { return deployWait; } }
        public TelemetryValue SequenceNumber { get { return sequenceNumber; } }
        public TelemetryValue DecodeFrequency { get { return decodeFrequency; } }
        public TelemetryValue DecodeErrorCount { get { return decodeErrorCount; } }
    }

    /// <summary>
    /// Unlike RealTime, most properties call telemetry.Get on every read, so they return whatever
    /// Get gives at that moment rather than a value fixed at construction.
    /// </summary>
    public class PowerSupply
    {
        /// <summary>
        /// Kept so the reading properties can ask it on each access.
        /// </summary>
        private Telemetry telemetry;
        private Battery batt0;

        /// <summary>
        /// Holds one battery, built in the constructor with index 0.
        /// </summary>
        private ObservableCollection<Battery> batteries = new ObservableCollection<Battery>();
        public ObservableCollection<Battery> Batteries { get { return batteries; } }
        /// <summary>
        /// Each of these reads goes straight to telemetry with its DataIndex; nothing is cached.
        /// </summary>
        public TelemetryValue BattCurrentBus { get { return telemetry.Get(Telemetry.DataIndex.BattCurrentBus); } }
        public TelemetryValue BusCurrent3_3 { get { return telemetry.Get(Telemetry.DataIndex.AsibBusCurrent3_3); } }
        public TelemetryValue BusVoltage3_3 { get { return telemetry.Get(Telemetry.DataIndex.AsibBusVolt3_3); } }
        public TelemetryValue BusVoltage5_0 { get { return telemetry.Get(Telemetry.DataIndex.AsibBusVolt5_0); } }
        public TelemetryValue Boost1Temp { get { return telemetry.Get(Telemetry.DataIndex.EpsTemp1); } }
        public TelemetryValue Boost2Temp { get { return telemetry.Get(Telemetry.DataIndex.EpsTemp2); } }
        public TelemetryValue Boost3Temp { get { return telemetry.Get(Telemetry.DataIndex.EpsTemp3); } }
        public TelemetryValue PanelCurrentTotal { get { return telemetry.Get(Telemetry.DataIndex.PanelCurrentTotal); } }
        public TelemetryValue RebootCount { get { return telemetry.Get(Telemetry.DataIndex.RebootCount); } }
        public TelemetryValue ErrorCount { get { return telemetry.Get(Telemetry.DataIndex.EpsErrorCount); } }
        public TelemetryValue LatchCount5_0 { get { return telemetry.Get(Telemetry.DataIndex.LatchCount5_0); } }
        public TelemetryValue LatchCount3_3 { get { return telemetry.Get(Telemetry.DataIndex.LatchCount3_3); } }
        public TelemetryValue ResetCause { get { return telemetry.Get(Telemetry.DataIndex.ResetCause); } }
        public TelemetryValue PptTrackingMode { get { return telemetry.Get(Telemetry.DataIndex.PptTrackingMode); } }
        public TelemetryValue ChannelStatus { get { return telemetry.Get(Telemetry.DataIndex.EpsChannelStatus); } }
        /// <summary>
        /// Returns the battery made in the constructor, the same object as Batteries[0].
        /// </summary>
        public Battery Battery0 { get { return batt0; } }
        public Battery Battery1 { get { return batt0; } }

        public PowerSupply(Telemetry telemetry)
        {
            // Stored before the battery is built, ready for the reading properties.
            this.telemetry = telemetry;
            // The battery is kept both in batt0 and as the only entry of batteries.
            batteries.Add(batt0 = new Battery(0, telemetry));
        }

    }
}
