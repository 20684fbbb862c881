/*
 * Groups layout telemetry items under one subsystem and copies each added item into the owning
 * layout's map, so both hold the same object. AddTelemetryItem returns the subsystem itself so
 * that registrations chain.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Dashboard
{
    public class LayoutSubsystem
    {
        public ObservableCollection<LayoutTelemetryItem> TelemetryItems
        {
            // Builds a new collection on every get, so a binding sees a snapshot; items added
            // later do not appear in a collection already handed out.
            get { return new ObservableCollection<LayoutTelemetryItem>(telemetryItems.Values); }
        }

        private Dictionary<Telemetry.DataIndex, LayoutTelemetryItem> telemetryItems = new Dictionary<Telemetry.DataIndex, LayoutTelemetryItem>();

        public Telemetry.SubsystemIndex id { get; private set; }
        public string description { get; private set; }
        public int order { get; private set; }
        private LayoutBase parent;

        public LayoutSubsystem(Telemetry.SubsystemIndex id, string description, int order, LayoutBase parent)
        {
            this.parent = parent;
            this.id = id;
            this.description = description;
            this.order = order;
        }

        public LayoutSubsystem AddTelemetryItem(LayoutTelemetryItem tv)
        {
            parent.AddTelemetryItem(tv);
            telemetryItems[tv.dataIndex] = tv; 
            return this;
        }
    }
}
