using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Dashboard
{
    /// <summary>
    /// Live values for one subsystem, keyed by DataIndex, holding only the latest value per index.
    /// </summary>
    public class Subsystem
    {
        /// <summary>
        /// INotifyPropertyChanged uses this to update the UI
        /// </summary>
        public ObservableCollection<TelemetryValue> TelemetryValues
        {
            // A new copy is made on each read, so a bound view sees current values when the change
            // is raised. Items come in dictionary enumeration order.
            get { return new ObservableCollection<TelemetryValue>(telemetryValues.Values); }
        }

        /// <summary>
        /// Backing store for subsystem telemetry.
        /// </summary>
        private Dictionary<Telemetry.DataIndex, TelemetryValue> telemetryValues = new Dictionary<Telemetry.DataIndex, TelemetryValue>();

        /// <summary>
        /// Internal subsystem id
        /// </summary>
        public Telemetry.SubsystemIndex id { get; private set; }
        /// <summary>
        /// Name of the subsystem as displayed in the UI
        /// </summary>
        public string description { get; private set; }
        /// <summary>
        /// UI sort order
        /// </summary>
        public int order { get; private set; }

        public Subsystem(Telemetry.SubsystemIndex id, string description, int order)
        {
            this.id = id;
            this.description = description;
            this.order = order;

        }

        /// <summary>
        /// Add a value to the collection. This is normally the latest value extracted from the 
        /// current packet.
        /// </summary>
        public void Add(TelemetryValue tv)
        {
            // Replaces any earlier value for the same index instead of adding a duplicate.
            telemetryValues[tv.dataIndex] = tv;
        }
    }
}
