/*
 * Groups the telemetry values for one numbered battery, resolving each from a Telemetry instance
 * once at construction.
 */
namespace Dashboard
{
    public class Battery
    {
        #region Private Members

        private int _batteryNumber;

        TelemetryValue _voltage;
        TelemetryValue _currentDirection;
        TelemetryValue _current;
        TelemetryValue _temp;

        #endregion

        #region Public Properties 
        public int BatteryNumber { get { return _batteryNumber; } }

        /// <summary>
        /// Every instance returns the same name, so BatteryNumber is what tells batteries apart.
        /// </summary>
        public string Name { get { return "Battery"; } }

        public TelemetryValue Voltage { get { return _voltage; } }
        public TelemetryValue Current { get { return _current; } }
        public TelemetryValue CurrentDirection { get { return _currentDirection; } }
        public TelemetryValue Temperature { get { return _temp; } }
        #endregion

        #region Constructor
        /// <summary>
        /// Voltage and temperature are looked up by names built from the number, e.g. battery 2
        /// gives "BattVolt2" and "BattTemp2"; Current and CurrentDirection are both fetched with
        /// Telemetry.DataIndex.nullvalue.
        /// </summary>
        public Battery(int batteryNumber,Telemetry telemetry)
        {
            _batteryNumber = batteryNumber;
            _voltage = telemetry.Get(string.Format("BattVolt{0}", _batteryNumber));
            _current = telemetry.Get(Telemetry.DataIndex.nullvalue);
            _currentDirection = telemetry.Get(Telemetry.DataIndex.nullvalue);
            _temp = telemetry.Get(string.Format("BattTemp{0}", _batteryNumber));
        }
        #endregion
    }
}
