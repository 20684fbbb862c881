/*
 * Telemetry value that treats any raw value above zero as success, shown as "OK", and zero or
 * below as "Failed"; Convert.ToInt32 throws if raw cannot be converted.
 */
using System;

using BKSystem.IO;

namespace Dashboard
{
    public class DeviceDataValidTelemetryValue : TelemetryValue
    {
        public DeviceDataValidTelemetryValue(object raw)
            : base( raw )
        {
        }

        public override string AsString
        {
            get { return AsBool ? "OK" : "Failed"; }
        }

        public override bool AsBool
        {
            get { return Convert.ToInt32( raw ) > 0; }
        }
    }
}
