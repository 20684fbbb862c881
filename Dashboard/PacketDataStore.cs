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

        /// <summary>
        /// The packet takes the readings it lacks from the packet that was current before it, so
        /// that the latest packet holds both the RT1 and the RT2 block.
        /// </summary>
        internal void Add(Packet packet)
        {
            lock (packets)
            {
                if (packets.Count > 0)
                    packet.AddMissingTelemetry(packets[0]);
                packets.Insert(0, packet);
            }
        }

        internal void Clear()
        {
            lock (packets)
                packets.Clear();
        }
    }
}
