/*
 * Drives DashboardViewModel end to end. Frames are written into session files and played back
 * through LoadSessionFromDisk. The tests then check the packet, fitter, whole-orbit and real-time
 * stores, the counters and the status texts. Each test gets a fresh view model and temporary
 * directory from the constructor. Dispose shuts the view model down, turns off the network and
 * update settings that tests switch on, and deletes the directory. Play waits for DecodeCount to
 * reach the stored packet count plus the new frames, so it returns only after playback has
 * finished.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Dashboard.Properties;
using Xunit;

namespace Dashboard.Tests
{
    public class ViewModelTests : IDisposable
    {
        private readonly DashboardViewModel vm;
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public ViewModelTests()
        {
            Directory.CreateDirectory(dir);
            // Set before the managers' threads start reading the settings.
            Settings.Default.RecPlaybackSpeed = 10;
            vm = new DashboardViewModel();
        }

        public void Dispose()
        {
            vm.Shutdown();
            // Reset so the streaming and update settings a test turned on do not carry into the
            // next test.
            Settings.Default.WarehouseStreamData = false;
            Settings.Default.ESEOScienceStream = false;
            Settings.Default.UpdateCheckUrl = "";
            Directory.Delete(dir, true);
        }

        private string SessionFile(params byte[][] frames)
        {
            string file = Path.Combine(dir, Guid.NewGuid() + ".bin");
            File.WriteAllBytes(file, frames.SelectMany(f => f).ToArray());
            return file;
        }

        private void Play(params byte[][] frames)
        {
            int expected = vm.PacketStore.Packets.Count + frames.Length;
            Assert.True(vm.LoadSessionFromDisk(SessionFile(frames)));
            // Wait.Until polls every 10 ms for up to five seconds, and a false result fails the
            // test instead of hanging it.
            Assert.True(Wait.Until(() => vm.DecodeCount == expected));
        }

        private static byte[] WholeOrbitFrame()
        {
            byte[] payload = new byte[200];
            // Each of the five 40-byte slices gets its last byte set to 20 + i. The session test
            // reads these back as sample ids 20 to 24.
            for (int i = 0; i < 5; i++)
                payload[40 * i + 39] = (byte)(20 + i);
            return FrameWriter.WithPayload(1, payload);
        }

        [Fact]
        public void SessionFillsTheStoresAndSavesBackTheSameFrames()
        {
            byte[] debug = FrameWriter.WithPayload(12, new byte[] { 255, 0, 7, 3 });
            byte[] fit = FrameWriter.WithPayload(18, Encoding.ASCII.GetBytes("Hello"));
            byte[] wholeOrbit = WholeOrbitFrame();
            string session = SessionFile(debug, fit, wholeOrbit);

            Assert.True(vm.LoadSessionFromDisk(session));
            Assert.True(Wait.Until(() => vm.PacketStore.Packets.Count == 3));

            // The whole-orbit frame was played last, so it is the current real-time packet.
            // FirstPacket is the debug frame played first.
            Assert.Equal(1, vm.Realtime.CurrentPacket.FrameId);
            Assert.Equal(12, vm.PacketStore.FirstPacket.FrameId);
            Assert.StartsWith("Hello", vm.FitterStore.Packets.Single().Message);
            // Debug frame id 12 carries payload bytes 255, 0, 7, 3. The third byte reads as the
            // rejected DTMF tone count and the fourth as deploy count 0.
            Assert.Equal(7, vm.FitterDebug.DtmfRejectedToneCount.AsInt);
            Assert.Equal(3, vm.FitterDebug.DeployCount0.AsInt);
            Assert.Equal(new uint[] { 20, 21, 22, 23, 24 }, vm.PacketStoreWO.Samples.Select(s => s.Id));
            // Samples are one minute apart, so the first is four minutes before the fifth.
            Assert.Equal(vm.PacketStoreWO.Samples[4].CollectTime.AddMinutes(-4), vm.PacketStoreWO.Samples[0].CollectTime);

            string saved = Path.Combine(dir, "saved.bin");
            vm.WriteSessionToDisk(saved);
            // Saving writes back exactly the bytes that were loaded, in the same order.
            Assert.Equal(File.ReadAllBytes(session), File.ReadAllBytes(saved));
        }

        [Fact]
        public void MissingSessionIsReported()
        {
            // A missing file returns false and puts the error in the status text instead of
            // throwing.
            Assert.False(vm.LoadSessionFromDisk(Path.Combine(dir, "missing.bin")));
            Assert.StartsWith("Unable to open session", vm.StatusText);
        }

        [Fact]
        public void RecordingHoldsTheFramesThatArrivedWhileItWasOpen()
        {
            byte[] first = FrameWriter.WithHeader(1, 1).Frame, second = FrameWriter.WithHeader(1, 2).Frame;
            // Play waits for each batch to finish, so the frame before StartWritingToDisk and the
            // one after StopWritingToDisk fall outside the recording.
            Play(FrameWriter.WithHeader(1, 0).Frame);
            string recording = Path.Combine(dir, "capture.bin");
            vm.StartWritingToDisk(recording);
            Play(first, second);
            vm.StopWritingToDisk();
            Play(FrameWriter.WithHeader(1, 3).Frame);

            Assert.Equal(first.Concat(second), File.ReadAllBytes(recording));
        }

        [Fact]
        public void CountersCountSkippedFrameIdsAndClear()
        {
            // Going from 22 to 23 leaves no gap, and 23 wraps to 0 without one. Going from 0 to 4
            // skips 1, 2 and 3, so three frames count as missed.
            Play(FrameWriter.WithHeader(1, 22).Frame, FrameWriter.WithHeader(1, 23).Frame,
                FrameWriter.WithHeader(1, 0).Frame, FrameWriter.WithHeader(1, 4).Frame);

            Assert.Equal(4, vm.DecodeCount);
            Assert.Equal(3, vm.MissedCount);
            vm.ClearMissedCounter();
            vm.ClearDecodeCounter();
            Assert.Equal(0, vm.MissedCount);
            Assert.Equal(0, vm.DecodeCount);
        }

        [Fact]
        public void CaptureFromWavFileSoundcardAndDongle()
        {
            byte[] frame = FrameWriter.WithHeader(1, 7).Frame;
            // The WAV carries the frame as audio, and the decoded Raw must equal the written
            // bytes.
            string wav = AudioTests.WriteWav(frame);
            Assert.True(vm.StartAudioFileCapture(wav));
            Assert.True(Wait.Until(() => vm.DecodeCount == 1));
            Assert.Equal(frame, vm.Realtime.CurrentPacket.Raw);
            vm.StopCapture();
            File.Delete(wav);

            // Device -1 is passed to both the soundcard and dongle capture paths. The test checks
            // only that each starts, and that stopping leaves the audio decoder not started.
            AudioDevice device = new AudioDevice(-1, "Any", "Default Device");
            Assert.Equal("", vm.DongleDetected);
            Assert.True(vm.StartCapture(device, device));
            vm.StopCapture();
            Assert.True(vm.StartDongleCapture(device, device));
            vm.StopDongleCapture();
            Assert.False(AudioLib.Decode.IsStarted());
        }

        [Fact]
        public void RandomDataArrivesUntilStopped()
        {
            vm.StartRandomData();
            Assert.True(Wait.Until(() => vm.DecodeCount >= 3));
            vm.StopRandomData();
            int count = vm.DecodeCount;
            // If the generator were still running, the count would change during this pause.
            Thread.Sleep(100);
            Assert.Equal(count, vm.DecodeCount);
            Assert.All(vm.PacketStore.Packets, p => Assert.Equal(256, p.Raw.Length));
        }

        [Fact]
        public void CurrentPacketHoldsBothRealTimeBlocks()
        {
            // Frame 0 carries RT1 and frame 1 carries RT2, and the current packet keeps both
            // blocks. Fields common to both frames come from the later one: DC-DC voltage raw 50
            // reads 5.0, and the frame id is 1.
            byte[] rt1 = FrameWriter.WithHeader(1, 0).Put(100, 8).At(227).Put(0x1234, 16).Frame;
            byte[] rt2 = FrameWriter.WithHeader(1, 1).Put(50, 8).At(227).Float(-2.25f).Frame;
            Play(rt1, rt2);

            Telemetry current = vm.Realtime.CurrentPacket.Telemetry;
            Assert.Equal(0x1234, current.Get(Telemetry.DataIndex.Rt1Panel1Voltage).AsDouble);
            Assert.Equal(-2.25, current.Get(Telemetry.DataIndex.Rt2AcsPosX).AsDouble);
            Assert.Equal(5.0, current.Get(Telemetry.DataIndex.EpsDctoDcVoltage).AsDouble, 6);
            Assert.Equal(1, current.Get(Telemetry.DataIndex.FrameId).AsInt);
        }

        [Fact]
        public void ClearDataEmptiesTheStores()
        {
            Play(FrameWriter.WithPayload(0, Encoding.ASCII.GetBytes("Hi")), WholeOrbitFrame());
            vm.ClearData();

            Assert.Empty(vm.PacketStore.Packets);
            Assert.Empty(vm.PacketStoreWO.Samples);
            Assert.Empty(vm.FitterStore.Packets);
            Assert.Null(vm.Realtime.CurrentPacket);
        }

        private static int FreePort()
        {
            // Port 0 makes the system pick a free port. The listener is stopped so the test's own
            // listener can take that port.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        [Fact]
        public void WarehouseUploadsEachFrameAndRetriesARefusedPost()
        {
            // An earlier test's warehouse thread ends its last pass within half a second.
            Thread.Sleep(600);
            Assert.StartsWith("Warehouse: Disabled", vm.UploadsText);
            Settings.Default.WarehouseStreamData = true;
            // Turning streaming on before this test sets the address, site id and auth code shows
            // Bad settings rather than Disabled.
            Assert.StartsWith("Warehouse: Bad settings", vm.UploadsText);

            int port = FreePort();
            Settings.Default.MELROTRAWarehouseUrl = "http://127.0.0.1:" + port;
            Settings.Default.WarehouseSiteId = "site7";
            Settings.Default.WarehouseAuthCode = "secret";
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                byte[] frame = FrameWriter.WithHeader(1, 3).Frame;
                Play(frame);

                // The first POST is answered with status 500, so the frame stays queued and shows
                // as one waiting. The retry is allowed up to 15 seconds to arrive.
                HttpListenerContext refused = listener.GetContext();
                new StreamReader(refused.Request.InputStream).ReadToEnd();
                refused.Response.StatusCode = 500;
                refused.Response.ContentLength64 = 0;
                refused.Response.Close();
                Assert.True(Wait.Until(() => vm.UploadsText.StartsWith("Warehouse: Error, 1 waiting"), 15000), vm.UploadsText);

                HttpListenerContext accepted = listener.GetContext();
                string body = new StreamReader(accepted.Request.InputStream).ReadToEnd();
                accepted.Response.ContentLength64 = 0;
                accepted.Response.Close();

                // The body is data= followed by each byte as two uppercase hex digits and a space.
                // The digest query value is the lowercase MD5 of that hex text, a colon and the
                // auth code.
                string hex = string.Concat(frame.Select(b => b.ToString("X2") + " "));
                string digest = string.Concat(MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(hex + ":secret")).Select(b => b.ToString("x2")));
                Assert.Equal("POST", accepted.Request.HttpMethod);
                // The site id is carried in the path, not the body.
                Assert.Equal("/api/data/hex/site7/", accepted.Request.Url.AbsolutePath);
                Assert.Equal(digest, accepted.Request.QueryString["digest"]);
                Assert.Equal("data=" + hex, body);
                // After the accepted retry the queue is empty and one frame counts as sent.
                Assert.True(Wait.Until(() => vm.UploadsText == "Warehouse: OK, 0 waiting, 1 sent"));
                Assert.True(vm.CanUploadToWarehouse());
            }
        }

        [Fact]
        public void ScienceStreamSendsEachFrameAsOneDatagram()
        {
            using (UdpClient receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                // The five-second timeout makes Receive throw and fail the test rather than block
                // if a datagram never comes.
                receiver.Client.ReceiveTimeout = 5000;
                Settings.Default.ESEOScienceAddress = "127.0.0.1";
                Settings.Default.ESEOSciencePort = ((IPEndPoint)receiver.Client.LocalEndPoint).Port.ToString();
                Settings.Default.ESEOScienceStream = true;
                byte[] first = FrameWriter.WithHeader(1, 5).Frame, second = FrameWriter.WithHeader(1, 6).Frame;
                Play(first, second);

                IPEndPoint from = null;
                // Each 256-byte frame arrives as one datagram, in playback order.
                Assert.Equal(first, receiver.Receive(ref from));
                Assert.Equal(second, receiver.Receive(ref from));
                Assert.True(Wait.Until(() => vm.ESEOStreamText == "ESEO stream: OK, 0 waiting, 2 sent"));

                // A packet that is not a whole frame does not hold back the frames behind it.
                PayloadStreamManager stream = new PayloadStreamManager(null);
                stream.SendPacket(new Packet(new byte[100], 0, 0, DateTime.UtcNow));
                stream.SendPacket(new Packet(first, 0, 0, DateTime.UtcNow));
                Assert.Equal(first, receiver.Receive(ref from));
                // This manager was made here, outside the view model, so Dispose does not stop it
                // and it is stopped explicitly.
                stream.StopThreadedSubmit();
            }
        }

        [Fact]
        public void UpdateCheckComparesTheServedVersion()
        {
            vm.CheckForUpdate();
            // With no update address set, the check reports that straight away.
            Assert.Equal("No update address is set", vm.StatusText);

            int port = FreePort();
            Settings.Default.UpdateCheckUrl = "http://127.0.0.1:" + port + "/version";
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                foreach (string served in new[] { "99.1", "0.9" })
                {
                    // One request is served per pass on a pool thread, since CheckForUpdate waits
                    // for the answer before setting StatusText.
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        HttpListenerContext context = listener.GetContext();
                        byte[] text = Encoding.ASCII.GetBytes(served + "\n");
                        context.Response.OutputStream.Write(text, 0, text.Length);
                        context.Response.Close();
                    });
                    vm.CheckForUpdate();
                    // 99.1 counts as newer than this build and 0.9 does not. The newline served
                    // after the version does not appear in the message.
                    Assert.Equal(served == "99.1" ? "Version 99.1 is available" : "This is the newest version", vm.StatusText);
                }
            }
        }
    }
}
