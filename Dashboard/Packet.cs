/*
 * Wraps one received frame: it keeps the raw bytes and arrival time, decodes them into a Telemetry
 * object, and exposes frame and satellite fields plus hex views for data binding. The constructor
 * and the raw-byte Update decode afresh. For non-empty frames they also append the decoder error
 * count and frequency as extra telemetry values before calling EndLogRow. Update(Packet) copies
 * another packet's state over this one, while AddMissingTelemetry passes the other packet's
 * telemetry with false instead of true. Each Update raises PropertyChanged with an empty name,
 * which WPF bindings take as every property having changed.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Timers;
using System.Windows.Controls;

namespace Dashboard
{
    /// <summary>
    /// Converts received frame data into telemetry data held by a class.
    /// </summary>
    public class Packet : INotifyPropertyChanged
    {
        // The telemetry decoded from this frame
        private Telemetry telemetry;

        // The packet as it is received by this station
        private byte[] raw;

        // What type of frame are we dealing with?
        private int frameId;

        // When did this packet arrive?
        private DateTime receiveTime;

        #region Constructors

        public Packet(byte[] raw, float frequency, int errorCount, DateTime receiveTime)
        {
            this.Update(raw, frequency, errorCount, receiveTime);
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Update all the data in this packet from another one that was added previously with Update(byte[] raw, ...)
        /// </summary>
        public void Update(Packet updatePacket)
        {
            // The existing Telemetry object is kept and updated from the other packet's, while
            // receive time, frame id and raw bytes are replaced outright.
            telemetry.Update(updatePacket.Telemetry, true);
            receiveTime = updatePacket.ReceiveTime;
            frameId = updatePacket.FrameId;
            raw = updatePacket.Raw;
            NotifyPropertyChanged(String.Empty);
        }

        public void AddMissingTelemetry(Packet srcPacket)
        {
            telemetry.Update(srcPacket.telemetry, false);
        }


        /// <summary>
        /// Update the data in this package from previously received raw data
        /// </summary>
        public void Update(byte[] raw, float frequency, int errorCount, DateTime recieveTime)
        {
            this.raw = raw;
            receiveTime = recieveTime;

            // Each call builds a new Telemetry from the bytes, so values added by earlier calls or
            // by AddMissingTelemetry are discarded.
            telemetry = new Telemetry(raw);
            frameId = telemetry.FrameId;
            
            // An empty frame gets no decoder values and no EndLogRow call.
            if (raw.Length > 0)
            {
                //need to add these to our internal telemetry list
                telemetry.Add(new RawTelemetryValue(errorCount, Telemetry.DataIndex.DecodeErrorCount));
                // Convert.ToInt32 rounds the frequency half to even, so 145.5 becomes 146 and
                // 144.5 becomes 144.
                telemetry.Add(new RawTelemetryValue(Convert.ToInt32(frequency), Telemetry.DataIndex.DecodeFrequency));
                telemetry.EndLogRow();
            }

            NotifyPropertyChanged(String.Empty);
        }

        #endregion

        #region Properties
        /// <summary>
        /// FrameName and SatelliteName read the decoded telemetry each time, whereas FrameId
        /// returns the value cached during Update.
        /// </summary>
        public string FrameName
        {
            get { return telemetry.Get(Telemetry.DataIndex.FrameId).AsString; }
        }
        public string SatelliteName
        {
            get { return telemetry.Get(Telemetry.DataIndex.SatelliteId).AsString; }
        }
        public int SatelliteId
        {
            get { return telemetry.Get(Telemetry.DataIndex.SatelliteId).AsInt; }
        }

        public DateTime ReceiveTime
        {
            get { return receiveTime; }
        }
        
        public int FrameId
        {
            get { return frameId; }
        }

        public bool IsWholeOrbit
        {
            get { return this.Telemetry.IsWholeOrbit; }
        }

        public bool IsHighRes
        {
            get { return this.Telemetry.IsHighRes; }
        }

        public bool IsFitter
        {
            get { return this.Telemetry.IsFitter; }
        }

        public bool IsDebugFitter
        {
            get { return this.Telemetry.IsDebugFitter; }
        }

        public byte[] Raw
        {
            get { return raw; }
        }

        public Telemetry Telemetry
        {
            get { return telemetry; }
        }

        /// <summary>
        /// Builds one line per 16 bytes: a hex offset, sixteen hex bytes with three spaces of
        /// padding for each position past the end, then the printable characters. For example, a
        /// 20-byte frame gives lines starting "00:" and "10:", and the second line holds four bytes
        /// followed by 36 spaces.
        /// </summary>
        public string HexDump
        {
            get
            {
                System.Text.StringBuilder str = new System.Text.StringBuilder();
                for (int i = 0; i < raw.Length; i += 16)
                {
                    str.AppendFormat("{0:X2}: ", i);
                    for (int j = 0; j < 16; j++)
                    {
                        if (i + j < raw.Length)
                            str.AppendFormat("{0:X2} ", raw[i + j]);
                        else
                            str.Append("   ");
                    }

                    // print out the values again as characters

                    for (int j = 0; j < 16 && i + j < raw.Length; j++)
                    {
                        // Only bytes 32 through 126 print as themselves; every other byte shows as
                        // a dot.
                        if (raw[i + j] > 31 && raw[i + j] < 127)
                        {
                            str.AppendFormat("{0}", Encoding.ASCII.GetString(raw, i + j, 1));
                        }
                        else
                        {
                            str.Append(".");
                        }
                    }

                    // Line breaks are always CRLF, whatever the platform.
                    str.Append("\r\n");
                }

                return str.ToString();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        /// <summary>
        /// This class only stores the flag; nothing in it reads the value.
        /// </summary>
        private bool _isArchived;

        public bool IsArchived
        {
            get { return this._isArchived; }
            set { this._isArchived = value; }
        }

        /// <summary>
        /// Produces one line with each byte as two hex digits plus a space, so the result ends in a
        /// trailing space; an empty frame gives an empty string.
        /// </summary>
        public string AsHex
        {
            get
            {
                System.Text.StringBuilder str = new System.Text.StringBuilder();

                for (int j = 0; j < raw.Length; j++)
                {
                    str.AppendFormat("{0:X2} ", raw[j]);
                }

                return str.ToString();
            }
        }
    }
}
