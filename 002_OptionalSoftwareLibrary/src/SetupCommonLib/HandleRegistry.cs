/*
 * Each public method gives a fixed 32-bit or 64-bit RegistryView to one of three private helpers.
 * Each helper opens the HKEY_LOCAL_MACHINE base key for that view, works on one subkey and
 * disposes both keys. Reads turn the stored value into the requested type, writes create the
 * subkey when it is absent, and the DWORD read reports through its return value whether a usable
 * value was found.
 */
using System;
using Microsoft.Win32;

namespace SetupCommonLib
{
    /// <summary>
    /// Reads and writes values under HKEY_LOCAL_MACHINE, in the 32-bit view or, for the ...64
    /// methods, the 64-bit view. A missing key or value reads as default(T).
    /// </summary>
    public static class HandleRegistry
    {
        public static T GetLocalMachineRegistryValue<T>(string keyName, string valueName)
        {
            return GetValue<T>(RegistryView.Registry32, keyName, valueName);
        }

        public static T GetLocalMachineRegistryValue64<T>(string keyName, string valueName)
        {
            return GetValue<T>(RegistryView.Registry64, keyName, valueName);
        }

        public static void SetLocalMachineRegistryValue(string keyName, string valueName, object value)
        {
            SetValue(RegistryView.Registry32, keyName, valueName, value);
        }

        public static void SetLocalMachineRegistryValue64(string keyName, string valueName, object value)
        {
            SetValue(RegistryView.Registry64, keyName, valueName, value);
        }

        public static bool TryGetLocalMachineDwordValue(string keyName, string valueName, out int value)
        {
            return TryGetDword(RegistryView.Registry32, keyName, valueName, out value);
        }

        public static bool TryGetLocalMachineDwordValue64(string keyName, string valueName, out int value)
        {
            return TryGetDword(RegistryView.Registry64, keyName, valueName, out value);
        }

        private static T GetValue<T>(RegistryView view, string keyName, string valueName)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            using (RegistryKey key = baseKey.OpenSubKey(keyName))
            {
                object value = key?.GetValue(valueName);
                if (value == null)
                {
                    return default(T);
                }
                // Convert.ChangeType turns, for example, a DWORD stored as 1 into "1" when T is
                // string; a value that cannot be converted to T throws instead of reading as
                // default(T).
                return (T)Convert.ChangeType(value, typeof(T));
            }
        }

        private static void SetValue(RegistryView view, string keyName, string valueName, object value)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            using (RegistryKey key = baseKey.CreateSubKey(keyName))
            {
                // CreateSubKey opens the key for writing and creates any missing keys along the
                // path, so the write also works on a machine where the key has never existed.
                key.SetValue(valueName, value);
            }
        }

        private static bool TryGetDword(RegistryView view, string keyName, string valueName, out int value)
        {
            // value stays 0 on every false return.
            value = 0;
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            using (RegistryKey key = baseKey.OpenSubKey(keyName))
            {
                // The null check comes before GetValueKind so that a missing value gives false.
                // The kind check makes a string or QWORD value give false too, so the cast below
                // only ever meets a DWORD.
                if (key == null || key.GetValue(valueName) == null || key.GetValueKind(valueName) != RegistryValueKind.DWord)
                {
                    return false;
                }
                value = (int)key.GetValue(valueName);
                return true;
            }
        }
    }
}
