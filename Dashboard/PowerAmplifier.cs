/*
 * Exposes the power amplifier readings as properties that query the shared Telemetry object on
 * every read, so the values track its current contents rather than a snapshot.
 */
namespace Dashboard
{
    public class PowerAmplifier
    {
        Telemetry _telemetry;

        public TelemetryValue ForwardPower { get { return _telemetry.Get(Telemetry.DataIndex.PaForwardPower); } }
        public TelemetryValue ReversePower { get { return _telemetry.Get(Telemetry.DataIndex.PaReversePower); } }
        public TelemetryValue Temperature { get { return _telemetry.Get(Telemetry.DataIndex.PaTemperature); } }
        public TelemetryValue Current { get { return _telemetry.Get(Telemetry.DataIndex.PaCurrent); } }

        public PowerAmplifier(Telemetry telemetry)
        {
            _telemetry = telemetry;
        }
    }
}
