namespace Dashboard
{
    /// <summary>
    /// Contains an instance of the user layout manager with the currently active packet.
    /// </summary>
    public class Realtime
    {
        #region instance members

        private LayoutBase layout;
        private PacketDataStore packets;

        #endregion instance members

        #region constructors

        /// <summary>
        /// Keeps references only. CurrentPacket reads through to the store on every access, so it
        /// is always the latest packet.
        /// </summary>
        public Realtime(PacketDataStore packets, LayoutBase layout)
        {
            this.packets = packets;
            this.layout = layout;
        }

        #endregion constructors

        #region public properties
        /// <summary>
        /// Gets the layout manager for this real-time telemetry view.
        /// </summary>
        public LayoutBase Layout { get { return layout; } }

        /// <summary>
        /// Gets the latest packet in the telemetry datastore.
        /// </summary>
        public Packet CurrentPacket { get { return packets.CurrentPacket; } }

        #endregion public properties

    }
}
