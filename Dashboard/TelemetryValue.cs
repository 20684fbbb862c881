/*
 * Wraps one decoded reading, a boxed raw value plus the DataIndex it is stored under, and derives
 * numeric, integer, boolean and text forms from it. The base class gives the raw value unchanged.
 * Scaling subclasses override AsDouble with a formula and AsString to print that result with at
 * most three decimals in invariant culture. Other subclasses swap the text for labels, frame names
 * or hex, and many only fix the constructor's argument type and index. Fields are set once in the
 * constructors.
 */
using System;
using System.Globalization;
using BKSystem.IO;

namespace Dashboard
{
    /// <summary>
    /// One reading: the raw value as decoded, the index it is stored under, and its display forms.
    /// The base shows the raw value as it is; subclasses convert it.
    /// </summary>
    public class TelemetryValue
    {
        /// <summary>
        /// Boxed as decoded, so its runtime type (byte, int, double, BitStream or null) decides
        /// which As... members can convert it.
        /// </summary>
        protected object raw;

        /// <summary>
        /// Readings built this way are stored under DataIndex.nullvalue.
        /// </summary>
        public TelemetryValue(object raw)
            : this(raw, Telemetry.DataIndex.nullvalue)
        {
        }

        public TelemetryValue(object raw, Telemetry.DataIndex dataIndex)
        {
            this.raw = raw;
            this.dataIndex = dataIndex;
        }

        public Telemetry.DataIndex dataIndex { get; protected set; }

        public double AsRaw
        {
            get { return raw == null ? 0.0 : Convert.ToDouble(raw); }
        }

        /// <summary>
        /// The converted value in the units the layouts name.
        /// </summary>
        public virtual double AsDouble
        {
            get { return AsRaw; }
        }

        public virtual string AsString
        {
            get { return AsRawString; }
        }

        public string AsRawString
        {
            // Invariant culture keeps a '.' decimal separator whatever the machine's locale; a
            // null raw gives an empty string.
            get { return Convert.ToString(raw, CultureInfo.InvariantCulture); }
        }

        public virtual bool AsBool
        {
            // Any nonzero integer counts as true, so 2 reads as true; AsInt truncates first, so
            // 0x100000000 reads as false.
            get { return AsInt != 0; }
        }

        public int AsInt
        {
            // Convert.ToInt64 rounds a double to the nearest integer and gives 0 for null; the
            // unchecked cast then keeps only the low 32 bits, so 0x100000005 becomes 5.
            get { return unchecked((int)Convert.ToInt64(raw)); }
        }

        public uint AsUInt
        {
            // A negative raw wraps around, so -1 becomes 4294967295.
            get { return unchecked((uint)Convert.ToInt64(raw)); }
        }

        public BitStream AsBitStream
        {
            // Null whenever raw is not a BitStream.
            get { return raw as BitStream; }
        }

