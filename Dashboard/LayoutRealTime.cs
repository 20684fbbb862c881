/*
 * Builds the fixed real-time telemetry layout. The constructor registers ten subsystems by calling
 * the inherited AddSubsystem, then chains AddTelemetryItem on each returned LayoutSubsystem to add
 * that group's items. Every item is stored in two maps keyed by DataIndex: the subsystem's own map
 * and the layout-wide TelemetryItems map. A view can therefore find a value either by group or
 * directly. Subsystem order numbers run 1 to 10 in call order, and item order numbers restart at 1
 * inside each group. Nothing here reads packet data; it only sets each item's label and unit.
 */
using System.Linq;
using System.Text;

namespace Dashboard
{
    /// <summary>
    /// This class describes how telemetry readings from the Dashboard app should be
    /// laid out in the real-time telemetry view. Subsystems and telemetry items are
    /// registered here so that they will be created and displayed to the user.
    /// </summary>
    public class LayoutRealTime : LayoutBase
    {
        /// <summary>
        /// All registration happens here, so a LayoutRealTime is complete once it is constructed.
        /// The base class dictionaries are created by field initialisers, which run before this
        /// body, and AddSubsystem relies on them.
        /// </summary>
        public LayoutRealTime()
        {
            // The CCT board readings come first, at order 1. Order values are only stored on each
            // item; neither this class nor the dictionaries sort by them, so whatever displays the
            // layout must sort if it needs that sequence. Units are display strings only, and
            // nothing here scales the mV or mA values. Mode and state items pass an empty unit
            // string, so only their values appear.
            AddSubsystem(Telemetry.SubsystemIndex.WELTEVEL_CCT, "WELTEVEL CCT Board", 1)
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.EpsDctoDcVoltage, "DC to DC Voltage", "mV", 1))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.EpsDctoDcCurrent, "DC to DC Current", "mA", 2))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.EpsDctoDcTemp, "DC to DC Temp", "°C", 3))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.CctProcessorTemp, "Processor Temp", "°C", 4))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.SequenceNumber, "SequenceNumber ", "", 5))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.LastCommand, "Last Command ", "", 6))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.RfMode, "RF Mode ", "", 7))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.DataMode, "Data Mode ", "", 8))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.PayloadTransferState, "Payload Transfer State ", "", 9));
            // Two unitless safe-mode flags. If a DataIndex were registered again in another group,
            // it would replace this entry in the layout-wide map but still be listed in both
            // groups, so each DataIndex should appear once.
            AddSubsystem(Telemetry.SubsystemIndex.WELTEVEL_Safemode, "Safe Mode", 2)
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.AutoSafeModeEnabled, "Auto SafeMode Enabled ", "", 1))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.InSafeMode, "In Safe Mode ", "", 2));
            // Power supply group at order 3. Voltages are in mV, currents in mA, and the enclosure
            // temperature in °C.
            AddSubsystem(Telemetry.SubsystemIndex.WELTEVEL_EPS, "WELTEVEL Power Supply (EPS)", 3)
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.EpsEnclosureTemp, "Enclosure Temp", "°C", 1))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.EpsVoltage3v3, "3.3 Voltage", "mV", 1))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.EpsCurrent3v3, "3.3 Current", "mA", 2))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.EpsVoltageTransponderSupply, "Transponder Supply Voltage", "mV", 3))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.EpsCurrentTransponderSupply, "Transponder Supply Current", "mA", 4))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.EpsVoltage9v0, "9.0 Voltage", "mV", 5))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.EpsCurrent9v0, "9.0 Current", "mA", 6));
            // Three unitless transponder states, including an eclipse flag that the label ties to
            // the host spacecraft.
            AddSubsystem(Telemetry.SubsystemIndex.WELTEVEL_FM_Transponder, "FM Transponder", 4)
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.InEclipse, "ESEO Eclipse State ", "", 1))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.TransponderAutonomousModeState, "Autonomous Mode State ", "", 2))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.CtCssDetectState, "CTCSS Detect State ", "", 3));
            // VHF transmitter at order 5: powers in mW, amplifier temperatures in °C and amplifier
            // currents in mA, with orders 1 to 6.
            AddSubsystem(Telemetry.SubsystemIndex.WELTEVEL_VHF_Transmitter, "WELTEVEL VHF TX", 5)
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.VhfForwardPower, "Forward Power", "mW", 1))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.VffReflectedPower, "Reflected Power", "mW", 2))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.FMAmplifierTemp, "FM Amplifier Temp", "°C", 3))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.BpskAmplifierTemp, "BPSK Amplifier Temp", "°C", 4))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.BpskAmplifierCurrent, "BPSK Amplifier Current", "mA", 5))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.BpskAmplifier3v3Current, "BPSK Amplifier 3.3V Current", "mA", 6));
            // L-band receiver: signal strengths in dBm, command Doppler offset in kHz and
            // oscillator temperature in °C.
            AddSubsystem(Telemetry.SubsystemIndex.WELTEVEL_L_Receiver, "WELTEVEL L-Band RX", 6)
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.LBandRxTransponderRSSI, "Transponder RSSI", "dBm", 1))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.LBandRxCommandRSSI, "Command RSSI", "dBm", 2))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.LBandRxCommandDoppler, "Command Doppler", "kHz", 3))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.LBandRxCommandOscTemp, "Command Oscillator Temp", "°C", 4));
            // These values describe the dashboard's own decoding rather than the spacecraft. They
            // use the same structure as the hardware groups, so the view treats them alike. The
            // error count has no unit.
            AddSubsystem(Telemetry.SubsystemIndex.WELTEVEL_DECODER, "Dashboard Decoder", 7)
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.DecodeErrorCount, "Error Count", "", 1))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.DecodeFrequency, "Frequency", "kHz", 2));
            // The OBC group mixes Rt1 and Rt2 data indexes in one list, with orders 1 to 14.
            // Grouping follows what is shown together, not the prefix of the index.
            AddSubsystem(Telemetry.SubsystemIndex.ESEO_OBC, "ESEO OBC", 8)
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1Panel1Voltage, "Voltage Solar Panel 1 ", "mV", 1))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1Panel2Voltage, "Voltage Solar Panel 2 ", "mV", 2))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1Panel3Voltage, "Voltage Solar Panel 3 ", "mV", 3))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1ObcMode, "OBC Mode", "", 4))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1WdResetCount, "WD Reset Count", "", 5))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1SBandTemp, "ESEO S-Band Amp Temp", "°C", 6))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1BusVoltage, "Main Bus Voltage", "mV", 7))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt2WeltevelCurrent, "WELTEVEL Switch Current", "mA", 8))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt2MomWheelVoltage, "Momentum Wheel Voltage", "mV", 9))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt2MomWheelCurrent, "Momentum Wheel Current", "mA", 10))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt2MomWheelSpeed, "Momentum Wheel Speed", "rpm", 11))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt2TankPressure, "Tank Pressure", "kPa", 12))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt2PanelTemp1, "Temperature Solar Panel 1 ", "°C", 13))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt2BattTemp1, "Temperature Batt 1", "°C", 14));
            // Twenty unitless equipment status entries with orders 1 to 20, with main and
            // redundant units placed next to each other.
            AddSubsystem(Telemetry.SubsystemIndex.ESEO_EQUIP, "ESEO Equipment Status", 9)
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipTmtcMain, "TMTC Main ", "", 1))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipTmtcRedundant, "TMTC Redundant ", "", 2))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipPowerMain, "Power Unit Main ", "", 3))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipPowerRedundant, "Power Unit Redundant ", "", 4))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipSunSensorMain, "Sun Sensor Main ", "", 5))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipSunSensorRedundant, "Sun Sensor Redundant ", "", 6))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipEarthSensor, "Earth Sensor ", "", 7))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipMagMain, "Magnetometer Main ", "", 8))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipMagRedundant, "Magnetometer Redundant ", "", 9))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipTorquerMain, "Magnetic Torquer Main ", "", 10))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipTorquerRedundant, "Magnetic Torquer Redundant ", "", 11))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipMomWheelMain, "Momentum Wheel Main ", "", 12))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipMomWheelRedundant, "Momentum Wheel Redundant ", "", 13))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipTritel, "TRITEL ", "", 14))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipLangmuirProbe, "Langmuir Probe ", "", 15))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipUCam, "uCAM ", "", 16))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipDeOrbiter, "De-orbit mechanism ", "", 17))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipWeltevelPayload, "WELTEVEL Payload ", "", 18))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipSBand, "S-Band ", "", 19))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1EquipGpsRx, "GPS Receiver ", "", 20));
            // Attitude group, registered last at order 10: roll, pitch and yaw rates in deg/s,
            // then X, Y and Z positions in km. Reusing a SubsystemIndex would replace the earlier
            // LayoutSubsystem in Subsystems, while its items would stay in the layout-wide map.
            AddSubsystem(Telemetry.SubsystemIndex.ESEO_ACS, "ESEO Attitude Control", 10)
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1AcsRoll, "Roll", "deg/s", 1))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1AcsPitch, "Pitch", "deg/s", 2))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt1AcsYaw, "Yaw", "deg/s", 3))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt2AcsPosX, "X Position", "km", 4))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt2AcsPosY, "Y Position", "km", 5))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.Rt2AcsPosZ, "Z Position", "km", 6));
        }
    }
}
