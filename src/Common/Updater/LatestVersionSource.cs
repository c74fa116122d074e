/*
 * Fetches the update descriptor from the helper URL for "update" and deserializes it as
 * UpdateInfo.
 */
using System;
using System.Net;
using System.Xml.Serialization;
using App.Configuration;
using Common.Core.Logging;

namespace Common.Updater
{
    public class LatestVersionSource
    {
        public UpdateInfo GetLatestVersion()
        {
            try
            {
                using (WebResponse response = WebRequest.Create(AppSettingsService.GetHelperUrl("update")).GetResponse())
                {
                    return (UpdateInfo)new XmlSerializer(typeof(UpdateInfo)).Deserialize(response.GetResponseStream());
                }
            }
            catch (Exception ex)
            {
                // Any failure, whether network or XML, is logged and turned into null, which
                // CheckForUpdates treats as no newer release.
                Logger.Log("The latest version is not known: " + ex.Message);
                return null;
            }
        }
    }
}
