namespace Dashboard
{
    /// <summary>
    /// A telemetry item definition in the user telemetry layout description.
    /// </summary>
    public class LayoutTelemetryItem
    {
        /// <summary>
        /// order is the item's position within its own subsystem.
        /// </summary>
        public LayoutTelemetryItem(Telemetry.DataIndex dataIndex, string description, string units, int order)
        {
            this.dataIndex = dataIndex;
            this.description = description;
            this.units = units;
            this.order = order;
        }

        public string description { get; private set; }

        /// <summary>
        /// The enum name of dataIndex, not the display description.
        /// </summary>
        public string dataIndexName { get { return dataIndex.ToString(); } }

        public Telemetry.DataIndex dataIndex { get; protected set; }

        public string units { get; private set; }

        public int order { get; private set; }

    }
}
