using System.Collections.ObjectModel;
using System.Linq;

namespace Dashboard
{
    /// <summary>
    /// Every received packet, newest first. Worker threads add to the collection under a lock on
    /// the collection itself.
    /// </summary>
    public class PacketDataStore
    {
        private ObservableCollection<Packet> packets = new ObservableCollection<Packet>();

        public ObservableCollection<Packet> Packets
        {
            get { return packets; }
        }

        /// <summary>
        /// The latest packet, or null before any has arrived.
        /// </summary>
        public Packet CurrentPacket
        {
            get { lock (packets) return packets.FirstOrDefault(); }
        }

        /// <summary>
        /// The oldest packet, or null before any has arrived.
        /// </summary>
        public Packet FirstPacket
        {
            get { lock (packets) return packets.LastOrDefault(); }
        }

        internal void Add(Packet packet)
        {
            lock (packets)
                packets.Insert(0, packet);
        }

        internal void Clear()
        {
            lock (packets)
                packets.Clear();
        }
    }
}
