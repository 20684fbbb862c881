/*
 * Drives the audio collectors against the static Decode and Dongle state. A WAV file built in
 * memory is fed through AudioFileDataCollect and checked for frame contents, reported frequency,
 * handler order and the stop event. A missing file must fail to start and leave no decoder
 * subscription behind. Live capture with default devices and no dongle must start and stop the
 * decoder. The tests change static frequencies and static events, so they undo their subscriptions
 * and shut their collectors down.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using AudioLib;
using Xunit;

namespace Dashboard.Tests
{
    public class AudioTests
    {
        /// <summary>
        /// Writes 16-bit mono PCM at 48000 Hz: byte rate 96000 is 48000 samples times 2 bytes,
        /// block align is 2, and the RIFF size 36 + data length counts everything after the first 8
        /// bytes.
        /// </summary>
        internal static string WriteWav(byte[] data)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav");
            using (BinaryWriter w = new BinaryWriter(File.Create(file)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + data.Length); w.Write("WAVE".ToCharArray());
                w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)1);
                w.Write(48000); w.Write(96000); w.Write((short)2); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(data.Length); w.Write(data);
            }
            return file;
        }

        [Fact]
        public void WavFileFramesArriveWithFrequencyThenDecoderStops()
        {
            byte[] first = FrameWriter.WithHeader(1, 1).Frame, second = FrameWriter.WithHeader(1, 2).Frame;
            string file = WriteWav(first.Concat(second).Concat(new byte[100]).ToArray());
            Dongle.SetFrequency(1000);
            Decode.SetCentreFrequency(12000);
            bool stopped = false;
            Decode.OnDataStoppedDelegate onStop = reason => stopped = true;
            Decode.OnDataStopped += onStop;
            // A handler slow on the first frame must still see the frames in order.
            List<byte[]> handled = new List<byte[]>();
            Decode.OnDataReceivedDelegate slow = (data, frequency, errorCount) =>
            {
                // Sleeping 200 ms on the first frame gives the second frame a chance to overtake
                // it if handlers were not run in order.
                if (data.SequenceEqual(first))
                    Thread.Sleep(200);
                lock (handled) handled.Add(data);
            };
            Decode.OnDataReceived += slow;
            List<Tuple<byte[], float>> received = new List<Tuple<byte[], float>>();
            AudioFileDataCollect collect = new AudioFileDataCollect();
            collect.OnDataReceived += (data, frequency, errorCount, time) => { lock (received) received.Add(Tuple.Create(data, frequency)); };
            try
            {
                Assert.True(collect.Initialise(file));
                // Wait.Until polls until both frames and the stop signal have arrived, and only
                // then are the lists read.
                Assert.True(Wait.Until(() => received.Count == 2 && stopped));
                Assert.Equal(first, received[0].Item1);
                Assert.Equal(second, received[1].Item1);
                // The expected frequency is the dongle frequency 1000 plus the decoder centre
                // frequency 12000.
                Assert.Equal(13000f, received[0].Item2);
                Assert.Equal(new[] { first, second }, handled);
            }
            finally
            {
                Decode.OnDataReceived -= slow;
                Decode.OnDataStopped -= onStop;
                collect.Shutdown();
                File.Delete(file);
            }
        }

        [Fact]
        public void MissingWavFileFailsToStart()
        {
            AudioFileDataCollect collect = new AudioFileDataCollect();
            Assert.False(collect.Initialise(Path.Combine(Path.GetTempPath(), "missing.wav")));
            collect.Shutdown();

            // A collector that has been shut down no longer listens to the decoder.
            Delegate handlers = (Delegate)typeof(Decode).GetField("OnDataReceived", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            Assert.DoesNotContain(collect, (handlers?.GetInvocationList() ?? new Delegate[0]).Select(h => h.Target));
        }

        [Fact]
        public void LiveCaptureStartsAndStopsWithNoDongle()
        {
            AudioDeviceDataCollect collect = new AudioDeviceDataCollect(true);
            Assert.True(collect.Initialise(new AudioDevice(-1, "Any", "Default Device"), new AudioDevice(-1, "Any", "Default Device")));
            Assert.True(Decode.IsStarted());
            Assert.True(collect.Shutdown());
            Assert.False(Decode.IsStarted());
            Assert.Equal(string.Empty, Dongle.Exists());
        }
    }
}
