/*
 * Splits each received payload into twenty 10-byte samples and keeps a rolling window of recent
 * ones for display. HighResolutionDataStore.Add reads a Packet's payload bit stream chunk by chunk
 * and turns each chunk into a HighResolution. It then trims the collection and raises
 * PropertyChanged. Each HighResolution decodes its chunk into seven fields and backdates its
 * receive time by its position in the payload.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

using BKSystem.IO;

namespace Dashboard
{
    public class HighResolutionDataStore : INotifyPropertyChanged
    {
        private ObservableCollection<HighResolution>   packets = new ObservableCollection<HighResolution>();
        private BitStream                              payloadStream = new BitStream();

        public event PropertyChangedEventHandler PropertyChanged;

        public HighResolution CurrentPacket 
        {
            get
            {
                // When the store is empty, this returns a placeholder built from 10 zero bytes
                // with packet number 0. With no playback scaling, its receive time is (20 - 0) *
                // 1000 ms, that is 20 s, before now.
                if (Packets.Count > 0)
                    return Packets[Packets.Count - 1];
                else
                    return new HighResolution(new byte[] { }, 0, 0, false);
            }
            set
            {
            }
        }

        public ObservableCollection<HighResolution> Packets
        {
            get
            {
                return packets;
            }
            set
            {
            }
        }

        public void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        internal void Add(Packet packet, bool useplaybackspeed)
        {
            BitStream payloadStream = (packet.Telemetry.Get(Telemetry.DataIndex.Payload) as PayloadTelemetryValue).AsBitStream;
            // The position is reset so that decoding always starts at the first bit, whatever
            // position the stream was left at. Twenty 10-byte reads then consume 200 bytes.
            payloadStream.Position = 0;

            byte[] tempbyte = new byte[10];
            // Loop index i becomes packet number i + 1, from 1 to 20, which sets each sample's
            // time offset and Id.
            for (int i = 0; i < 20; i++)
            {
                payloadStream.Read(tempbyte, 0, 10);

                lock (packets)
                    packets.Add(new HighResolution(tempbyte, packet.Telemetry.Get(Telemetry.DataIndex.SequenceNumber).AsInt, i + 1, useplaybackspeed));
            }

            // Keeps at most 60 samples, three full payloads, by dropping the oldest from the
            // front.
            while (packets.Count > 60)
                packets.RemoveAt(0);

            // An empty property name signals that all properties changed, so bound views refresh
            // CurrentPacket and Packets together.
            NotifyPropertyChanged(string.Empty);
        }
    }

    public class HighResolution
    {
        private int                     sequenceNumber;
        private int                     packetNumber;
        private DateTime                receiveTime;
        private SunSensorTelemetryValue sunSensorX1;
        private SunSensorTelemetryValue sunSensorY1;
        private SunSensorTelemetryValue sunSensorY2;
        private SunSensorTelemetryValue sunSensorZ1;
        private SunSensorTelemetryValue sunSensorZ2;
        private TelemetryValue          panelCurrent;
        private TelemetryValue          batteryVoltage;

        public HighResolution(byte[] raw, int sequenceNumber, int packetNumber, bool useplaybackspeed)
        {
            // An empty array is replaced by 10 zero bytes, so decoding still has 80 bits to read.
            if (raw.Length == 0)
                raw = new byte[10];

            double delay = 1;
            if (useplaybackspeed)
                delay = Properties.Settings.Default.RecPlaybackSpeed / 5000.0;

            // Samples are spaced 1000 ms times delay apart. With delay 1, packet 1 is backdated
            // 19000 ms and packet 20 not at all. A playback setting of 2500 gives delay 0.5 and
            // therefore 500 ms spacing.
            int packetdelay = (20 - packetNumber) * (int)(1000.0 * delay);

            receiveTime = DateTime.UtcNow.Subtract(TimeSpan.FromMilliseconds(packetdelay));

            BitStream rawStream = new BitStream();
            rawStream.Write(raw);
            rawStream.Position = 0;

            this.sequenceNumber = sequenceNumber;
            this.packetNumber = packetNumber;

            Update(rawStream);
        }

        /// <summary>
        /// Leaves sequence number, packet number and receive time at their defaults of 0, 0 and
        /// DateTime.MinValue, so Id is 0.
        /// </summary>
        public HighResolution(BitStream rawStream)
        {
            Update(rawStream);
        }

        #region "Public Properties"

        public TelemetryValue SunSensorX1
        {
            get { return sunSensorX1; }
        }
        public TelemetryValue SunSensorY1
        {
            get { return sunSensorY1; }
        }
        public TelemetryValue SunSensorY2
        {
            get { return sunSensorY2; }
        }
        public TelemetryValue SunSensorZ1
        {
            get { return sunSensorZ1; }
        }
        public TelemetryValue SunSensorZ2
        {
            get { return sunSensorZ2; }
        }
        public TelemetryValue PanelCurrent
        {
            get { return panelCurrent; }
        }
        public TelemetryValue BatteryVoltage
        {
            get { return batteryVoltage; }
        }
        public int Id
        {
            // For example, sequence 100 and packet 3 give an Id of 103.
            get { return sequenceNumber + packetNumber; }
            set {}
        }
        public DateTime ReceiveTime
        {
            get { return receiveTime; }
        }

        #endregion


        /// <summary>
        /// Reads five 10-bit fields and then two 15-bit fields, 80 bits or exactly 10 bytes, each
        /// from where the previous read stopped. Reordering these lines would change which bits
        /// each reading receives.
        /// </summary>
        private void Update(BitStream rawStream)
        {
            sunSensorX1 = new SunSensorTelemetryValue(Get10bitsAsInt(rawStream));
            sunSensorY1 = new SunSensorTelemetryValue(Get10bitsAsInt(rawStream));
            sunSensorY2 = new SunSensorTelemetryValue(Get10bitsAsInt(rawStream));
            sunSensorZ1 = new SunSensorTelemetryValue(Get10bitsAsInt(rawStream));
            sunSensorZ2 = new SunSensorTelemetryValue(Get10bitsAsInt(rawStream));
            panelCurrent = new MultiplierTelemetryValue(2.0, Get15bitsAsInt(rawStream));
            batteryVoltage = new MultiplierTelemetryValue(2.0, Get15bitsAsInt(rawStream));
        }

        private int Get10bitsAsInt(BitStream bs)
        {
            int val;
            bs.Read(out val, 0, 10);
            return val;
        }

        private int Get15bitsAsInt(BitStream bs)
        {
            int val;
            bs.Read(out val, 0, 15);
            return val;
        }
    }
}
