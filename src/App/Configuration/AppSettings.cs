/*
 * Holds per-installation program state (run count, trial and activation data, version and
 * timestamp records, update preferences) as an XML-serializable object, and keeps one shared
 * instance tied to a shared saver. Version and DateTime values sit in XmlIgnore properties and
 * reach the serializer through string twins that parse on set, so unreadable text becomes null
 * instead of failing the load. Load reads through a saver only when the saver changes or nothing
 * is cached yet, while Save makes the object it is called on the cached one and writes it out.
 */
namespace App.Configuration {
  [System.Xml.Serialization.XmlRoot("Settings")]
  public class AppSettings {
    /// <summary>
    /// Cached object returned by Load and replaced by Save; shared by every caller in the process.
    /// </summary>
    private static AppSettings instance;
    /// <summary>
    /// Last saver passed to Load or Save, used whenever a later call gives none.
    /// </summary>
    private static Common.Core.Serialization.SettingsSaverBase currentSettingsSaver;
    private int programRunNumber;
    private int unsuccessfulConnectionsCount;
    private int trialCount;
    private string trialEmail;
    private bool trialExpiredSended;
    private string activatedKey;
    private System.Version programVersion;
    private System.Nullable<System.DateTime> lastLaunchTime;
    private System.Nullable<System.DateTime> lastUpdateCheckTime;
    private System.Nullable<System.DateTime> licenseReminderDatetime;
    private bool isDontShowAutoupgradePopup;
    private System.Version skippedUpdateVersion;
    [System.Xml.Serialization.XmlElement]
    public int ProgramRunNumber {
      get {
        return programRunNumber;
      }
      set {
        programRunNumber = value;
      }
    }
    [System.Xml.Serialization.XmlElement]
    public int UnsuccessfulActivationConnectionsCount {
      get {
        return unsuccessfulConnectionsCount;
      }
      set {
        unsuccessfulConnectionsCount = value;
      }
    }
    [System.Xml.Serialization.XmlElement("AutoUpdate")]
    public bool AutoUpdate {
      get {
        return areStartupUpdatesAutomatic;
      }
      set {
        areStartupUpdatesAutomatic = value;
      }
    }
    
    /// <summary>
    /// The initializer runs before the serializer fills properties, so a settings file without an
    /// AutoUpdate element leaves this true.
    /// </summary>
    private bool areStartupUpdatesAutomatic = true;
    [System.Xml.Serialization.XmlElement("TrialCount")]
    public int TrialCount {
      get {
        return trialCount;
      }
      set {
        trialCount = value;
      }
    }
    [System.Xml.Serialization.XmlElement("TrialEmail")]
    public string TrialEmail {
      get {
        return trialEmail;
      }
      set {
        trialEmail = value;
      }
    }
    [System.Xml.Serialization.XmlElement("TrialExpiredSended")]
    public bool TrialExpiredSended {
      get {
        return trialExpiredSended;
      }
      set {
        trialExpiredSended = value;
      }
    }
    [System.Xml.Serialization.XmlElement]
    public string LastActivatedKey {
      get {
        return activatedKey;
      }
      set {
        activatedKey = value;
      }
    }
    
    [System.Xml.Serialization.XmlIgnore]
    public System.Version ProgramVersion {
      get {
        return programVersion;
      }
      set {
        programVersion = value;
      }
    }
    /// <summary>
    /// Setter: "1.2.3" becomes that Version, while text the Version constructor rejects, such as
    /// "abc", is caught and leaves ProgramVersion null.
    /// </summary>
    [System.Xml.Serialization.XmlElement("ProgramVersion")]
    public string ProgramVersionText {
      get {
        if (ProgramVersion != null)
          return ProgramVersion.ToString();
        return null;
      }
      set {
        if (value == null) {
          ProgramVersion = null;
          return;
        }
        try {
          ProgramVersion = new System.Version(value);
        } catch {
          ProgramVersion = null;
        }
      }
    }
    
    [System.Xml.Serialization.XmlIgnore]
    public System.Nullable<System.DateTime> LastLaunchTime {
      get {
        return lastLaunchTime;
      }
      set {
        lastLaunchTime = value;
      }
    }
    /// <summary>
    /// The getter never yields null: a Nullable with no value prints an empty string, so the ??
    /// fallback is not reached. On reload an empty string fails TryParse and becomes null, so an
    /// unset time survives a round trip as null. Both formatting and parsing use the current
    /// culture.
    /// </summary>
    [System.Xml.Serialization.XmlElement("LastLaunchTime")]
    public string LastLaunchTimeText {
      get {
        return LastLaunchTime.ToString() ?? string.Empty;
      }
      set {
        if (value == null) {
          LastLaunchTime = null;
          return;
        }
        System.DateTime dateTime;
        if (System.DateTime.TryParse(value, out dateTime))
          LastLaunchTime = dateTime;
        else
          LastLaunchTime = null;
      }
    }
    
