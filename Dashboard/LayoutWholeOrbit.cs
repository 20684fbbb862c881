/*
 * Defines the whole-orbit telemetry layout by calling LayoutBase.AddSubsystem six times in the
 * constructor. Each call takes a subsystem index, a title and a number, and chains
 * AddTelemetryItem calls onto the result. Each telemetry item carries a data index, a label, a
 * unit and a number counting up from 1 within its subsystem. The whole layout is built when an
 * instance is created, so adding, moving or renumbering an entry only means editing these chains.
 */
using System;

namespace Dashboard
{
    public class LayoutWholeOrbit : LayoutBase
    {
        /// <summary>
        /// Items within each subsystem are numbered 1, 2, 3 and so on in chain order; a new item
        /// needs the next free number.
        /// </summary>
        public LayoutWholeOrbit()
        {
            // Eleven items numbered 1 to 11; the six counters from item 6 on pass an empty unit
            // string, while the watchdog value uses "hours".
            AddSubsystem(Telemetry.SubsystemIndex.WELTEVEL_CCT, "WO WELTEVEL CCT Board", 1)
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoCctProcessorTemp, "Processor Temp", "°C", 1))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoEpsDctoDcTemp, "DC to DC Temp", "°C", 2))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoEpsDctoDcVoltage, "DC to DC Voltage", "mV", 3))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoEpsDctoDcCurrent, "DC to DC Current", "mA", 4))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoCommandWatchdogRemaining , "Command Watchdog time remaining", "hours", 5))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoUplinkPacketCount, "Uplink packets received", "", 6))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoRamErrorCount, "RAM Memory Error Count", "", 7))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoEseoCanOpenTransactions, "ESEO Master, CANopen Transactions", "", 8))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoWeltevelPayloadNum, "WELTEVEL Master, Payload Number", "", 9))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoWeltevelCanOpenTransactions, "WELTEVEL Master, CANopen Transactions", "", 10))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoSampleNum, "Telemetry Sample Number", "", 11));

            // Seven items; every voltage is in mV and every current in mA, matching the CCT board
            // entries above.
            AddSubsystem(Telemetry.SubsystemIndex.WELTEVEL_EPS, "WO WELTEVEL Power Supply (EPS)", 2)
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoEpsEnclosureTemp, "Enclosure Temp", "°C", 1))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoEpsVoltageTransponderSupply, "Transponder Supply Voltage", "mV", 2))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoEpsCurrentTransponderSupply, "Transponder Supply Current", "mA", 3))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoEpsVoltage9v0, "9.0 Voltage", "mV", 4))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoEpsCurrent9v0, "9.0 Current", "mA", 5))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoEpsVoltage3v3, "3.3 Voltage", "mV", 6))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoEpsCurrent3v3, "3.3 Current", "mA", 7));

            // Declared third but given number 4, while the VHF TX block below gets 3, so
            // declaration order and these numbers differ here.
            AddSubsystem(Telemetry.SubsystemIndex.WELTEVEL_L_Receiver, "WO WELTEVEL L-Band RX", 4)
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoLBandRxTransponderRSSI, "Transponder RSSI","dBm", 1))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoLBandRxCommandDoppler, "Command Doppler", "kHz", 2))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoLBandRxCommandRSSI, "Command RSSI", "dBm", 3))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoLBandRxCommandOscTemp, "Command Oscillator Temp", "°C", 4));

            // Six items. Power readings are in mW; WoVffReflectedPower is the data index name as
            // it stands.
            AddSubsystem(Telemetry.SubsystemIndex.WELTEVEL_VHF_Transmitter, "WO WELTEVEL VHF TX", 3)
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoBpskAmplifierTemp, "BPSK Amplifier Temp", "°C", 1))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoVhfForwardPower, "Forward Power", "mW", 2))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoVffReflectedPower, "Reflected Power", "mW", 3))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoBpskAmplifierCurrent, "BPSK Amplifier Current", "mA", 4))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoFMAmplifierTemp, "FM Amplifier Temp", "°C", 5))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoFMAmplifierCurrent, "FM Amplifier Current", "mA", 6));

            // Uses the ESEO_EPS subsystem index but Wo-prefixed data indices; the bus voltage is
            // in mV and the battery current in mA.
            AddSubsystem(Telemetry.SubsystemIndex.ESEO_EPS, "WO ESEO EPS", 5)
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoPanelTemp1, "Solar panel 1 temperature", "°C", 1))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoPanelTemp2, "Solar panel 2 temperature", "°C", 2))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoPanelTemp3, "Solar panel 3 temperature", "°C", 3))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoBatt1Current, "Battery pack 1 current", "mA", 4))
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoBusVoltage, "Main Bus Voltage", "mV", 5));

            // A single item with an empty unit string.
            AddSubsystem(Telemetry.SubsystemIndex.ESEO_ADCS, "WO ESEO ADCS",6)
                .AddTelemetryItem(new LayoutTelemetryItem(Telemetry.DataIndex.WoAbsAngularRot, "Absolute angular rotation","", 1));
        }
    }
}
