using System;
using System.Linq;
using System.Text;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Markup;

namespace Dashboard {
	#region FitterDataStore
	/// <summary>
	/// Holds the decoded text messages as an observable list for display.
	/// </summary>
	public class FitterDataStore : INotifyPropertyChanged {
		#region Public Events
		public event PropertyChangedEventHandler PropertyChanged;
		#endregion

		#region Public Properties/vars
		public ObservableCollection<Fitter> Packets {
			get {
				return packets;
			}
			set {
			}
		}

		public void NotifyPropertyChanged( String info ) {
			if ( PropertyChanged != null ) {
				PropertyChanged( this, new PropertyChangedEventArgs( info ) );
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Builds one message from the first 200 payload bytes. Frames FM1 to FM4 map to 1 to 4,
		/// and any other frame maps to -1.
		/// </summary>
		internal void Add( Packet packet ) {
			//Grab the bit stream
			BKSystem.IO.BitStream txtStream = ( (PayloadTelemetryValue)packet.Telemetry.Get( Telemetry.DataIndex.Payload ) ).AsBitStream;
			// Rewinds so that reading always starts at the beginning of the payload, whatever
			// earlier readers left.
			txtStream.Position = 0;
			byte[] buffer = new byte[200];

			int fm_num = -1;

			//Need int so we can display on the table (need a little refactoring to make things more flexable)
			switch ( (Telemetry.FrameEnum)packet.FrameId ) {
				case Telemetry.FrameEnum.FM1:
					fm_num = 1;
					break;
				case Telemetry.FrameEnum.FM2:
					fm_num = 2;
					break;
				case Telemetry.FrameEnum.FM3:
					fm_num = 3;
					break;
				case Telemetry.FrameEnum.FM4:
					fm_num = 4;
					break;
				default:
					break;
			}

			//Copy the rest into our buffer
			txtStream.Read( buffer, 0, 200 );

			// Adds are serialised on the collection itself.
			lock ( packets ) {
				Fitter fit = new Fitter( buffer, packet.Telemetry.Get( Telemetry.DataIndex.SequenceNumber ).AsInt, fm_num );
				packets.Add( fit );
			}
			// An empty name tells bindings that every property may have changed.
			NotifyPropertyChanged( string.Empty );
		}
		#endregion

		#region Private Properties/Vars
		private ObservableCollection<Fitter> packets = new ObservableCollection<Fitter>();
		private BKSystem.IO.BitStream payloadStream = new BKSystem.IO.BitStream();
		#endregion

		#region Constructors/Dtors
		public FitterDataStore() {

		}
		#endregion


	}
	#endregion

	#region Fitter
	/// <summary>
	/// One text message, with its language, text direction and estimated receive time.
	/// </summary>
	public class Fitter {
		#region Public Properites/Vars
		public bool IsDebug {
			get {
				return isDebug;
			}
		}

		public string Message {
			get {
				return _message;
			}
		}

		public int SequenceNumber {
			get {
				return sequenceNumber;
			}
			set {

			}
		}

		// Kept as the tag, so that a message can be made where WPF is absent.
		private string _language = "en-GB";
		public XmlLanguage Language {
			get {
				return XmlLanguage.GetLanguage( _language );
			}
		}

		private string _flowDirection = "LeftToRight";
		public string FlowDirection {
			get {
				return _flowDirection;
			}
		}

		public int PacketNumber {
			get {
				return packetNumber;
			}
			set {

			}
		}

		public string PacketName {
			get {
				// An unknown frame has number -1, so it shows as "FM-1".
				return "FM" + packetNumber.ToString();
			}
			set {

			}
		}

		public DateTime ReceiveTime {
			get {
				return receiveTime;
			}
		}
		#endregion

		#region Private Properties/vars
		private int sequenceNumber;
		private int packetNumber;
		private DateTime receiveTime;
		private bool isDebug;
		private string _message;
		#endregion

		#region Constructors/Dtors
		/// <summary>
		/// The receive time is now minus (20 - packetNumber) seconds. FM4 gives 16 seconds earlier,
		/// and -1 gives 21 seconds.
		/// </summary>
		public Fitter( byte[] rawBytes, int sequenceNumber, int packetNumber ) {
			//All fitter Packets are 20 seconds apart, so lets estimate the time we received it.  Not accurate to any actual date/time. Just a convenice
			//Since it is reasonable to assume that each minor packet arrives 20 seconds apart, we can simply subtract 20 seconds from our reception
			//date/time for each time limit.  Not accurate to actual transpired time, just an estimation.
			this.receiveTime = DateTime.UtcNow.Subtract( TimeSpan.FromSeconds( 20 - packetNumber ) );
			this.sequenceNumber = sequenceNumber;
			this.packetNumber = packetNumber;

			//Calculate what the string would look like if its not Unicode
			StringBuilder sb = new StringBuilder();
			// Only printable ASCII (32 to 126) is kept, and every other byte becomes one space.
			// This keeps one character per byte, so character positions match byte positions.
			for ( int i = 0; i < rawBytes.Length; i++ ) {
				if ( rawBytes[i] > 31 && rawBytes[i] < 127 ) {
					sb.AppendFormat( "{0}", System.Text.Encoding.ASCII.GetString( rawBytes, i, 1 ) );
				} else {
					sb.Append( " " );
				}
			}
			//Default if we don't find the language tag
			this._message = sb.ToString();

			//Now to find out if the message contains a Language Identifier (2 chars - space - 2 chars) aka "pl-PL "
			//Convert the first 16 bytes into a string (matching our StringBuilder to ensure valid characters), then split at a space so we have just the identifier in the first element and start of message in second (if there is one)

			string fc = _message.Substring( 0, Math.Min( _message.Length, 16 ) );
			int pos = fc.IndexOf( " " );
			if ( pos > 0 ) {
				int nextPos = pos + 1; //We're going to move past the space
				fc = fc.Substring( 0, pos );
				if ( fc.Contains( "-" ) ) {
					//We have an identifier
					//Find out if it is valid
					try {
						// An unknown name throws CultureNotFoundException. The message then keeps
						// its ASCII form, en-GB and left-to-right.
						CultureInfo ci = CultureInfo.GetCultureInfo( fc );
						//Culture is Valid continue, so we can try to get the codepage
						//First check if its Right-to-Left
						if ( ci.TextInfo.IsRightToLeft ) {
							this._flowDirection = "RightToLeft";
						}
						this._language = ci.IetfLanguageTag;
						//Now the fun part (ci from above contains a valid identifier)
						//get the ansi codepage for this culture and decode our message + identifier with it
						int byteArrayLength = rawBytes.Length - nextPos;
						byte[] msgBuffer = new byte[byteArrayLength];
						Array.Copy( rawBytes, nextPos, msgBuffer, 0, byteArrayLength );
						this._message = System.Text.Encoding.GetEncoding( ci.TextInfo.ANSICodePage ).GetString( msgBuffer );
					} catch ( CultureNotFoundException ) {
						//Not a Valid Language Identifier
						//Shunt It to catch
					}
				}
			}
		}
		#endregion
	}
	#endregion
}
