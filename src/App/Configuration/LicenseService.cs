/*
 * Talks to the activation endpoint and keeps the last license received in memory, shared through
 * one lazily created instance. ActivateKey posts a key to the server. When the reply is a license
 * other than None, it stores it, saves the key in app settings, raises LicenseChanged and then
 * calls the callback. Otherwise it raises ActivationMessageReceived with the server's text or a
 * connection hint. GetLicenseInfo reuses the saved key to request the license again or to return
 * the cached one.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using System.Xml.Serialization;
using Common.Core;
using Common.Core.Logging;
using Common.Enums;

namespace App.Configuration
{
    public class LicenseService
    {
        private static LicenseService current;
        private LicenseInfo licenseInfo = new LicenseInfo();

        /// <summary>
        /// Created on first access; every caller after that shares the same cached licenseInfo and
        /// the same event subscribers.
        /// </summary>
        public static LicenseService Current => current ?? (current = new LicenseService());

        public event EventHandler<LicenseInfo> LicenseChanged;

        public event EventHandler<string> ActivationMessageReceived;

        public LicenseInfo GetLicenseInfo(bool refresh)
        {
            string key = AppSettingsService.Current.Settings.LastActivatedKey;
            // No key was ever activated, so a fresh LicenseInfo (type None) is returned and the
            // cached license is left untouched.
            if (string.IsNullOrEmpty(key))
            {
                return new LicenseInfo();
            }

            if (refresh)
            {
                // An unreachable server returns null, which keeps the previous license. A server
                // error reply yields an empty LicenseInfo, which does replace it and so drops the
                // cached type to None.
                this.licenseInfo = this.RequestLicense(key, out _) ?? this.licenseInfo;
            }

            return this.licenseInfo;
        }

        public void ActivateKey(string key, Action<LicenseInfo> callback)
        {
            LicenseInfo info = this.RequestLicense(key, out string message);
            // Here null means the server could not be reached and None covers an error reply. In
            // both cases message carries the text to show, and nothing is stored or saved.
            if (info == null || info.LicenseType == LicenseType.None)
            {
                this.ActivationMessageReceived?.Invoke(this, message);
                return;
            }

            this.licenseInfo = info;
            AppSettingsService.Current.Settings.LastActivatedKey = key;
            AppSettingsService.Current.Save();
            this.LicenseChanged?.Invoke(this, info);
            callback?.Invoke(info);
        }

        private LicenseInfo RequestLicense(string key, out string message)
        {
            message = null;
            try
            {
                HttpWebRequest request = WebRequest.CreateHttp(AppSettingsService.GetHelperUrl("activate"));
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // Form-encoded body, e.g. the key "A B&C" is sent as key=A+B%26C.
                byte[] body = Encoding.UTF8.GetBytes("key=" + HttpUtility.UrlEncode(key));
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }

                using (WebResponse response = request.GetResponse())
                {
                    return (LicenseInfo)new XmlSerializer(typeof(LicenseInfo)).Deserialize(response.GetResponseStream());
                }
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // The server answered with an error status; its body text becomes the message and
                // an empty license (type None) is returned.
                using (StreamReader reader = new StreamReader(ex.Response.GetResponseStream()))
                {
                    message = reader.ReadToEnd();
                    return new LicenseInfo();
                }
            }
            catch (WebException ex)
            {
                // No response arrived at all, so the failure counter in settings is incremented
                // and saved. Returning null tells callers that the server was unreachable.
                AppSettingsService.Current.Settings.UnsuccessfulActivationConnectionsCount++;
                AppSettingsService.Current.Save();
                Logger.Log("The licence server is not reachable: " + ex.Message);
                message = "Could not connect to the licence server. Check your Internet connection and try again.";
                return null;
            }
        }
    }
}
