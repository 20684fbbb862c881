/*
 * Decodes and stores one whole-orbit telemetry sample. The constructor registers four subsystems.
 * The public Update copies a byte range out of a payload bit stream into the sample's own reusable
 * stream, then decodes it field by field into telemetryValues, keyed by DataIndex. CalcCollectTime
 * separately back-dates the collection time from a reference sample whose id and time are known.
 * Fields must be read in the exact order the private Update uses, because each read advances the
 * stream.
 */
using System;
using System.Collections.Generic;
using BKSystem.IO;

namespace Dashboard {
	public class WholeOrbitSample {
		#region Private Members
		private uint _sampleId;			// 1 ~ 255
		private DateTime _collectTime;
		private bool _hasStartBytes;	//Flags Which
		private bool _hasEndBytes;		//Bytes we've seen
		/// <summary>
		/// Reused by every Update call and rewritten from position 0 each time.
		/// </summary>
		private BitStream _rawStream = new BitStream();
		#endregion

		#region Private Indicies
		/// <summary>
		/// Add assigns through the indexer, so decoding again replaces earlier values instead of
		/// adding duplicates.
		/// </summary>
		private Dictionary<Telemetry.DataIndex, TelemetryValue> telemetryValues
			= new Dictionary<Telemetry.DataIndex, TelemetryValue>();

		private Dictionary<Telemetry.SubsystemIndex, Subsystem> subsystems
			= new Dictionary<Telemetry.SubsystemIndex, Subsystem>();
		#endregion

		#region Public ctors/dtors
		/// <summary>
		/// Both completeness flags start false, so IsComplete stays false until Update has run.
		/// </summary>
		public WholeOrbitSample( uint sampleId, DateTime collectTime ) {

			_sampleId = sampleId;
			_collectTime = collectTime;
			_hasStartBytes = false;
			_hasEndBytes = false;

			AddSubsystem( Telemetry.SubsystemIndex.WELTEVEL_CCT, "WO WELTEVEL CCT Board", 1 );
			AddSubsystem( Telemetry.SubsystemIndex.WELTEVEL_EPS, "WO WELTEVEL Power Supply (EPS)", 2 );
			AddSubsystem( Telemetry.SubsystemIndex.WELTEVEL_VHF_Transmitter, "WO WELTEVEL VHF TX", 3 );
			AddSubsystem( Telemetry.SubsystemIndex.WELTEVEL_L_Receiver, "WO WELTEVEL L-Band RX", 4 );
		}
		#endregion

		#region Public Update Methods
		/// <summary>
		/// offset and length are in bytes. Example: offset 5 sets the payload position to bit 40,
		/// then length bytes are copied.
		/// </summary>
		public void Update( BitStream payloadStream, uint offset, uint length ) {
			// Both flags are set unconditionally, so any call to Update makes IsComplete true.
			_hasStartBytes = true;
			_hasEndBytes = true;

			payloadStream.Position = offset * 8;

			// hack to work around bitstream issue - we must re-write the data to a new buffer
			_rawStream.Position = 0;
			for ( uint i = 0; i < length; i++ ) {
				// Each ReadByte advances payloadStream by 8 bits. The caller must supply at least
				// the 40 bytes the decoder below consumes.
				_rawStream.WriteByte( (byte)payloadStream.ReadByte() );
			}
			// Not strictly necessary, but could help debugging
			_rawStream.Position = 0;

			// Assume we've got the whole orbit sample
			Update( _rawStream );
		}

		/// <summary>
		/// Example: startId 10, Id 7 and a start time T give a collect time of T minus 3 minutes,
		/// which treats samples as one minute apart.
		/// </summary>
		public void CalcCollectTime( uint startId, DateTime startDateTime ) {
			// When startId is not greater than Id, or the start time is DateTime.MinValue, the
			// collect time is simply set to startDateTime.
			if ( startId > Id && !startDateTime.Equals( DateTime.MinValue ) ) {
				_collectTime = startDateTime.AddMinutes( -( startId - Id ) );
			} else {
				_collectTime = startDateTime;
			}
		}
		#endregion

