using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Text;

using MichaelBrumm.Globalization;
using MichaelBrumm.Win32;
using WelreRex.Logging;

namespace GarlaRo
{
    /// <summary>
    /// Small helpers shared by the libraries: type tests, lists, COM port names, version strings,
    /// time zones and text.
    /// </summary>
    public static class HM_Util
    {
        #region Types and Lists

        /// <summary>
        /// True when toCheck is generic, or derives from it. Generic types compare by their generic
        /// type definition, so List&lt;int&gt; counts as a List&lt;&gt;.
        /// </summary>
        public static bool IsSubclassOfRawGeneric(Type generic, Type toCheck)
        {
            while (toCheck != null && toCheck != typeof(object))
            {
                Type current = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (current == generic)
                    return true;
                toCheck = toCheck.BaseType;
            }
            return false;
        }

        /// <summary>
        /// Puts newItem in oldItem's place. A list without oldItem is left as it is.
        /// </summary>
        public static void ReplaceInList<T>(ref List<T> list, T oldItem, T newItem)
        {
            int index = list.IndexOf(oldItem);
            if (index >= 0)
                list[index] = newItem;
        }

        #endregion

        #region Ports, Versions and Network

        /// <summary>
        /// Sorts port names by their text, then by the number they end in, so COM2 comes before
        /// COM10 and equal names end up next to each other.
        /// </summary>
        public static void SortComPorts(ref string[] ports)
        {
            Array.Sort(ports, _ComparePortNames);
        }

        private static int _ComparePortNames(string a, string b)
        {
            string prefixA, prefixB;
            long numberA = _SplitTrailingNumber(a, out prefixA);
            long numberB = _SplitTrailingNumber(b, out prefixB);

            int result = string.Compare(prefixA, prefixB, StringComparison.OrdinalIgnoreCase);
            if (result == 0)
                result = numberA.CompareTo(numberB);
            if (result == 0)
                result = string.CompareOrdinal(a, b);
            return result;
        }

        /// <summary>Splits "COM12" into "COM" and 12. A name without a trailing number gives -1.</summary>
        private static long _SplitTrailingNumber(string name, out string prefix)
        {
            name = name ?? "";
            int start = name.Length;
            while (start > 0 && char.IsDigit(name[start - 1]))
                start--;

            prefix = name.Substring(0, start);
            long number;
            if (start == name.Length || !long.TryParse(name.Substring(start), out number))
                return -1;
            return number;
        }

        /// <summary>
        /// True when the dotted version is strictly newer than the reference, part by part, a
        /// missing part counting as 0. An empty or non-numeric version gives false.
        /// </summary>
        public static bool IsVersionNewerThan(string version, string reference)
        {
            int[] v = _ParseVersion(version);
            int[] r = _ParseVersion(reference);
            if (v == null || r == null)
                return false;

            for (int i = 0; i < Math.Max(v.Length, r.Length); i++)
            {
                int partV = i < v.Length ? v[i] : 0;
                int partR = i < r.Length ? r[i] : 0;
                if (partV != partR)
                    return partV > partR;
            }
            return false;
        }

        private static int[] _ParseVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
                return null;

            string[] parts = version.Trim().Split('.');
            int[] numbers = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!int.TryParse(parts[i], out numbers[i]))
                    return null;
            }
            return numbers;
        }

        /// <summary>
        /// True when a network interface other than loopback is up. Nothing is sent.
        /// </summary>
        public static bool IsConnectedToInternet()
        {
            try
            {
                return NetworkInterface.GetIsNetworkAvailable();
            }
            catch (Exception ex)
            {
                ApplicationLogger.Instance.Log("Cannot read the network state", ex);
                return false;
            }
        }

        #endregion

        #region Time Zones

        public static SimpleTimeZone GetCurrentTimeZone()
        {
            return new SimpleTimeZone(TimeZoneInfo.Local);
        }

        public static SimpleTimeZone GetUTCTimeZone()
        {
            return new SimpleTimeZone(TimeZoneInfo.Utc);
        }

        /// <summary>
        /// Finds a system zone by the name stored in old files: its display, standard or daylight
        /// name, or its id. An unknown name gives UTC.
        /// </summary>
        public static SimpleTimeZone GetTimeZoneWithFullName(string name)
        {
            foreach (Win32TimeZone tz in RegistryTimeZones.GetTimeZones())
            {
                TimeZoneInfo info = tz.TimeZoneInfo;
                if (name == info.DisplayName || name == info.StandardName || name == info.DaylightName || name == info.Id)
                    return tz;
            }

            ApplicationLogger.Instance.Log("Unknown time zone [" + name + "], using UTC", ApplicationLogger.Severity.Warning);
            return GetUTCTimeZone();
        }

        /// <summary>
        /// True for the same zone: the same id, or the same standard name and rules.
        /// </summary>
        public static bool AreSameTimeZones(Win32TimeZone a, SimpleTimeZone b)
        {
            if (a == null || b == null)
                return false;

            TimeZoneInfo infoA = a.TimeZoneInfo;
            TimeZoneInfo infoB = b.TimeZoneInfo;
            return infoA.Id == infoB.Id
                || (infoA.StandardName == infoB.StandardName && infoA.HasSameRules(infoB));
        }

        #endregion

        #region Text

        /// <summary>Reads the bytes as ASCII text.</summary>
        public static string ConvertToString(byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes);
        }

        #endregion
    }
}
