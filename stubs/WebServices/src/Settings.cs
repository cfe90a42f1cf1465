// Stand-in support for the com.belnetix web-service proxies: where the stand-in servers read their settings.
using System;
using System.Configuration;

namespace ArmadilloWizardLib.com.belnetix.services
{
    internal static class Settings
    {
        /// <summary>
        /// The environment variable named key, or else the program's appSettings value; null when
        /// neither is set.
        /// </summary>
        public static string Read(string key)
        {
            string value = Environment.GetEnvironmentVariable(key);
            if (String.IsNullOrEmpty(value))
                value = ConfigurationManager.AppSettings[key];
            return value;
        }
    }
}
