// Stand-in for the registry of a Windows computer reached through its Remote Registry service,
// built in place of the framework's RegistryKey off Windows. The computer named N is the file N.reg
// (regedit's export format) in the folder that REMOTE_REGISTRY_PATH names, else the current folder.
// Only HKEY_LOCAL_MACHINE and string values are read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Win32
{
    public class RegistryKey : IDisposable
    {
        private const string sHive = "HKEY_LOCAL_MACHINE\\";

        private readonly Dictionary<string, Dictionary<string, string>> dKeys;
        private readonly string sName;
        private readonly string sPrefix; // what the names of this key's subkeys begin with

        private RegistryKey(Dictionary<string, Dictionary<string, string>> Keys, string Name)
        {
            dKeys = Keys;
            sName = Name;
            sPrefix = Name == "" ? "" : Name + "\\";
        }

        /// <summary>
        /// Hive and View are ignored and HKEY_LOCAL_MACHINE is always read, whereas the framework's
        /// OpenRemoteBaseKey opens the hive and view it is given.
        /// </summary>
        public static RegistryKey OpenRemoteBaseKey(RegistryHive Hive, string MachineName, RegistryView View)
        {
            string sFile = Path.Combine(Environment.GetEnvironmentVariable("REMOTE_REGISTRY_PATH") ?? "", MachineName + ".reg");
            if (!File.Exists(sFile)) throw new IOException("The network path was not found.");

            Dictionary<string, Dictionary<string, string>> Keys = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> Values = null;

            foreach (string sLine in File.ReadLines(sFile).Select(s => s.Trim()))
            {
                if (sLine.StartsWith("[" + sHive, StringComparison.OrdinalIgnoreCase) && sLine.EndsWith("]"))
                {
                    string sKey = sLine.Substring(sHive.Length + 1, sLine.Length - sHive.Length - 2).TrimEnd('\\');
                    if (!Keys.TryGetValue(sKey, out Values)) Keys[sKey] = Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }
                else if (sLine.StartsWith("["))
                {
                    Values = null;
                }
                else if (Values != null)
                {
                    Match mValue = Regex.Match(sLine, @"^""((?:[^""\\]|\\.)*)""=""((?:[^""\\]|\\.)*)""$");
                    if (mValue.Success) Values[Unescape(mValue.Groups[1].Value)] = Unescape(mValue.Groups[2].Value);
                }
            }

            return new RegistryKey(Keys, "");
        }

        public RegistryKey OpenSubKey(string Name)
        {
            string sKey = sPrefix + Name.TrimEnd('\\');

            // A key stands in the file by its own line or by a line of a key below it
            if (dKeys.Keys.Any(k => k.Equals(sKey, StringComparison.OrdinalIgnoreCase) || k.StartsWith(sKey + "\\", StringComparison.OrdinalIgnoreCase))) return new RegistryKey(dKeys, sKey);
            return null;
        }

        public object GetValue(string Name)
        {
            Dictionary<string, string> Values;
            string sValue;

            if (dKeys.TryGetValue(sName, out Values) && Values.TryGetValue(Name, out sValue)) return sValue;
            return null;
        }

        public string[] GetSubKeyNames()
        {
            return dKeys.Keys.Where(k => k.StartsWith(sPrefix, StringComparison.OrdinalIgnoreCase) && k.Length > sPrefix.Length)
                .Select(k => k.Substring(sPrefix.Length).Split('\\')[0])
                .Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
        }

        /// <summary>
        /// Does nothing in this stub, unlike the framework's RegistryKey, whose Dispose closes the
        /// key's handle.
        /// </summary>
        public void Dispose()
        {
        }

        // .reg writes \ as \\ and " as \"
        private static string Unescape(string Text)
        {
            return Regex.Replace(Text, @"\\(.)", "$1");
        }
    }
}
