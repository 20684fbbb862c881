/*
 * Queues packets and uploads them from a background thread to a warehouse web endpoint, sending
 * one POST per packet with an MD5 digest of the packet hex and the configured auth code. Callers
 * add packets with SendPacket. About every ten seconds the worker sends packets from the head of
 * the queue, removing each only after an OK response and ending the pass at the first failure, so
 * queue order is kept. SubmitOK and the count properties read state the worker updates, and
 * StopThreadedSubmit ends the loop within about half a second.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

namespace Dashboard
{
    public class WarehouseManager
    {
        private bool submitok = false;
        private bool submitattempted = false;
        private int totalsubmitcount = 0;
        private Thread warehousethread;
        private bool submitrunning = false;
        /// <summary>
        /// Wrapped as synchronized because SendPacket adds from caller threads while the worker
        /// reads and removes index 0.
        /// </summary>
        private ArrayList packetstore = ArrayList.Synchronized(new ArrayList());
        private DashboardViewModel parentdashboard;

        public WarehouseManager(DashboardViewModel parent)
        {
            try
            {
                this.parentdashboard = parent;

                // Set before the thread starts, so a stop that comes first is not overwritten.
                this.submitrunning = true;
                warehousethread = new Thread(new ThreadStart(ThreadedSubmit));
                warehousethread.Start();
            }
            catch (Exception)
            {
            }
        }

        private void ThreadedSubmit()
        {
            while (this.submitrunning)
            {
                // Twenty sleeps of 500 ms give a ten-second wait between passes, and a stop is
                // seen within one step.
                for (int i = 0; i < 20 && submitrunning; i++)
                {
                    Thread.Sleep(500);
                } // keep the sleeps in steps (not one long sleep) to allow this to shut down properly


                // Taking the count first bounds the pass, so packets added during the pass wait
                // for the next one.
                int StoreSubmitCount = this.packetstore.Count;
                if (Properties.Settings.Default.WarehouseStreamData && this.SettingsValid && StoreSubmitCount > 0)
                {
                    int loopcount = 0;
                    // For example, with 3 queued and the third failing, two are removed and the
                    // third stays at the head for the next pass. If the first fails, the pass
                    // makes only that one attempt.
                    do
                    {
                        this.submitok = SubmitPacket((Packet)packetstore[0]);
                        this.submitattempted = true;

                        if (this.submitok)
                        {
                            this.packetstore.RemoveAt(0);
                            this.totalsubmitcount++;

                            if (this.parentdashboard != null)
                            {
                                this.parentdashboard.NotifyPropertyChanged("UploadsText");
                            }
                        }

                    } while (++loopcount < StoreSubmitCount && this.submitok);
                }

                // Refreshes after every pass, including failed or empty ones, so the UI picks up
                // status changes.
                if (this.parentdashboard != null)
                {
                    this.parentdashboard.NotifyPropertyChanged("UploadsText");
                }
            }
        }

        public int SubmitWaitingCount { get { return this.packetstore.Count; } }
        public int TotalSubmitCount { get { return this.totalsubmitcount; } }

        /// <summary>
        /// Checks run in order, so a disabled or misconfigured state is reported before the outcome
        /// of the last upload.
        /// </summary>
        public string SubmitOK
        {
            get
            {
                if (!Properties.Settings.Default.WarehouseStreamData)
                    return "Disabled";
                if (!this.SettingsValid)
                    return "Bad settings";
                if (!this.submitattempted)
                    return "Ready";
                if (this.submitok)
                    return "OK";
                if (!this.submitrunning)
                    return "Not running";
                return "Error";
            }
        }

        public void StopThreadedSubmit()
        {
            this.submitrunning = false;
        }

        public void SendPacket(Packet packet)
        {
            this.packetstore.Add(packet);
        }

        /// <summary>
        /// Any exception, including a failed connection or a response that GetResponse raises as an
        /// error, returns false, which leaves the packet queued.
        /// </summary>
        public bool SubmitPacket(Packet packet)
        {
            string HexString = packet.AsHex;
            string HexIntegrityCheck = Properties.Settings.Default.WarehouseAuthCode.Trim();

            byte[] HashedHex = this.CalculateDigest(HexString, HexIntegrityCheck);

            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < HashedHex.Length; i++)
            {
                builder.Append(HashedHex[i].ToString("x2"));
            }

            string digest = builder.ToString();
            // The site id goes in the path and the hex digest goes in the query string, while the
            // packet hex goes in the form body.
            string url = Properties.Settings.Default.MELROTRAWarehouseUrl.Trim()+ "/api/data/hex/" +Properties.Settings.Default.WarehouseSiteId.Trim()+"/" +"?digest=" + digest;
            string data = "data=" + HexString;

            try
            {
                HttpWebRequest HttpWRequest = (HttpWebRequest)WebRequest.Create(url);
                HttpWRequest.Method = "POST";

                UTF8Encoding encoding = new UTF8Encoding();
                // ContentLength is the UTF-8 byte count of the body, which matches the bytes
                // written below.
                HttpWRequest.ContentLength = encoding.GetByteCount(data);
                HttpWRequest.ContentType = "application/x-www-form-urlencoded";

                using (Stream sOut = HttpWRequest.GetRequestStream())
                {
                    sOut.Write(encoding.GetBytes(data), 0, encoding.GetByteCount(data));
                }

                using (HttpWebResponse response = (HttpWebResponse)HttpWRequest.GetResponse())
                {
                    return response.StatusCode.Equals(HttpStatusCode.OK);
                }
            }
            catch (Exception )
            {
                return false;
            }
        }

        private byte[] CalculateDigest(string HexString, string AuthCode)
        {
            MD5CryptoServiceProvider md5hasher = new MD5CryptoServiceProvider();
            // The hash input is the ASCII text "hex:authcode", so the receiving side must join the
            // same two values with a colon to check the digest.
            return md5hasher.ComputeHash(System.Text.Encoding.ASCII.GetBytes(HexString+":"+AuthCode));
        }

        public bool SettingsValid
        {
            get
            {
                // All three settings must be non-empty before the worker sends anything.
                return !System.String.IsNullOrEmpty(Properties.Settings.Default.WarehouseAuthCode)
                    && !System.String.IsNullOrEmpty(Properties.Settings.Default.WarehouseSiteId)
                    && !System.String.IsNullOrEmpty(Properties.Settings.Default.MELROTRAWarehouseUrl);
            }
        }
    }
}
