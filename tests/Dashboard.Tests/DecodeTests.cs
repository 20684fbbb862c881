/*
 * Checks frame decoding. Each test builds frames with FrameWriter, wraps them in a Packet, and
 * reads the decoded Telemetry values back by DataIndex against hand-computed numbers. The first
 * two tests cover header fields, scaled and calibrated readings, signed fields, the payload, and
 * the receiver's frequency and error count. They also show that the real-time block is chosen by
 * whether the stored frame id is even or odd. The remaining tests cover an empty frame,
 * FitterDataStore turning payload text into messages, and WholeOrbitSample decoding one slice of a
 * payload from a BitStream and working out its collect time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using BKSystem.IO;
using Xunit;
using DI = Dashboard.Telemetry.DataIndex;

namespace Dashboard.Tests
{
    public class DecodeTests
    {
        [Fact]
        public void FrameDecodesHeaderBaseReadingsRt1AndPayload()
        {
            // Stored id 4 (WO4) is even, so it carries RT1.
            FrameWriter w = FrameWriter.WithHeader(13, 4)
                .Put(100, 8).Skip(8).Put(10, 8)          // DC-DC voltage, current, temperature
                .At(16 + 11 * 8).Put(100, 8)             // VHF forward power
                .At(184).Put(0x012345, 24)               // sequence number
                .At(222).Put(1, 1)                       // in eclipse
                .At(227).Put(0x1234, 16)                 // RT1 panel 1 voltage
                .At(283).Put(1, 1)                       // RT1 TMTC main
                .At(311).Float(1.5f)                     // RT1 roll
                .At(415).Put(200, 8);                    // RT1 bus voltage
            // Byte 56 is where the payload starts, so this byte comes back as the first payload
            // byte.
            w.Frame[56] = 0xAB;

            // 436.5 is the receive frequency and 3 the decode error count. The frequency comes
            // back truncated to 436 and the count unchanged.
            Packet packet = new Packet(w.Frame, 436.5f, 3, DateTime.UtcNow);
            Telemetry t = packet.Telemetry;

            // WithHeader(13, 4) interleaves 13 & 3 = 1, raw id 5 & 63 = 5, 13 >> 2 = 3 and 5 >> 6
            // = 0. The decoder must rejoin the split fields to get 13 back and take one off the
            // raw id to get 4.
            Assert.Equal(13, packet.SatelliteId);
            Assert.Equal(4, packet.FrameId);
            Assert.Equal("WO4", packet.FrameName);
            Assert.True(packet.IsWholeOrbit);
            // Raw 100 reads as 10.0, a scale of 0.1. The temperature is a linear fit applied to
            // raw 10, and VHF forward power is a quadratic in raw 100.
            Assert.Equal(10.0, t.Get(DI.EpsDctoDcVoltage).AsDouble, 6);
            Assert.Equal(-0.7796212 * 10 + 98.19402, t.Get(DI.EpsDctoDcTemp).AsDouble, 6);
            Assert.Equal(0.0136 * 100 * 100 + 0.4995 * 100, t.Get(DI.VhfForwardPower).AsDouble, 6);
            Assert.Equal(0x012345u, t.SequenceNumber);
            Assert.Equal("Yes", t.Get(DI.InEclipse).AsString);
            // The safe mode bit was never written, so it is 0 and reads No.
            Assert.Equal("No", t.Get(DI.InSafeMode).AsString);
            Assert.Equal(0x1234, t.Get(DI.Rt1Panel1Voltage).AsDouble);
            Assert.Equal("On", t.Get(DI.Rt1EquipTmtcMain).AsString);
            Assert.Equal("Off", t.Get(DI.Rt1EquipTmtcRedundant).AsString);
            Assert.Equal(1.5, t.Get(DI.Rt1AcsRoll).AsDouble);
            Assert.Equal(2.0, t.Get(DI.Rt1BusVoltage).AsDouble, 6);
            // An even stored id decodes only the RT1 block, so the RT2 keys are absent rather than
            // zero.
            Assert.False(t.TelemetryValues.ContainsKey(DI.Rt2AcsPosX));
            Assert.Equal(0xAB, ((PayloadTelemetryValue)t.Get(DI.Payload)).AsBytes[0]);
            Assert.Equal(3, t.Get(DI.DecodeErrorCount).AsInt);
            Assert.Equal(436, t.Get(DI.DecodeFrequency).AsInt);
        }

        [Fact]
        public void OddFrameCarriesRt2WithSignedReadings()
        {
            // Stored id 5 is odd, so the bits from 227 on decode as the RT2 block instead.
            FrameWriter w = FrameWriter.WithHeader(1, 5)
                .At(227).Float(-2.25f)                   // RT2 position X
                .At(379).Put(0xFFFE, 16)                 // tank pressure, 16-bit signed
                .Put(0xFFF, 12);                         // panel temperature, 12-bit signed

            Telemetry t = new Packet(w.Frame, 0, 0, DateTime.UtcNow).Telemetry;

            Assert.True(t.IsRT2);
            Assert.False(t.TelemetryValues.ContainsKey(DI.Rt1AcsRoll));
            Assert.Equal(-2.25, t.Get(DI.Rt2AcsPosX).AsDouble);
            // 0xFFFE read as 16-bit signed is -2. 0xFFF read as 12-bit signed is -1, scaled by 0.1
            // to -0.1.
            Assert.Equal(-2.0, t.Get(DI.Rt2TankPressure).AsDouble);
            Assert.Equal(-0.1, t.Get(DI.Rt2PanelTemp1).AsDouble, 6);
        }

        [Fact]
        public void EmptyFrameGivesNoReadings()
        {
            // A zero-length frame has no header, so the name falls back to a dash and the hex dump
            // is empty.
            Packet packet = new Packet(new byte[0], 0, 0, DateTime.UtcNow);

            Assert.Empty(packet.Telemetry.TelemetryValues);
            Assert.Equal("-", packet.FrameName);
            Assert.Equal(string.Empty, packet.HexDump);
        }

        [Fact]
        public void FitFramesBecomeMessages()
        {
            FitterDataStore store = new FitterDataStore();
            // Stored id 6 is named FM2, and the sequence 42 is written at bit 184. The tab in the
            // text becomes a space, and the message spans the whole 200-byte payload.
            store.Add(new Packet(FrameWriter.WithPayload(6, Encoding.ASCII.GetBytes("Hello\tworld"), 42), 0, 0, DateTime.UtcNow));

            // Code page 1250 holds the Polish letters. The message drops the leading pl-PL tag,
            // and the frame gets LeftToRight flow.
            byte[] polish = Encoding.GetEncoding(1250).GetBytes("pl-PL Zażółć");
            store.Add(new Packet(FrameWriter.WithPayload(0, polish), 0, 0, DateTime.UtcNow));

            Fitter plain = store.Packets[0];
            Assert.StartsWith("Hello world ", plain.Message);
            Assert.Equal(200, plain.Message.Length);
            Assert.Equal("FM2", plain.PacketName);
            Assert.Equal(42, plain.SequenceNumber);

            Fitter tagged = store.Packets[1];
            Assert.StartsWith("Zażółć", tagged.Message);
            Assert.Equal("FM1", tagged.PacketName);
            Assert.Equal("LeftToRight", tagged.FlowDirection);
        }

        [Fact]
        public void WholeOrbitSliceDecodes()
        {
            // The slice being decoded starts 40 bytes in, so each field's bit offset is 8 * 40
            // plus its offset inside the slice.
            byte[] payload = new byte[200];
            FrameWriter w = new FrameWriter()
                .At(8 * 40).Put(100, 8)                  // CCT processor temperature
                .At(8 * 40 + 4 * 8).Put(50, 8)           // DC-DC voltage
                .At(8 * 40 + 218).Put(0xF0, 8)           // panel temperature 1, signed
                .At(8 * 40 + 250).Put(0x0102, 16)        // bus voltage
                .At(8 * 40 + 312).Put(9, 8);             // sample number
            Array.Copy(w.Frame, payload, 200);
            BitStream stream = new BitStream();
            stream.Write(payload);

            WholeOrbitSample sample = new WholeOrbitSample(7, DateTime.MinValue);
            Assert.False(sample.IsComplete);
            sample.Update(stream, 40, 40);

            Assert.True(sample.IsComplete);
            // 0xF0 read as a signed byte is -16, raw 50 becomes 5.0 volts, and raw 100 feeds the
            // processor temperature fit.
            Assert.Equal(-0.7725984 * 100 + 94.95152, sample.TelemetryValues[DI.WoCctProcessorTemp].AsDouble, 6);
            Assert.Equal(5.0, sample.TelemetryValues[DI.WoEpsDctoDcVoltage].AsDouble, 6);
            Assert.Equal(-16, sample.TelemetryValues[DI.WoPanelTemp1].AsInt);
            Assert.Equal(0x0102, sample.TelemetryValues[DI.WoBusVoltage].AsInt);
            Assert.Equal(9, sample.TelemetryValues[DI.WoSampleNum].AsInt);

            DateTime start = new DateTime(2026, 1, 1, 12, 0, 0);
            // Passing 10 sets the collect time three minutes before start, while passing 5 leaves
            // it at start itself.
            sample.CalcCollectTime(10, start);
            Assert.Equal(start.AddMinutes(-3), sample.CollectTime);
            sample.CalcCollectTime(5, start);
            Assert.Equal(start, sample.CollectTime);
        }
    }
}
