/*
 * Keeps one string dictionary per name in memory for the life of the process. Load and Save move
 * that dictionary to and from a registry key built from the application's company name, its
 * product name and the given name, through Util's register helpers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Galrivia.EasyTables.Util
{
    /// <summary>
    /// Keeps one dictionary of settings per name, loaded from and saved to the current user's
    /// registry under Software\CompanyName\ProductName\name.
    /// </summary>
    public static class TuningSaver
    {
        private static Dictionary<string, Dictionary<string, string>> _dictionaries = new Dictionary<string, Dictionary<string, string>>();

        private static string getRegistryKey(string theName)
        {
            return @"Software\" + Application.CompanyName + @"\" + Application.ProductName + @"\" + theName;
        }

        public static Dictionary<string, string> getDictionary(string theName)
        {
            Dictionary<string, string> d;
            // A name gets its dictionary on first use, and the same instance is returned
            // afterwards, so Load, Save and every caller work on one object per name.
            if (!_dictionaries.TryGetValue(theName, out d))
            {
                d = new Dictionary<string, string>();
                _dictionaries.Add(theName, d);
            }
            return d;
        }

        public static void Load(string theName)
        {
            Util.loadDictionaryFromRegister(getRegistryKey(theName), getDictionary(theName));
        }

        public static void Save(string theName)
        {
            Util.saveDictionaryToRegister(getRegistryKey(theName), getDictionary(theName));
        }
    }
}
