// Stand-in for the GoogleAnalytics.MeasurementProtocol client library, which no registry serves:
// the tracker queues measurements and sends nothing, so Track() reports that nothing was sent.
using System.Collections.Generic;
using GoogleAnalytics.MeasurementProtocol.Measurements;

namespace GoogleAnalytics.MeasurementProtocol
{
    public class Tracker
    {
        private readonly List<IMeasurement> queue = new List<IMeasurement>();

        public Tracker(GeneralMeasurements generalMeasurements)
        {
            this.GeneralMeasurements = generalMeasurements;
        }

        public GeneralMeasurements GeneralMeasurements { get; }

        public bool AddMeasurement(IMeasurement measurement)
        {
            if (measurement == null)
            {
                return false;
            }

            this.queue.Add(measurement);
            return true;
        }

        public bool Track()
        {
            this.queue.Clear();
            return false;
        }
    }
}
