using System;
using System.Collections;
using System.Threading;
using System.Net.Sockets;


namespace Dashboard
{
    /// <summary>
    /// Used to submit packets to the ESEO Science Subsystem data collection service using UDP protocol.
    /// </summary>
    public class PayloadStreamManager
    {

        // used to manage communications to the ESEO ground station for forwarding of science data

        private bool submitok = false;
        private bool submitattempted = false;
        private int totalsubmitcount = 0;
        private Thread workerThread = null;
        /// <summary>
        /// AutoReset wakes the worker once per Set. Several SendPacket calls before it wakes
        /// collapse into one wake, which is enough because each pass drains the queue.
        /// </summary>
        private System.Threading.EventWaitHandle dataReady = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset);
        private bool submitrunning = false;

        /// <summary>
        /// Synchronized because SendPacket adds from the caller's thread while the worker removes.
        /// </summary>
        private ArrayList packetstore = System.Collections.ArrayList.Synchronized(new System.Collections.ArrayList());

        // used to update text on screen
        private DashboardViewModel parentdashboard = null;

        public PayloadStreamManager(DashboardViewModel parent)
        {
            try
            {
                parentdashboard = parent;
                // The worker starts with the object and runs until StopThreadedSubmit. The flag is
                // set before it starts, so a stop that comes first is not overwritten.
                submitrunning = true;
                workerThread = new Thread(ThreadedSubmit);
                workerThread.Start();
            }
            catch (Exception)
            {
            }
        }

        private void ThreadedSubmit()
        {
            // threaded version of SubmitPayloadPacket()

            while (submitrunning)
            {
                // Takes a snapshot of the count. Packets added during a drain wait for the next
                // pass.
                int count = packetstore.Count;
                // Settings are read on every pass, so toggling the stream takes effect without a
                // restart.
                if (Dashboard.Properties.Settings.Default.ESEOScienceStream && SettingsValid && count > 0) // test here in case someone switches SF while loop is running
                {
                    // submit all unsubmitted packets
                    int subcount = 0;
                    // Sends from the head of the queue and stops at the first failure. The failed
                    // packet stays first, so order is kept and the send is retried on the next
                    // pass.
                    do
                    {
                        submitok = SubmitPacket((Packet)packetstore[0]);
                        submitattempted = true;
                        if (submitok)
                        {
                            packetstore.RemoveAt(0);
                            totalsubmitcount++;
                            if (parentdashboard != null) parentdashboard.NotifyPropertyChanged("ESEOStreamText"); // this updates number of waiting packets
                        }
                        subcount++;
                    }
                    while ((subcount < count) && submitok);
                }

                // every thirty seconds try to submit
                if( parentdashboard != null) parentdashboard.NotifyPropertyChanged("ESEOStreamText"); // this updates OK/Bad indicator

                // Wakes early on SendPacket or StopThreadedSubmit, otherwise after 30000 ms (30
                // s).
                dataReady.WaitOne(30000);       // wait for packets or default timeout
            }
        }

        public int SubmitWaitingCount { get { return packetstore.Count; } }

        public int TotalSubmitCount { get { return totalsubmitcount; } }

        /// <summary>
        /// The UI uses this to indicate submit state
        /// </summary>
        public string SubmitOK
        {
            get
            {
                // Check order matters: Disabled and Bad settings override everything, and Ready
                // shows until the first attempt.
                if( !Dashboard.Properties.Settings.Default.ESEOScienceStream)
                    return "Disabled";
                else if (!SettingsValid)
                    return "Bad settings";
                else if( !submitattempted )
                    return "Ready";
                else if( submitok )
                    return "OK";
                else if( !submitrunning )
                    return "Not running";
                else
                    return "Error";
            }
        }

        public void StopThreadedSubmit()
        {
            // Set wakes the worker out of its wait so it can see the cleared flag. A send already
            // in progress completes first.
            submitrunning = false;
            dataReady.Set();
            // it should stop eventually
        }
        
        /// <summary>
        /// Add packet to the list of packets to be submitted
        /// </summary>
        public void SendPacket(Packet packet)
        {
            // Only 256-byte frames can be sent, so no other packet is queued to stay at its head
            // and hold back the packets behind it.
            if (packet == null || packet.Raw == null || packet.Raw.Length != 256)
                return;
            packetstore.Add(packet);
            dataReady.Set();
        }

        /// <summary>
        /// Submit to ESEO Ground Station using UDP
        /// This version sends raw kEb bytes, no bitstuffing.
        /// </summary>
        public bool SubmitPacket(Packet packet)
        {
            if( packet == null )
                return false;

            byte[] bytes = packet.Raw;
            // Only 256-byte frames are sent; anything else counts as a failure.
            if( bytes == null || bytes.Length != 256 )
                return false;

            try
            {
                // A new UdpClient is made for each packet, so address and port changes apply
                // immediately. A non-numeric port throws in Int32.Parse and ends up as false.
                using (UdpClient udpClient = new UdpClient(Dashboard.Properties.Settings.Default.ESEOScienceAddress, Int32.Parse(Dashboard.Properties.Settings.Default.ESEOSciencePort)))
                {
                    int count = udpClient.Send(bytes, bytes.Length);
                    // A partial send is treated as a failure.
                    if (count != bytes.Length)
                        return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks only that an address is present and that the port parses as an integer. It does
        /// not check the port range or whether the host can be reached.
        /// </summary>
        public bool SettingsValid
        {
            get
            {
                if (String.IsNullOrEmpty(Dashboard.Properties.Settings.Default.ESEOScienceAddress))
                    return false;
                
                if( !Int32.TryParse( Dashboard.Properties.Settings.Default.ESEOSciencePort, out _ ) )
                    return false;

                return true;
            }
        }


    }
}
