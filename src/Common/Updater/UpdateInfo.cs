/*
 * XML shape of the update reply: the latest release's version string and the what's new text.
 */
using System.Xml.Serialization;

namespace Common.Updater
{
    [XmlRoot("UpdateInfo")]
    public class UpdateInfo
    {
        public ReleaseInfo LatestRelease { get; set; }

        public string WhatsNew { get; set; }
    }

    public class ReleaseInfo
    {
        public string Version { get; set; }
    }
}
