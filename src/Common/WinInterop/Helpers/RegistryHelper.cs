/*
 * Wraps registry reads so that any exception, such as missing access rights, comes back as null.
 */
using Microsoft.Win32;

namespace Common.WinInterop.Helpers
{
    public static class RegistryHelper
    {
        public static RegistryKey SafeOpenSubKey(RegistryKey key, string name, bool writable)
        {
            try
            {
                // OpenSubKey also returns null for a key that does not exist, so callers cannot
                // tell that case from a caught exception.
                return key.OpenSubKey(name, writable);
            }
            catch
            {
                return null;
            }
        }

        public static object SafeGetValue(RegistryKey key, string name)
        {
            try
            {
                return key.GetValue(name);
            }
            catch
            {
                return null;
            }
        }
    }
}
