/*
 * Abstract contract for loading a settings object of a given type and saving one back.
 */
using System;

namespace Common.Core.Serialization
{
    public abstract class SettingsSaverBase
    {
        public abstract object LoadSettings(Type settingsType);

        public abstract bool SaveSettings(object settings);
    }
}