		#region Public Properties Accessors
		public uint Id {
			get {
				return _sampleId;
			}
			set {

			}
		}
		public DateTime CollectTime {
			get {
				return _collectTime;
			}
			set {
				_collectTime = value;
			}
		}

		public bool IsComplete {
			get {
				return _hasStartBytes && _hasEndBytes;
			}
		}
		/// <summary>
		/// The setter ignores assignments; callers change values only through Add.
		/// </summary>
		public Dictionary<Telemetry.DataIndex, TelemetryValue> TelemetryValues {
			get {
				return telemetryValues;
			}
			set {

			}
		}

		/// <summary>
		/// Returns the dictionary's live value collection, so later AddSubsystem calls show up in
		/// it.
		/// </summary>
		public Dictionary<Telemetry.SubsystemIndex, Subsystem>.ValueCollection Subsystems {
			get {
				return subsystems.Values;
			}
			set {

			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Consumes 320 bits (40 bytes) in fixed order: twenty-two 8-bit fields, then mixed 4-, 8-,
		/// 13-, 16- and 32-bit fields, a 14-bit gap and a final 8-bit field.
		/// </summary>
		private void Update( BitStream rawStream ) {
			Add( new MultiplierOffsetTelemetryValue( -0.7725984, 94.95152, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoCctProcessorTemp ) );
			Add( new MultiplierOffsetTelemetryValue( -0.7385868, 97.74249, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoEpsEnclosureTemp ) );
			Add( new MultiplierOffsetTelemetryValue( -0.7796212, 98.19402, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoEpsDctoDcTemp ) );
			Add( new MultiplierTelemetryValue( 5.131579, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoEpsDctoDcCurrent ) );
			Add( new VoltageMultiplierTelemetryValue( 0.1, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoEpsDctoDcVoltage ) );
			Add( new VoltageMultiplierTelemetryValue( 0.0885753425, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoEpsVoltageTransponderSupply ) );
			Add( new VoltageMultiplierTelemetryValue( 0.0881715, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoEpsVoltage9v0 ) );
			Add( new VoltageMultiplierTelemetryValue( 0.031141509, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoEpsVoltage3v3 ) );
			Add( new MultiplierOffsetTelemetryValue( 2.5941175, -5.188235, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoEpsCurrentTransponderSupply ) );
			Add( new MultiplierTelemetryValue( 3.75, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoEpsCurrent3v3 ) );
			Add( new MultiplierTelemetryValue( 2.52778, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoEpsCurrent9v0 ) );
			Add( new TransponderRSSITelemetryValue( Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoLBandRxTransponderRSSI ) );
			Add( new CommandDopplerTelemetryValue( Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoLBandRxCommandDoppler ) );
			Add( new CommandRSSITelemetryValue( Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoLBandRxCommandRSSI ) );
			Add( new MultiplierOffsetTelemetryValue( -0.8592393, 94.30121, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoLBandRxCommandOscTemp ) );
			Add( new MultiplierOffsetTelemetryValue( -0.8104347, 91.93637, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoBpskAmplifierTemp ) );
			Add( new PolynomialTelemetryValue(0.0136, 0.4995, 0.0, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoVhfForwardPower));
			Add( new PolynomialTelemetryValue( 0.0136, 0.4995, 0.0, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoVffReflectedPower ) );
			Add( new MultiplierTelemetryValue( 2.18, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoBpskAmplifierCurrent ) );
			Add( new RawTelemetryValue( Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoFMAmplifierCurrent ) );
			Add( new MultiplierOffsetTelemetryValue( -0.789929, 97.5934, Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoFMAmplifierTemp ) );
			Add( new RawTelemetryValue( Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoCommandWatchdogRemaining ) );
			// After this 4-bit read, the following fields are no longer byte-aligned until the
			// widths add back up to a multiple of 8.
			Add( new RawTelemetryValue( Get4bitsAsUInt( rawStream ), Telemetry.DataIndex.WoUplinkPacketCount ) );
			Add( new RawTelemetryValue( Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoRamErrorCount ) );
			Add( new RawTelemetryValue( Get13bitsAsUInt( rawStream ), Telemetry.DataIndex.WoEseoCanOpenTransactions ) );
			Add( new RawTelemetryValue( Get4bitsAsUInt( rawStream ), Telemetry.DataIndex.WoWeltevelPayloadNum ) );
			Add( new RawTelemetryValue( Get13bitsAsUInt( rawStream ), Telemetry.DataIndex.WoWeltevelCanOpenTransactions ) );
			// These four fields are read as signed bytes, so values of 128 and above become
			// negative.
			Add( new RawTelemetryValue( Get8bitsAsInt( rawStream ), Telemetry.DataIndex.WoPanelTemp1 ) );
			Add( new RawTelemetryValue( Get8bitsAsInt( rawStream ), Telemetry.DataIndex.WoPanelTemp2 ) );
			Add( new RawTelemetryValue( Get8bitsAsInt( rawStream ), Telemetry.DataIndex.WoPanelTemp3 ) );
			Add( new RawTelemetryValue( Get8bitsAsInt( rawStream ), Telemetry.DataIndex.WoBatt1Current ) );
			Add( new RawTelemetryValue( Get16bitsAsUInt( rawStream ), Telemetry.DataIndex.WoBusVoltage ) );
			Add( new RawTelemetryValue( Get32bitsAsInt( rawStream ), Telemetry.DataIndex.WoAbsAngularRot ) );
			// Reads and discards 14 bits. This places the final WoSampleNum byte at bit 312.
			Skip14Bits( rawStream );
			Add( new RawTelemetryValue( Get8bitsAsUInt( rawStream ), Telemetry.DataIndex.WoSampleNum ) );

			// The entry indexed here was added at the start of this method, so the lookup finds
			// it.
			Console.WriteLine( "WO ID={0} time={1}  procTemp={2}", _sampleId, _collectTime.ToString(), telemetryValues[Telemetry.DataIndex.WoCctProcessorTemp].AsRawString );
		}

		private void AddSubsystem( Telemetry.SubsystemIndex subsystemIndex, String description, int order ) {
			// Assigns through the indexer, so registering the same index twice keeps only the
			// later description and order.
			subsystems[subsystemIndex] = new Subsystem( subsystemIndex, description, order );
		}

		public void Add( TelemetryValue tv ) {
			telemetryValues[tv.dataIndex] = tv;
		}

		private byte Get4bitsAsUInt( BitStream bs ) {
			byte value;
			bs.Read( out value, 0, 4 );
			return value;
		}

		/// <summary>
		/// Example: a raw byte 0xF0 (240) has bit 0x80 set. ORing with -0x100 fills the upper bits,
		/// giving -16. Values below 0x80 pass through unchanged.
		/// </summary>
		private int Get8bitsAsInt( BitStream bs ) {
			// BitStream does not sign extend by default
			int value;
			bs.Read( out value, 0, 8 );
			if ( ( value & 0x80 ) > 0 ) {
				value = value | -0X100;
			}
			return value;
		}

		private byte Get8bitsAsUInt( BitStream bs ) {
			byte value;
			bs.Read( out value, 0, 8 );
			return value;
		}

		private UInt32 Get13bitsAsUInt( BitStream bs ) {
			UInt32 value;
			bs.Read( out value, 0, 13 );
			return value;
		}

		private void Skip14Bits( BitStream bs ) {
			UInt32 value;
			// The value is read only to move the stream position forward by 14 bits.
			bs.Read( out value, 0, 14 );
		}

		private UInt32 Get16bitsAsUInt( BitStream bs ) {
			UInt32 value;
			bs.Read( out value, 0, 16 );
			return value;
		}

		private Int32 Get32bitsAsInt( BitStream bs ) {
			int value;
			bs.Read( out value, 0, 32 );
			return value;
		}
		#endregion

	}
}
