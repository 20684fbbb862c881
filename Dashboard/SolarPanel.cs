/*
 * Describes one solar panel whose readings are looked up in Telemetry by names built from the
 * panel letter. The lookup happens once, at construction, so the stored values are whatever Get
 * returned then.
 */
using System;

namespace Dashboard
{
    public class SolarPanel
    {
        public enum PanelName
        {
            X,
            Y,
            Z
        };

        private string _name;
        private PanelName _location;
        private TelemetryValue _voltage;
        private TelemetryValue _sunSensor;
        private TelemetryValue _tempPlus;
        private TelemetryValue _tempMinus;

        public string Name { get { return _name; } }
        /// <summary>
        /// Gives the enum name, "X", "Y" or "Z", not the free-form name passed in.
        /// </summary>
        public string Location { get { return _location.ToString(); } }

        public TelemetryValue Voltage { get { return _voltage; } }
        public TelemetryValue SunSensor { get { return _sunSensor; } }
        public TelemetryValue TemperaturePlus { get { return _tempPlus; } }
        public TelemetryValue TemperatureMinus { get { return _tempMinus; } }

        public SolarPanel(string name, PanelName panelName, Telemetry telemetry)
        {
            _name = name;
            _location = panelName;

            // For PanelName.X, the keys looked up are "PanelVoltX" and "AsibSunSensorX1".
            _voltage = telemetry.Get(String.Format("PanelVolt{0}",panelName.ToString()));
            _sunSensor = telemetry.Get(String.Format("AsibSunSensor{0}1", panelName.ToString()));

            // Panel Z has no temperature keys here, so both of its temperatures take the nullvalue
            // entry instead.
            if(panelName != PanelName.Z)
            {
                _tempPlus = telemetry.Get(String.Format("AsibPanelTemp{0}1", panelName.ToString()));
                _tempMinus = telemetry.Get(String.Format("AsibPanelTemp{0}2", panelName.ToString()));
            }
            else
            {
                _tempPlus = telemetry.Get(Telemetry.DataIndex.nullvalue);
                _tempMinus = telemetry.Get(Telemetry.DataIndex.nullvalue);
            }
        }
    }
}
