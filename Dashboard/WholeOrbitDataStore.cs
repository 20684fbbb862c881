using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Dashboard
{
    /// <summary>
    /// The whole-orbit samples cut from each whole-orbit frame's payload, oldest first. Worker
    /// threads add to the collection under a lock on the collection itself.
    /// </summary>
    public class WholeOrbitDataStore : INotifyPropertyChanged
    {
        /// <summary>
        /// A 200-byte payload holds five 40-byte samples; the last byte of each is its number.
        /// </summary>
        private const uint SampleLength = 40;

        private ObservableCollection<WholeOrbitSample> samples = new ObservableCollection<WholeOrbitSample>();

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<WholeOrbitSample> Samples
        {
            get { return samples; }
        }

        /// <summary>
        /// The readings of the newest sample, as a Telemetry for the views; null before any
        /// sample has arrived.
        /// </summary>
        public Telemetry LatestValues { get; private set; }

        /// <summary>
        /// The sample with the highest number is taken to be collected when the frame arrived,
        /// and the others one minute apart before it.
        /// </summary>
        internal void Add(Packet packet)
        {
            PayloadTelemetryValue payload = (PayloadTelemetryValue)packet.Telemetry.Get(Telemetry.DataIndex.Payload);
            byte[] bytes = payload.AsBytes;
            List<WholeOrbitSample> frameSamples = new List<WholeOrbitSample>();
            for (uint offset = 0; offset + SampleLength <= bytes.Length; offset += SampleLength)
            {
                WholeOrbitSample sample = new WholeOrbitSample(bytes[offset + SampleLength - 1], packet.ReceiveTime);
                sample.Update(payload.AsBitStream, offset, SampleLength);
                frameSamples.Add(sample);
            }

            uint newest = frameSamples.Max(s => s.Id);
            lock (samples)
            {
                foreach (WholeOrbitSample sample in frameSamples)
                {
                    sample.CalcCollectTime(newest, packet.ReceiveTime);
                    samples.Add(sample);
                }
            }
            // Filled through the dictionary, so no CSV log row is written for it.
            Telemetry latest = new Telemetry(new byte[0]);
            foreach (var value in frameSamples.First(s => s.Id == newest).TelemetryValues)
                latest.TelemetryValues[value.Key] = value.Value;
            LatestValues = latest;
            NotifyPropertyChanged("LatestValues");
        }

        internal void Clear()
        {
            lock (samples)
                samples.Clear();
            LatestValues = null;
            NotifyPropertyChanged("LatestValues");
        }

        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }
}
