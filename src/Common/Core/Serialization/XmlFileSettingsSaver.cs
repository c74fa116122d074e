/*
 * Persists a settings object to a single XML file with XmlSerializer. Loading returns null both
 * for a missing file and for any read or parse error, which is logged. Saving reports success as a
 * bool and logs any failure.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Common.Core.Logging;

namespace Common.Core.Serialization
{
    public class XmlFileSettingsSaver : SettingsSaverBase
    {
        private readonly string path;

        public XmlFileSettingsSaver(string path)
        {
            this.path = path;
        }

        public override object LoadSettings(Type settingsType)
        {
            try
            {
                if (!File.Exists(this.path))
                {
                    return null;
                }

                using (FileStream stream = File.OpenRead(this.path))
                {
                    return new XmlSerializer(settingsType).Deserialize(stream);
                }
            }
            catch (Exception ex)
            {
                Logger.Log("Settings are not loaded from " + this.path + ": " + ex.Message);
                return null;
            }
        }

        public override bool SaveSettings(object settings)
        {
            try
            {
                // File.Create replaces the file's contents. The runtime type of settings, not the
                // declared type, decides the XML shape that is written.
                using (FileStream stream = File.Create(this.path))
                {
                    new XmlSerializer(settings.GetType()).Serialize(stream, settings);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Log("Settings are not saved to " + this.path + ": " + ex.Message);
                return false;
            }
        }
    }
}
