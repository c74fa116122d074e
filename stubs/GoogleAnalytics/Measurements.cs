// Stand-in for the measurement types of the GoogleAnalytics.MeasurementProtocol client library.
namespace GoogleAnalytics.MeasurementProtocol.Measurements
{
    public interface IMeasurement
    {
    }

    public class GeneralMeasurements
    {
        public GeneralMeasurements(string trackingId, string protocolVersion, string clientIdRegistryKey)
        {
            this.TrackingId = trackingId;
            this.ProtocolVersion = protocolVersion;
            this.ClientIdRegistryKey = clientIdRegistryKey;
        }

        public string TrackingId { get; }

        public string ProtocolVersion { get; }

        public string ClientIdRegistryKey { get; }
    }
}
