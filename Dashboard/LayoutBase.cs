using System.Collections.Generic;
using System.ComponentModel;

namespace Dashboard
{
    /// <summary>
    /// Instances of this class contain the descriptions of the user-defined telemetry layout.
    /// </summary>
    public class LayoutBase : INotifyPropertyChanged
    {
        /// <summary>
        /// This property is used to notify the UI that some other portion of the 
        /// dashboard (for example the packet decoder) thinks it should be refreshed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public void  NotifyPropertyChanged(string info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        private Dictionary<Telemetry.DataIndex, LayoutTelemetryItem> telemetryItems = new Dictionary<Telemetry.DataIndex, LayoutTelemetryItem>();

        /// <summary>
        /// Assignments to these properties have no effect. The dictionaries are always the ones
        /// filled by AddSubsystem and AddTelemetryItem.
        /// </summary>
        public Dictionary<Telemetry.DataIndex, LayoutTelemetryItem> TelemetryItems
        {
            get { return telemetryItems; }
            set { }
        }

        private Dictionary<Telemetry.SubsystemIndex, LayoutSubsystem> subsystems = new Dictionary<Telemetry.SubsystemIndex, LayoutSubsystem>();
        public Dictionary<Telemetry.SubsystemIndex, LayoutSubsystem> Subsystems
        {
            get { return subsystems; }
            set { }
        }
        /// <summary>
        /// A live view over the subsystems dictionary, so it reflects later additions.
        /// </summary>
        public Dictionary<Telemetry.SubsystemIndex, LayoutSubsystem>.ValueCollection SubsystemsLayout
        {
            get { return subsystems.Values; }
            set { }
        }

        /// <summary>
        /// Combined index across all subsystems. A DataIndex listed under two subsystems keeps only
        /// the later item here.
        /// </summary>
        internal void AddTelemetryItem(LayoutTelemetryItem tv)
        {
            telemetryItems[tv.dataIndex] = tv; 
        }

        /// <summary>
        /// Replacing a subsystem with the same index leaves the earlier subsystem's items in
        /// TelemetryItems.
        /// </summary>
        protected LayoutSubsystem AddSubsystem(Telemetry.SubsystemIndex subsystemIndex, string description, int order)
        {
            LayoutSubsystem ls = new LayoutSubsystem(subsystemIndex, description, order, this);
            subsystems[subsystemIndex] = ls;
            return ls;
        }

    }
}