    [System.Xml.Serialization.XmlIgnore]
    public System.Nullable<System.DateTime> LastUpdateCheckTime {
      get {
        return lastUpdateCheckTime;
      }
      set {
        lastUpdateCheckTime = value;
      }
    }
    /// <summary>
    /// Same text round trip as LastLaunchTimeText: empty when unset, null when the stored text does
    /// not parse.
    /// </summary>
    [System.Xml.Serialization.XmlElement("LastUpdateCheckTime")]
    public string LastUpdateCheckTimeText {
      get {
        return LastUpdateCheckTime.ToString() ?? string.Empty;
      }
      set {
        if (value == null) {
          LastUpdateCheckTime = null;
          return;
        }
        System.DateTime dateTime;
        if (System.DateTime.TryParse(value, out dateTime))
          LastUpdateCheckTime = dateTime;
        else
          LastUpdateCheckTime = null;
      }
    }
    
    [System.Xml.Serialization.XmlIgnore]
    public System.Nullable<System.DateTime> LicenseReminderDatetime {
      get {
        return licenseReminderDatetime;
      }
      set {
        licenseReminderDatetime = value;
      }
    }
    /// <summary>
    /// Same text round trip as LastLaunchTimeText, applied to the license reminder time.
    /// </summary>
    [System.Xml.Serialization.XmlElement("LicenseReminderDatetime")]
    public string LicenseReminderDateText {
      get {
        return LicenseReminderDatetime.ToString() ?? string.Empty;
      }
      set {
        if (value == null) {
          LicenseReminderDatetime = null;
          return;
        }
        System.DateTime dateTime;
        if (System.DateTime.TryParse(value, out dateTime))
          LicenseReminderDatetime = dateTime;
        else
          LicenseReminderDatetime = null;
      }
    }
    
    [System.Xml.Serialization.XmlElement]
    public bool IsDontShowAutoupgradePopup {
      get {
        return isDontShowAutoupgradePopup;
      }
      set {
        isDontShowAutoupgradePopup = value;
      }
    }
    
    [System.Xml.Serialization.XmlIgnore]
    public System.Version SkippedUpdateVersion {
      get {
        return skippedUpdateVersion;
      }
      set {
        skippedUpdateVersion = value;
      }
    }
    /// <summary>
    /// Writes an empty string when unset; on reload the Version constructor throws for that, the
    /// catch sets null, and so the unset state is restored.
    /// </summary>
    [System.Xml.Serialization.XmlElement("SkippedUpdateVersion")]
    public string SkippedUpdateVersionText {
      get {
        if (skippedUpdateVersion == null)
          return string.Empty;
        return skippedUpdateVersion.ToString();
      }
      set {
        if (value == null) {
          SkippedUpdateVersion = null;
          return;
        }
        try {
          SkippedUpdateVersion = new System.Version(value);
        } catch {
          SkippedUpdateVersion = null;
        }
      }
    }
    
    public static Common.Core.Serialization.SettingsSaverBase CurrentSaver {
      get {
        return currentSettingsSaver;
      }
      set {
        currentSettingsSaver = value;
      }
    }
    /// <summary>
    /// Trace: the first call with saver A finds no instance and loads; a later call with no
    /// argument resolves to A, which equals CurrentSaver, and returns the cached object; a call
    /// with saver B reloads and makes B current. With no saver given and none current, the cached
    /// value is returned as is, which may be null. If LoadSettings returns something other than an
    /// AppSettings, the cache stays null and the next call loads again.
    /// </summary>
    public static AppSettings Load(Common.Core.Serialization.SettingsSaverBase settingsSaver = null) {
      if (settingsSaver == null)
        settingsSaver = CurrentSaver;
      if (settingsSaver != null && (settingsSaver != CurrentSaver || instance == null)) {
        CurrentSaver = settingsSaver;
        instance = settingsSaver.LoadSettings(typeof(AppSettings)) as AppSettings;
      }
      return instance;
    }
    /// <summary>
    /// The object becomes the cached instance even when no saver is available, in which case false
    /// is returned; otherwise the result is whatever the saver's SaveSettings reports.
    /// </summary>
    public bool Save(Common.Core.Serialization.SettingsSaverBase settingsSaver = null) {
      if (settingsSaver == null)
        settingsSaver = CurrentSaver;
      instance = this;
      if (settingsSaver != null) {
        CurrentSaver = settingsSaver;
        return settingsSaver.SaveSettings(this);
      }
      return false;
    }
  }
}