        protected static string Format(double value)
        {
            // Up to three decimals with trailing zeros dropped: 1.5 gives "1.5", 0.1234 gives
            // "0.123", 2.0004 gives "2".
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Stands for a missing reading.
    /// </summary>
    public class NullTelemetryValue : TelemetryValue
    {
        public NullTelemetryValue()
            : base(null)
        {
        }

        public override string AsString
        {
            // Only the text is replaced; numeric forms still see a null raw and give 0, and AsBool
            // gives false.
            get { return "-"; }
        }
    }

    public class RawTelemetryValue : TelemetryValue
    {
        public RawTelemetryValue(object raw)
            : base(raw)
        {
        }

        public RawTelemetryValue(object raw, Telemetry.DataIndex dataIndex)
            : base(raw, dataIndex)
        {
        }
    }

    public class BoolTelemetryValue : TelemetryValue
    {
        private string textTrue;
        private string textFalse;

        public BoolTelemetryValue(string textTrue, string textFalse, int raw, Telemetry.DataIndex dataIndex)
            : base(raw, dataIndex)
        {
            this.textTrue = textTrue;
            this.textFalse = textFalse;
        }

        public override string AsString
        {
            // The labels follow AsBool, so BoolOnOffTelemetryValue with raw 2 shows "On".
            get { return AsBool ? textTrue : textFalse; }
        }
    }

    public class BoolOnOffTelemetryValue : BoolTelemetryValue
    {
        public BoolOnOffTelemetryValue(int raw)
            : this(raw, Telemetry.DataIndex.nullvalue)
        {
        }

        public BoolOnOffTelemetryValue(int raw, Telemetry.DataIndex dataIndex)
            : base("On", "Off", raw, dataIndex)
        {
        }
    }

    /// <summary>
    /// multiplier × raw.
    /// </summary>
    public class MultiplierTelemetryValue : TelemetryValue
    {
        private double multiplier;

        public MultiplierTelemetryValue(double multiplier, object raw)
            : this(multiplier, raw, Telemetry.DataIndex.nullvalue)
        {
        }

        public MultiplierTelemetryValue(double multiplier, object raw, Telemetry.DataIndex dataIndex)
            : base(raw, dataIndex)
        {
            this.multiplier = multiplier;
        }

        public override double AsDouble
        {
            // For example, multiplier 0.5 and raw 7 give 3.5, shown as "3.5".
            get { return multiplier * AsRaw; }
        }

        public override string AsString
        {
            get { return Format(AsDouble); }
        }
    }

    public class VoltageMultiplierTelemetryValue : MultiplierTelemetryValue
    {
        public VoltageMultiplierTelemetryValue(double multiplier, byte raw, Telemetry.DataIndex dataIndex)
            : base(multiplier, raw, dataIndex)
        {
        }
    }

    /// <summary>
    /// multiplier × raw + offset.
    /// </summary>
    public class MultiplierOffsetTelemetryValue : TelemetryValue
    {
        private double multiplier;
        private double offset;

        public MultiplierOffsetTelemetryValue(double multiplier, double offset, byte raw, Telemetry.DataIndex dataIndex)
            : base(raw, dataIndex)
        {
            this.multiplier = multiplier;
            this.offset = offset;
        }

        public override double AsDouble
        {
            // For example, multiplier 2, offset -40 and raw 100 give 160.
            get { return multiplier * AsRaw + offset; }
        }

        public override string AsString
        {
            get { return Format(AsDouble); }
        }
    }

    /// <summary>
    /// a × raw² + b × raw + c.
    /// </summary>
    public class PolynomialTelemetryValue : TelemetryValue
    {
        private double a;
        private double b;
        private double c;

        public PolynomialTelemetryValue(double a, double b, double c, byte raw, Telemetry.DataIndex dataIndex)
            : base(raw, dataIndex)
        {
            this.a = a;
            this.b = b;
            this.c = c;
        }

        public override double AsDouble
        {
            // Horner form of the quadratic: with a=1, b=2, c=3 and raw 2, (1×2+2)×2+3 = 11.
            get { return (a * AsRaw + b) * AsRaw + c; }
        }

        public override string AsString
        {
            get { return Format(AsDouble); }
        }
    }

    /// <summary>
    /// A reading decoded as a floating-point number.
    /// </summary>
    public class RealTelemetryValue : TelemetryValue
    {
        public RealTelemetryValue(double raw, Telemetry.DataIndex dataIndex)
            : base(raw, dataIndex)
        {
        }

        public override string AsString
        {
            // AsDouble is the stored double unchanged; only the text is rounded to three decimals.
            get { return Format(AsDouble); }
        }
    }

    // Readings that have no scale of their own are shown as their raw value.
    public class TransponderRSSITelemetryValue : RawTelemetryValue
    {
        public TransponderRSSITelemetryValue(byte raw, Telemetry.DataIndex dataIndex) : base(raw, dataIndex) { }
    }

    public class CommandRSSITelemetryValue : RawTelemetryValue
    {
        public CommandRSSITelemetryValue(byte raw, Telemetry.DataIndex dataIndex) : base(raw, dataIndex) { }
    }

    public class CommandDopplerTelemetryValue : RawTelemetryValue
    {
        public CommandDopplerTelemetryValue(byte raw, Telemetry.DataIndex dataIndex) : base(raw, dataIndex) { }
    }

    public class RFModeTelemetryValue : RawTelemetryValue
    {
        public RFModeTelemetryValue(byte raw, Telemetry.DataIndex dataIndex) : base(raw, dataIndex) { }
    }

    public class SatDataModeTelemetryValue : RawTelemetryValue
    {
        public SatDataModeTelemetryValue(byte raw, Telemetry.DataIndex dataIndex) : base(raw, dataIndex) { }
    }

    public class ObdModeTelemetryValue : RawTelemetryValue
    {
        public ObdModeTelemetryValue(byte raw, Telemetry.DataIndex dataIndex) : base(raw, dataIndex) { }
    }

    public class PayloadTransferStatusTelemetryValue : RawTelemetryValue
    {
        public PayloadTransferStatusTelemetryValue(int raw, Telemetry.DataIndex dataIndex) : base(raw, dataIndex) { }
    }

    public class SunSensorTelemetryValue : RawTelemetryValue
    {
        public SunSensorTelemetryValue(object raw) : base(raw) { }
    }

    public class SatelliteIdTelemetryValue : RawTelemetryValue
    {
        public SatelliteIdTelemetryValue(int raw) : base(raw, Telemetry.DataIndex.SatelliteId) { }
    }

    /// <summary>
    /// Shows the frame's name (FM1, WO1, ...) for stored ids 0 to 23, and the number otherwise.
    /// </summary>
    public class FrameIdTelemetryValue : TelemetryValue
    {
        public FrameIdTelemetryValue(int raw)
            : base(raw, Telemetry.DataIndex.FrameId)
        {
        }

        public override string AsString
        {
            // Values 0 to 23 go through FrameEnum; any other value, including a negative one,
            // shows as the plain number.
            get { return AsInt >= 0 && AsInt < 24 ? ((Telemetry.FrameEnum)AsInt).ToString() : AsRawString; }
        }
    }

    /// <summary>
    /// Holds the payload's bit stream; its text is the payload bytes in hex.
    /// </summary>
    public class PayloadTelemetryValue : TelemetryValue
    {
        public PayloadTelemetryValue(BitStream raw, Telemetry.DataIndex dataIndex)
            : base(raw, dataIndex)
        {
        }

        /// <summary>
        /// The 200 payload bytes; the stream's position is left where it was.
        /// </summary>
        public byte[] AsBytes
        {
            get
            {
                // Fixed at 200 bytes; if the stream holds fewer, Read fills fewer and the
                // remaining entries stay zero.
                byte[] bytes = new byte[200];
                // Saves the position and restores it after reading, so a caller stepping through
                // the same stream, such as at a sample offset, is not moved.
                long position = AsBitStream.Position;
                AsBitStream.Position = 0;
                AsBitStream.Read(bytes, 0, bytes.Length);
                AsBitStream.Position = position;
                return bytes;
            }
        }

        public override string AsString
        {
            // BitConverter gives uppercase hex pairs joined by dashes, such as "0A-FF-00".
            get { return BitConverter.ToString(AsBytes); }
        }
    }
}
