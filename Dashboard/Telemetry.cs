/*
 * Decodes one raw downlinked frame into a dictionary of TelemetryValue objects keyed by DataIndex,
 * and writes a CSV log row while doing so. Update(byte[]) reads a fixed base block bit by bit,
 * then an RT1 or RT2 roll call block chosen from the decoded frame id, then copies 200 payload
 * bytes starting at bit 448. Each field goes through Add or Set, which both store and log it. A
 * static flag shared by every instance makes the early rows carry column names instead of values,
 * and the row a non-empty Update opens is closed only by EndLogRow. The merging Update overload
 * and the Get family let other code combine partial frames and read values, with a
 * NullTelemetryValue returned for anything absent.
 */
using BKSystem.IO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dashboard
{
    public class Telemetry : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all instances. While true, Update, Add and Set write column names instead of
        /// values, so the row opened by the current frame becomes a header. Only EndLogRow clears
        /// it, and only when the LoggingEnabled setting is on, so with logging off every frame
        /// keeps writing names. Nothing here sets it back to true.
        /// </summary>
        static bool logHeaderLine = true;
        /// <summary>
        /// Byte length of the last frame passed to Update(byte[]). When it is zero, Update and
        /// EndLogRow write nothing, so an empty frame leaves the log untouched.
        /// </summary>
        int originalpacketlength = 0;

        /// <summary>
        /// Keys for telemetryValues. Each member's name is also the header text that Add and Set
        /// write, so renaming a member renames its log column. The merging Update skips entries
        /// whose index is nullvalue.
        /// </summary>
        public enum DataIndex
        {
            /// <summary>
            /// The satellite Id.
            /// </summary>
            SatelliteId,

            /// <summary>
            /// The frame Id.  Ranges from 0 to 23
            /// </summary>
            FrameId,

            /// <summary>
            /// Payload data block.  Usage varies with the frame Id.
            /// </summary>
            Payload,

            EpsDctoDcVoltage,
            EpsDctoDcCurrent,
            EpsDctoDcTemp,
            EpsEnclosureTemp,
            CctProcessorTemp,
            EpsVoltage3v3,
            EpsCurrent3v3,
            EpsVoltageTransponderSupply,
            EpsCurrentTransponderSupply,
            EpsVoltage9v0,
            EpsCurrent9v0,
            VhfForwardPower,
            VffReflectedPower,
            FMAmplifierTemp,
            BpskAmplifierTemp,
            BpskAmplifierCurrent,
            BpskAmplifier3v3Current,
            LBandRxTransponderRSSI,
            LBandRxCommandRSSI,
            LBandRxCommandDoppler,
            LBandRxCommandOscTemp,
            AntTempA,
            AntTempB,
            AntDeploy1,
            AntDeploy2,
            AntDeploy3,
            AntDeploy4,
            SequenceNumber,
            LastCommand,
            RfMode,
            DataMode,
            PayloadTransferState,
            InEclipse,
            TransponderAutonomousModeState,
            CtCssDetectState,
            AutoSafeModeEnabled, 
            InSafeMode,
            PanelVolt1,
            PanelVolt2,
            PanelVolt3,
            ObdPowerUp,
            ObdAocsInit,
            ObdAocsDamping,
            ObdAocsNormSun,
            ObdAocsNormEclipse,
            ObdAocsSafeMode1,
            ObdAocsSafeMode2,
            ObdAocsSafeMode3,
            ObdEquipTmtcMain,
            ObdEquipTmtcRedundant,
            ObdEquipPmuMain,
            ObdEquipPmuRedundant,
            ObdEquipSunSensorMain,
            ObdEquipSunSensorRedundant,
            ObdEquipEarthSensor,
            ObdEquipMagMain,
            ObdEquipMagRedundant,
            ObdEquipMagTorquerMain,
            ObdEquipMagTorquerRedundant,
            ObdEquipMomWheelMain,
            ObdEquipMomWheelRedundant,
            ObdEquipTritel,
            ObdEquipLangmuir,
            ObdEquipUCam,
            ObdEquipDeOrbit,
            ObdEquipWeltevel,
            ObdEquipSBand,
            ObdEquipGpsRx,
            ObdResetCount,
            AcsOmegaP,
            AcsOmegaQ,
            AcsOmegaR,
            SBandTemp,
            AcsOrbitX,
            AcsOrbitY,
            AcsOrbitZ,
            WeltevelCurrent,
            MomWheelVolts,
            MomWheelCurrent,
            MomWheelRotSpeed,
            TankPressure,
            PanelTemp1,
            BattTemp1,

            /// <summary>
            /// Rt1 members are filled only on frames where IsRT1 holds and Rt2 members only where
            /// IsRT2 holds, so one decoded frame never carries both sets.
            /// </summary>
            Rt1Panel1Voltage,
            Rt1Panel2Voltage,
            Rt1Panel3Voltage,
            Rt1ObcMode,
            Rt1EquipTmtcMain,
            Rt1EquipTmtcRedundant,
            Rt1EquipPowerMain,
            Rt1EquipPowerRedundant,
            Rt1EquipSunSensorMain,
            Rt1EquipSunSensorRedundant,
            Rt1EquipEarthSensor,
            Rt1EquipMagMain,
            Rt1EquipMagRedundant,
            Rt1EquipTorquerMain,
            Rt1EquipTorquerRedundant,
            Rt1EquipMomWheelMain,
            Rt1EquipMomWheelRedundant,
            Rt1EquipTritel,
            Rt1EquipLangmuirProbe,
            Rt1EquipUCam,
            Rt1EquipDeOrbiter,
            Rt1EquipWeltevelPayload,
            Rt1EquipSBand,
            Rt1EquipGpsRx,
            Rt1WdResetCount,
            Rt1AcsRoll,
            Rt1AcsPitch,
            Rt1AcsYaw,
            Rt1SBandTemp,
            Rt1BusVoltage,

            Rt2AcsPosX,
            Rt2AcsPosY,
            Rt2AcsPosZ,
            Rt2WeltevelCurrent,
            Rt2MomWheelVoltage,
            Rt2MomWheelCurrent,
            Rt2MomWheelSpeed,
            Rt2TankPressure,
            Rt2PanelTemp1,
            Rt2BattTemp1,

            DecodeErrorCount,
            DecodeFrequency,

            WoEpsDctoDcVoltage,
            WoEpsDctoDcCurrent,
            WoEpsDctoDcTemp,
            WoEpsEnclosureTemp,
            WoCctProcessorTemp,
            WoEpsVoltage3v3,
            WoEpsCurrent3v3,
            WoEpsVoltageTransponderSupply,
            WoEpsCurrentTransponderSupply,
            WoEpsVoltage9v0,
            WoEpsCurrent9v0,
            WoVhfForwardPower,
            WoVffReflectedPower,
            WoFMAmplifierTemp,
            WoBpskAmplifierTemp,
            WoBpskAmplifierCurrent,
            WoFMAmplifierCurrent,
            WoLBandRxTransponderRSSI,
            WoLBandRxCommandRSSI,
            WoLBandRxCommandDoppler,
            WoLBandRxCommandOscTemp,
            WoCommandWatchdogRemaining,
            WoUplinkPacketCount,
            WoRamErrorCount,
            WoEseoCanOpenTransactions,
            WoWeltevelPayloadNum,
            WoWeltevelCanOpenTransactions,
            WoPanelTemp1,
            WoPanelTemp2,
            WoPanelTemp3,
            WoBatt1Current,
            WoBusVoltage,
            WoAbsAngularRot,
            WoSampleNum,


            nullvalue
        }

        public enum SubsystemIndex
        {
            WELTEVEL_EPS,
            WELTEVEL_L_Receiver,
            WELTEVEL_VHF_Transmitter,
            WELTEVEL_FM_Transponder,
            WELTEVEL_Safemode,
            WELTEVEL_CCT,
            WELTEVEL_DECODER,
            WELTEVEL_DASH,
            ESEO_OBC,
            ESEO_EQUIP,
            ESEO_EPS,
            ESEO_ADCS,
            ESEO_ACS,
            nullvalue,
        }

        /// <summary>
        /// Members follow frame id order, so casting a zero-based FrameId to FrameEnum names the
        /// frame. The four FM members sit at 0, 6, 12 and 18, the ids IsFitter accepts. The WO
        /// members sit at the ids IsWholeOrbit accepts.
        /// </summary>
        public enum FrameEnum
        {
            FM1,
            WO1,
            WO2,
            WO3,
            WO4,
            WO5,
            FM2,
            WO6,
            WO7,
            WO8,
            WO9,
            WO10,
            FM3,
            WO11,
            WO12,
            WO13,
            WO14,
            WO15,
            FM4,
            WO16,
            WO17,
            WO18,
            WO19,
            WO20
        }

        /// <summary>
        /// Holds one entry per DataIndex. A later Add or Set of the same index replaces the earlier
        /// value instead of adding a second one.
        /// </summary>
        private Dictionary<DataIndex, TelemetryValue> telemetryValues = new Dictionary<DataIndex, TelemetryValue>();

        /// <summary>
        /// The getter hands out the live dictionary itself, so changes callers make through it are
        /// seen by Get and by the frame-type checks.
        /// </summary>
        public Dictionary<DataIndex, TelemetryValue> TelemetryValues
        {
            get
            {
                return telemetryValues;
            }
            set
            {
            }
        }

        /// <summary>
        /// Passing string.Empty, as the merging Update does, is the WPF convention for telling
        /// bindings that every property may have changed.
        /// </summary>
        public void NotifyPropertyChanged( string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(info));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Uses the same lookup as Get(DataIndex). A missing index yields a fresh
        /// NullTelemetryValue and never null, so graph code needs no null check.
        /// </summary>
        public TelemetryValue GetValueForGraph(DataIndex index)
        {
            TelemetryValue value;
            if (telemetryValues.TryGetValue(index, out value))
            {
                return value;
            }

            return new NullTelemetryValue();
        }

        /// <summary>
        /// Decoding and CSV logging both run inside the constructor, so building an instance from a
        /// non-empty frame already opens a log row that EndLogRow has to close.
        /// </summary>
        public Telemetry(byte[] raw)
        {
            Update(raw);
        }

        /// <summary>
        /// Updates the telemetry based on the supplied (partial) data
        /// </summary>
        public void Update(Telemetry update, bool overwriteExisting)
        {
            bool wasUpdate = false;
            // Only the incoming object's entries are visited. Indexes it lacks keep their current
            // values, so frames carrying the RT1 block and frames carrying the RT2 block can
            // accumulate into one object.
            foreach (TelemetryValue value in update.TelemetryValues.Values)
            {
                if (value != null && value.dataIndex != DataIndex.nullvalue)
                {
                    // With overwriteExisting false, an index already present keeps its older
                    // value. For example, merging frame B into A keeps A's SequenceNumber.
                    if (overwriteExisting || !telemetryValues.ContainsKey(value.dataIndex))
                    {
                        telemetryValues[value.dataIndex] = value;
                        wasUpdate = true;
                    }
                }
            }

            // Listeners get one notification per merge, and none when nothing was stored, for
            // example when every index already existed and overwriteExisting was false.
            if (wasUpdate)
            {
                NotifyPropertyChanged(string.Empty);
            }
        }


        /// <summary>
        /// Step order sets the log layout: the timestamp column comes first, then one column per
        /// Add or Set in call order, then the line end that EndLogRow writes. Moving an Add call
        /// moves its CSV column. Columns after the base block depend on whether the frame carries
        /// RT1 or RT2.
        /// </summary>
        public void Update(byte[] raw)
        {
            originalpacketlength = raw.Length;

            // While logHeaderLine is true, the row starts with the literal column name. Later rows
            // start with the current UTC date and time.
            if (logHeaderLine && originalpacketlength > 0)
                Log.Write("UTCTime,");
            else if (originalpacketlength > 0)
                Log.Write(string.Format("{0} {1},", DateTime.UtcNow.ToShortDateString(), DateTime.UtcNow.ToLongTimeString()));


            // An empty frame writes no timestamp column, since EndLogRow ends no row for it. It
            // stores nothing, and FrameId then reads from a NullTelemetryValue.
            if (raw.Length == 0)
            {
                return;
            }

            // The whole frame is copied into a BitStream so that fields narrower than a byte, or
            // straddling byte boundaries, can be read in sequence.
            BitStream bs = new BitStream();
            bs.Write(raw);

            //
            // Base telemetry (present on all frames)
            //
            bs.Position = 0;

            // Satellite id and frame id are interleaved. The reads give 2 low bits of satellite
            // id, 6 low bits of frame id, 6 high bits of satellite id, then 2 high bits of frame
            // id. For example, reads of 1, 5, 3 and 0 give satellite id 1 + (3 << 2) = 13 and
            // frame id 5 + (0 << 6) = 5.
            int satelliteId = Get2bitsAsUInt(bs);
            int frameId = (int)Get6bitsAsUInt(bs);
            satelliteId += (int)Get6bitsAsUInt(bs) << 2;
            frameId += (int)Get2bitsAsUInt(bs) << 6;

            Set(new SatelliteIdTelemetryValue(satelliteId));
            // The frame id on the wire is one-based. Storing frameId - 1 gives the zero-based id
            // that the frame-type properties test, so wire id 5 becomes 4 and wire id 0 becomes
            // -1. This Set must come before the IsRT1 and IsRT2 checks below, which read FrameId
            // back from the dictionary.
            Set(new FrameIdTelemetryValue(frameId - 1));

            // Fields are read in stream order, so reordering or inserting a Get call shifts every
            // later field as well as its log column. Each constant is passed to the value class
            // along with the raw 8-bit count.
            Add(new VoltageMultiplierTelemetryValue(0.1, Get8bitsAsUInt(bs), DataIndex.EpsDctoDcVoltage));
            Add(new MultiplierTelemetryValue(5.131579, Get8bitsAsUInt(bs), DataIndex.EpsDctoDcCurrent));
            Add(new MultiplierOffsetTelemetryValue(-0.7796212, 98.19402, Get8bitsAsUInt(bs), DataIndex.EpsDctoDcTemp));
            Add(new MultiplierOffsetTelemetryValue(-0.7385868, 97.74249, Get8bitsAsUInt(bs), DataIndex.EpsEnclosureTemp));
            Add(new MultiplierOffsetTelemetryValue(-0.7725984, 94.95152, Get8bitsAsUInt(bs), DataIndex.CctProcessorTemp));
            Add(new VoltageMultiplierTelemetryValue(0.031141509, Get8bitsAsUInt(bs), DataIndex.EpsVoltage3v3));
            Add(new MultiplierTelemetryValue(3.75, Get8bitsAsUInt(bs), DataIndex.EpsCurrent3v3));
            Add(new VoltageMultiplierTelemetryValue(0.0885753425, Get8bitsAsUInt(bs), DataIndex.EpsVoltageTransponderSupply));
            Add(new MultiplierOffsetTelemetryValue(2.5941175, -5.188235, Get8bitsAsUInt(bs), DataIndex.EpsCurrentTransponderSupply));
            Add(new VoltageMultiplierTelemetryValue(0.0881715, Get8bitsAsUInt(bs), DataIndex.EpsVoltage9v0));
            Add(new MultiplierTelemetryValue(2.52778, Get8bitsAsUInt(bs), DataIndex.EpsCurrent9v0));
            Add(new PolynomialTelemetryValue(0.0136, 0.4995, 0, Get8bitsAsUInt(bs), DataIndex.VhfForwardPower));
            Add(new PolynomialTelemetryValue(0.0136, 0.4995, 0, Get8bitsAsUInt(bs), DataIndex.VffReflectedPower));
            Add(new MultiplierOffsetTelemetryValue(-0.789929, 97.5934, Get8bitsAsUInt(bs), DataIndex.FMAmplifierTemp));
            Add(new MultiplierOffsetTelemetryValue(-0.8104347, 91.93637, Get8bitsAsUInt(bs), DataIndex.BpskAmplifierTemp));
            Add(new MultiplierTelemetryValue(2.18, Get8bitsAsUInt(bs), DataIndex.BpskAmplifierCurrent));
            Add(new MultiplierTelemetryValue(0.8, Get8bitsAsUInt(bs), DataIndex.BpskAmplifier3v3Current));
            Add(new TransponderRSSITelemetryValue(Get8bitsAsUInt(bs), DataIndex.LBandRxTransponderRSSI));
            Add(new CommandRSSITelemetryValue(Get8bitsAsUInt(bs), DataIndex.LBandRxCommandRSSI));
            Add(new CommandDopplerTelemetryValue(Get8bitsAsUInt(bs), DataIndex.LBandRxCommandDoppler));
            Add(new MultiplierOffsetTelemetryValue(-0.8592393, 94.30121, Get8bitsAsUInt(bs), DataIndex.LBandRxCommandOscTemp));
            // SequenceNumber is the only 24-bit base field. Its raw count, from 0 to 16777215, is
            // kept unscaled and read back by the SequenceNumber property.
            Add(new RawTelemetryValue(Get24bitsAsUInt(bs), DataIndex.SequenceNumber));
            Add(new RawTelemetryValue(Get8bitsAsUInt(bs), DataIndex.LastCommand));
            // The last 11 base bits are 3 bits of RfMode, 2 bits of DataMode, then six single
            // bits. That brings the base block to 227 bits: 16 header, 21 bytes, 24 sequence, 8
            // last command and these 11.
            Add(new RFModeTelemetryValue(Get3bitsAsUInt(bs), DataIndex.RfMode));
            Add(new SatDataModeTelemetryValue(Get2bitsAsUInt(bs), DataIndex.DataMode));
            Add(new PayloadTransferStatusTelemetryValue(Get1bitAsInt(bs), DataIndex.PayloadTransferState));
            Add(new BoolTelemetryValue("Yes", "No", Get1bitAsInt(bs), DataIndex.InEclipse));
            Add(new BoolTelemetryValue("B", "A", Get1bitAsInt(bs), DataIndex.TransponderAutonomousModeState));
            Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.CtCssDetectState));
            Add(new RawTelemetryValue(Get1bitAsInt(bs), DataIndex.AutoSafeModeEnabled));
            Add(new BoolTelemetryValue("Yes", "No", Get1bitAsInt(bs), DataIndex.InSafeMode));

            //
            // RT Rollcall Frames
            //            
            if (IsRT1)
            {
                // The RT1 block is 196 bits: three 16-bit words, a byte, 20 single-bit flags, a
                // byte, three 32-bit reads and two bytes. Base plus RT1 therefore ends at bit 423.
                Add(new MultiplierTelemetryValue(1.0, Get16bitsAsUInt(bs), DataIndex.Rt1Panel1Voltage));
                Add(new MultiplierTelemetryValue(1.0, Get16bitsAsUInt(bs), DataIndex.Rt1Panel2Voltage));
                Add(new MultiplierTelemetryValue(1.0, Get16bitsAsUInt(bs), DataIndex.Rt1Panel3Voltage));                

                Add(new ObdModeTelemetryValue(Get8bitsAsUInt(bs), DataIndex.Rt1ObcMode));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipTmtcMain));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipTmtcRedundant));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipPowerMain));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipPowerRedundant));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipSunSensorMain));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipSunSensorRedundant));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipEarthSensor));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipMagMain));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipMagRedundant));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipTorquerMain));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipTorquerRedundant));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipMomWheelMain));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipMomWheelRedundant));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipTritel));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipLangmuirProbe));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipUCam));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipDeOrbiter));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipWeltevelPayload));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipSBand));
                Add(new BoolOnOffTelemetryValue(Get1bitAsInt(bs), DataIndex.Rt1EquipGpsRx));
                Add(new RawTelemetryValue(Get8bitsAsUInt(bs), DataIndex.Rt1WdResetCount));
                Add(new RealTelemetryValue(Get32bitsAsDouble(bs), DataIndex.Rt1AcsRoll));
                Add(new RealTelemetryValue(Get32bitsAsDouble(bs), DataIndex.Rt1AcsPitch));
                Add(new RealTelemetryValue(Get32bitsAsDouble(bs), DataIndex.Rt1AcsYaw));
                Add(new RawTelemetryValue(Get8bitsAsUInt(bs), DataIndex.Rt1SBandTemp));
                Add(new MultiplierTelemetryValue(0.010, Get8bitsAsUInt(bs), DataIndex.Rt1BusVoltage));
            }

            if (IsRT2)
            {
                // The RT2 block is 192 bits, so base plus RT2 ends at bit 419. For zero-based ids
                // from 0 to 23, exactly one of the two blocks is read.
                Add(new RealTelemetryValue(Get32bitsAsDouble(bs), DataIndex.Rt2AcsPosX));
                Add(new RealTelemetryValue(Get32bitsAsDouble(bs), DataIndex.Rt2AcsPosY));
                Add(new RealTelemetryValue(Get32bitsAsDouble(bs), DataIndex.Rt2AcsPosZ));
                Add(new MultiplierTelemetryValue(1.0, Get16bitsAsUInt(bs), DataIndex.Rt2WeltevelCurrent));
                Add(new MultiplierTelemetryValue(0.010, Get8bitsAsUInt(bs), DataIndex.Rt2MomWheelVoltage));
                Add(new MultiplierTelemetryValue(1.0, Get16bitsAsUInt(bs), DataIndex.Rt2MomWheelCurrent));
                Add(new MultiplierTelemetryValue(0.0004875, Get16bitsAsUInt(bs), DataIndex.Rt2MomWheelSpeed));
                // This is a signed read, so a raw 0xFFFE gives -2 rather than 65534.
                Add(new MultiplierTelemetryValue(1.0, Get16bitsAsInt(bs), DataIndex.Rt2TankPressure));
                // These are signed 12-bit reads. A raw 0xFF6 sign-extends to -10 before being
                // passed with the 0.10 constant.
                Add(new MultiplierTelemetryValue(0.10, Get12bitsAsInt(bs), DataIndex.Rt2PanelTemp1));
                Add(new MultiplierTelemetryValue(0.10, Get12bitsAsInt(bs), DataIndex.Rt2BattTemp1));
            }

            //
            // Payload telemetry
            //
            bs.Position = 448;
            // The payload always starts at bit 448 (byte 56), whichever block came before it, so
            // the 25 bits after RT1 or the 29 bits after RT2 are skipped. Its 200 bytes (1600
            // bits) go into a separate stream reset to position 0, so payload readers start at its
            // first bit.
            BitStream payloadBitStream = new BitStream(1600);
            for (int i = 0; i < 200; i++)
            {
                payloadBitStream.WriteByte((byte)bs.ReadByte());
            }
            payloadBitStream.Position = 0;

            // The payload is logged through Set like any other column, as the text of its
            // AsString.
            Set(new PayloadTelemetryValue(payloadBitStream, DataIndex.Payload));
        }

        /// <summary>
        /// Ends the CSV row of a non-empty frame, after the caller has added its own columns.
        /// </summary>
        public void EndLogRow()
        {
            // Gated on originalpacketlength, so an empty frame, which started no row, gets no
            // stray line end.
            if (originalpacketlength > 0)
                Log.WriteLine(string.Empty);

            // Clearing the flag only after the header row is complete means the next Update writes
            // values. If LoggingEnabled is off, the flag stays true.
            if (Dashboard.Properties.Settings.Default.LoggingEnabled)
                logHeaderLine = false;
        }


        /// <summary>
        /// Gets the frame Id
        /// </summary>
        public int FrameId
        {
            get
            {
                // Reads back the zero-based id that Update stored. Before any non-empty Update, it
                // comes from a NullTelemetryValue.
                return Get(DataIndex.FrameId).AsInt;
            }
        }

        /// <summary>
        /// Gets the sequence number
        /// </summary>
        public uint SequenceNumber
        {
            get
            {
                return Get(DataIndex.SequenceNumber).AsUInt;
            }
        }

        public TelemetryValue SequenceNumberValue
        {
            get
            {
                return Get(DataIndex.SequenceNumber);
            }
        }

        /// <summary>
        /// The payload telemetry bit stream
        /// </summary>
        public BitStream Payload
        {
            get
            {
                return Get(DataIndex.Payload).AsBitStream;
            }
        }

        /// <summary>
        /// Returns true if the current frame carries the RT1 roll call block
        /// </summary>
        public bool IsRT1
        {
            get
            {
                // Ids from 0 to 23 split by parity, and even ids carry RT1. For example, id 4
                // gives (4 + 1) rem 2 = 1, so true; id 5 gives 6 rem 2 = 0, so false. Ids of 24 or
                // more are neither RT1 nor RT2.
                if (FrameId < 24)
                {
                    int mod;
                    Math.DivRem(FrameId + 1, 2, out mod);
                    return mod > 0;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns true if the current frame carries the RT2 roll call block
        /// </summary>
        public bool IsRT2
        {
            get
            {
                if (FrameId < 24)
                {
                    // Odd ids from 1 to 23 carry RT2. A stored id of -1, from wire id 0, gives 0
                    // rem 2 = 0 and so also counts as RT2.
                    int mod;
                    Math.DivRem(FrameId + 1, 2, out mod);
                    return mod == 0;
                }

                return false;
            }
        }

        public bool IsWholeOrbit
        {
            get
            {
                // True for exactly the ids from 1 to 23 that IsFitter rejects, which are the WO
                // positions in FrameEnum.
                return FrameId == 1 ||
                    FrameId == 2 ||
                    FrameId == 3 ||
                    FrameId == 4 ||
                    FrameId == 5 ||
                    FrameId == 7 ||
                    FrameId == 8 ||
                    FrameId == 9 ||
                    FrameId == 10 ||
                    FrameId == 11 ||
                    FrameId == 13 ||
                    FrameId == 14 ||
                    FrameId == 15 ||
                    FrameId == 16 ||
                    FrameId == 17 ||
                    FrameId == 19 ||
                    FrameId == 20 ||
                    FrameId == 21 ||
                    FrameId == 22 ||
                    FrameId == 23;
            }
        }

        public bool IsHighRes
        {
            get
            {
                return false;
            }
        }


        /// <summary>
        /// Returns true if the current frame is a fit frame
        /// </summary>
        public bool IsFitter
        {
            get
            {
                // Accepts every sixth id, 0, 6, 12 and 18, which are the FM positions in
                // FrameEnum.
                return (FrameId == 0 ||
                        FrameId == 6 ||
                        FrameId == 12 ||
                        FrameId == 18);
            }
        }

        /// <summary>
        /// Returns true if the current frame is a debug fit frame
        /// </summary>
        public bool IsDebugFitter
        {
            get
            {
                if (IsFitter)
                {
                    // The as cast yields null for any stored value that is not a
                    // PayloadTelemetryValue, and the null check then keeps AsBytes from being
                    // reached. A first payload byte of 255 marks a debug fit frame.
                    PayloadTelemetryValue val = Get(DataIndex.Payload) as PayloadTelemetryValue;
                    return val != null && val.AsBytes[0] == 255;
                }

                return false;
            }
        }

        public TelemetryValue Get(string key)
        {
            // Enum.Parse matches member names case-sensitively and throws ArgumentException for a
            // name that is not a DataIndex member. A numeric string parses to the index with that
            // number.
            return Get((DataIndex)Enum.Parse(typeof(DataIndex), key));
        }

        public TelemetryValue Get(DataIndex key)
        {
            // A miss returns a new NullTelemetryValue without storing it, so lookups never change
            // the dictionary.
            if (telemetryValues.ContainsKey(key))
            {
                return telemetryValues[key];
            }

            return new NullTelemetryValue();
        }

        public DataIndex nullvalue { get; private set; }

        /// <summary>
        /// Logs before storing. While logHeaderLine is true it writes the column name; otherwise it
        /// writes the value's AsString, but only for a non-empty frame. Either way the value is
        /// stored and replaces any earlier entry for its index.
        /// </summary>
        public void Add( TelemetryValue tv)
        {
            if (logHeaderLine)
                Log.Write(string.Format("{0},", tv.dataIndex.ToString()));
            else if (originalpacketlength > 0)
                Log.Write(string.Format("{0},", tv.AsString));

            telemetryValues[tv.dataIndex] = tv;
        }

        /// <summary>
        /// Logs and stores exactly as Add does. Update uses it for the satellite id, the frame id
        /// and the payload.
        /// </summary>
        public void Set( TelemetryValue tv)
        {
            if (logHeaderLine)
                Log.Write(string.Format("{0},", tv.dataIndex.ToString()));
            else if (originalpacketlength > 0)
                 Log.Write(string.Format("{0},", tv.AsString));                   

            telemetryValues[tv.dataIndex] = tv;
        }

       /// <summary>
       /// Single-bit reads return 0 or 1.
       /// </summary>
       private int Get1bitAsInt(BitStream bs)
        {
            int retn;
            bs.Read(out retn, 0, 1);
            return retn;
        }

        private byte Get2bitsAsUInt(BitStream bs)
        {
            byte retn;
            bs.Read(out retn, 0, 2);
            return retn;
        }

        private byte Get3bitsAsUInt(BitStream bs)
        {
            byte retn;
            bs.Read(out retn, 0, 3);
            return retn;
        }

        private uint Get4bitsAsUInt(BitStream bs)
        {
            uint retn;
            bs.Read(out retn, 0, 4);
            return retn;
        }

        private uint Get6bitsAsUInt(BitStream bs)
        {
            uint retn;
            bs.Read(out retn, 0, 6);
            return retn;
        }

        private byte Get8bitsAsUInt(BitStream bs)
        {
            byte retn;
            bs.Read(out retn, 0, 8);
            return retn;
        }

        /// <summary>
        /// Sign-extends an 8-bit two's complement field. 0xF0 (240) has bit 7 set, so the upper 24
        /// bits are filled and the result is -16.
        /// </summary>
        private int Get8bitsAsInt(BitStream bs)
        {
            int retn;
            bs.Read(out retn, 0, 8);

            if ((retn & 0x80) > 0)
            {
                retn = retn | unchecked((int)0xffffff00);
            }

            return retn;
        }

        /// <summary>
        /// Bit 11 is the sign bit, so 0x800 becomes -2048 and 0x7FF stays 2047.
        /// </summary>
        private int Get12bitsAsInt(BitStream bs)
        {
            int retn;
            bs.Read(out retn, 0, 12);

            if ((retn & 0x0800) > 0)
            {
                retn = retn | unchecked((int)0xfffff000);
            }

            return retn;
        }

        /// <summary>
        /// Bit 15 is the sign bit, so 0x8000 becomes -32768 and 0x7FFF stays 32767.
        /// </summary>
        private int Get16bitsAsInt(BitStream bs)
        {
            int retn;
            bs.Read(out retn, 0, 16);

            if ((retn & 0x8000) > 0)
            {
                retn = retn | unchecked((int)0xffff0000);
            }

            return retn;
        }

        /// <summary>
        /// Unlike Get16bitsAsInt, this does no sign extension, so 0xFFFF stays 65535.
        /// </summary>
        private uint Get16bitsAsUInt(BitStream bs)
        {
            uint retn;
            bs.Read(out retn, 0, 16);
            return retn;
        }

        private uint Get24bitsAsUInt(BitStream bs)
        {
            uint retn;
            bs.Read(out retn, 0, 24);
            return retn;
        }

        private double Get32bitsAsDouble(BitStream bs)
        {
            double retn;
            bs.Read(out retn, 0, 32);
            return retn;
        }

    }
}
