/*
 * Keeps the AGM leases known to the program and decides from them whether an AGM may be used.
 * UpdateLeases fills the shared Cache dictionary, either from the lease web service or from an
 * encrypted file at CacheLocation, and writes a fresh file after a successful online fetch. The
 * file holds an encrypted version line followed by one encrypted CSV line per lease. IsValidLease
 * only reads Cache, so it finds no lease until UpdateLeases has run. It writes its verdict both to
 * ValidLeaseError and onto the AGMInfo it is given.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using ArmadilloWizardLib;
using ArmadilloWizardLib.com.belnetix.services;

namespace ArmadilloWizardLib
{
  public class LeaseCache
  {
    /// <summary>
    /// Written as the first line of every cache file. _RetrieveLeasesFromCache accepts only version
    /// 1, so raising this makes older files unreadable unless a matching reader is added.
    /// </summary>
    protected const int DATA_VERSION = 1;

    /// <summary>
    /// These three values are passed to every Encrypt and Decrypt call. A file can only be read
    /// back with the same values that wrote it.
    /// </summary>
    protected const string PASS_PHRASE    = "PASS_PHRASE_PLACEHOLDER";
    protected const string SALT           = "SALT_PLACEHOLDER";
    protected const string INIT_VECTOR    = "INIT_VECTOR_HERE";

    /// <summary>
    /// Created on first access to Instance and shared by all callers afterwards.
    /// </summary>
    private static LeaseCache _instance = null;
    public static LeaseCache Instance { get {
      if (_instance == null) _instance = new LeaseCache();
      return _instance;
    } }
    /// <summary>
    /// Keyed by AGM name, so a later lease with the same name replaces the earlier one.
    /// UpdateLeases empties it first, so its contents always come from a single source.
    /// </summary>
    public Dictionary<string, Lease> Cache = new Dictionary<string,Lease>();
    /// <summary>
    /// Set by UpdateLeases before any read or write, and used as the path for both.
    /// </summary>
    public string CacheLocation = "";

    /// <summary>
    /// One lease: an AGM's id and name, when the lease ends, and whether live viewing is allowed.
    /// </summary>
    public class Lease {
      public int AGMID = -1;
      public string AGM = "";
      public System.DateTime LeaseExpiry = System.DateTime.MinValue;
      public bool AllowLiveViewer;

      /// <summary>
      /// Fields appear in the order id, name, expiry, flag, and ParseCSVString relies on that
      /// order. The flag is written as TRUE or FALSE.
      /// </summary>
      public string GetCSVString() {
        // The date is written in the invariant round-trip form, so a change of culture still reads it back.
        string s = AGMID.ToString() + "," + AGM + "," + LeaseExpiry.ToString("o", CultureInfo.InvariantCulture) + "," + (this.AllowLiveViewer ? "TRUE" : "FALSE");
        return s;
      }

      /// <summary>
      /// Reads the fields back by position. The flag is upper-cased before comparing, so "true"
      /// also counts, and any other text gives false. A line with fewer than four fields throws,
      /// and the caller's catch reports the whole read as failed.
      /// </summary>
      public void ParseCSVString(string s) {
        string[] tokens = null;
        tokens = s.Split(new char[] { ',' });

        AGMID = Convert.ToInt32(tokens[0]);
        AGM = tokens[1];
        LeaseExpiry = DateTime.Parse(tokens[2], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        AllowLiveViewer = tokens[3].ToUpper() == "TRUE";
      }
    }
    
    /// <summary>
    /// Reads every line left after the version line, and each one becomes a lease. An empty
    /// remainder still returns true, with Cache left empty. If a line fails to parse, the exception
    /// reaches _RetrieveLeasesFromCache, but leases added before that line stay in Cache.
    /// </summary>
    private bool _RetrieveLeasesFromCache_1(StreamReader rdr) {
      string v;
      string currentLine = "";

      while (!rdr.EndOfStream) {
        currentLine = rdr.ReadLine();
        v = GarlaRo.HM_Encrypt.Decrypt(currentLine, LeaseCache.PASS_PHRASE, LeaseCache.SALT, "SHA1", 3, LeaseCache.INIT_VECTOR, 256);

        Lease l = new Lease();
        l.ParseCSVString(v);

        Cache[l.AGM] = l;
      }

      WelreRex.Logging.ApplicationLogger.Instance.Log("Recovered [" + Cache.Count.ToString() + "] leases from the Cache", WelreRex.Logging.ApplicationLogger.Severity.Debug);
      return true;
    }

    /// <summary>
    /// Returns false when the file is missing, when its version is not 1, or when reading or
    /// decrypting throws. The finally block closes both streams on every path.
    /// </summary>
    private bool _RetrieveLeasesFromCache() {
      WelreRex.Logging.ApplicationLogger.Instance.Log("Retrieving AGM Leases from Cache");

      // Sanity Check => Does file exist
      if (!File.Exists(CacheLocation))
      {
        WelreRex.Logging.ApplicationLogger.Instance.Log("Invalid Lease Cache", WelreRex.Logging.ApplicationLogger.Severity.Info);
        return false;
      }

      // Read the file
      FileStream inFile = null;
      StreamReader rdr = null;
      
      try {
        inFile = new FileStream(CacheLocation, FileMode.Open, FileAccess.Read);
        rdr = new StreamReader(inFile);

        // The first line holds only the encrypted version number.
        string v; string c = rdr.ReadLine();
        v = GarlaRo.HM_Encrypt.Decrypt(c, LeaseCache.PASS_PHRASE, LeaseCache.SALT, "SHA1", 3, LeaseCache.INIT_VECTOR, 256);
        int cacheVersion = Convert.ToInt32(v);

        // The reader is already past the version line, so the version-1 reader starts at the first
        // lease.
        if (cacheVersion == 1) return _RetrieveLeasesFromCache_1(rdr);

        WelreRex.Logging.ApplicationLogger.Instance.Log("Unknown cache file version: " + cacheVersion.ToString(), WelreRex.Logging.ApplicationLogger.Severity.Error);
        return false;
      }
      catch (Exception e)
      {
        WelreRex.Logging.ApplicationLogger.Instance.Log("Error Parsing Cache File: " + e.Message + " " + e.StackTrace, WelreRex.Logging.ApplicationLogger.Severity.Error);
        return false;
      }
      finally
      {
        if (rdr != null) rdr.BaseStream.Close();
        if (inFile != null) inFile.Close();
      }
    }

    /// <summary>
    /// Refuses to write when Cache is empty, so a fetch that returns no current leases leaves the
    /// previous file on disk. FileMode.Create replaces any existing file in full.
    /// </summary>
    private bool _PersistLeasesToCache() {
      FileStream outFile = null;
      StreamWriter wr = null;

      try
      {
        // Sanity Check: Are there any AGMs we have information for?
        if (Cache.Count == 0) {
          WelreRex.Logging.ApplicationLogger.Instance.Log("No caches retrieved from internet. Keeping local file.", WelreRex.Logging.ApplicationLogger.Severity.Info);
          return false;
        }

        WelreRex.Logging.ApplicationLogger.Instance.Log("Saving AGM Leases to Cache");
        outFile = new FileStream(this.CacheLocation, FileMode.Create, FileAccess.Write);
        wr = new StreamWriter(outFile);

        // The version is written as its decimal text, which Convert.ToInt32 reads back on load.
        string c = GarlaRo.HM_Encrypt.Encrypt("" + LeaseCache.DATA_VERSION, LeaseCache.PASS_PHRASE, LeaseCache.SALT, "SHA1", 3, LeaseCache.INIT_VECTOR, 256);
        wr.WriteLine(c);

        foreach (Lease l in Cache.Values)
        {
          string w = l.GetCSVString();
          c = GarlaRo.HM_Encrypt.Encrypt(w, LeaseCache.PASS_PHRASE, LeaseCache.SALT, "SHA1", 3, LeaseCache.INIT_VECTOR, 256);
          wr.WriteLine(c);
          wr.Flush();
        }
        return true;
      }
      catch (Exception e)
      {
        WelreRex.Logging.ApplicationLogger.Instance.Log("Error Saving to Cache File: " + e.Message + " " + e.StackTrace, WelreRex.Logging.ApplicationLogger.Severity.Error);
        return false;
      }
      finally
      {
        if (wr != null) wr.BaseStream.Close();
        if (outFile != null) outFile.Close();
      }

    }

    /// <summary>
    /// Clears Cache, then reads the file when there is no internet connection or when
    /// check_for_current_leases is false. Otherwise it asks the service for this user's licences
    /// and keeps those that have not yet expired. It then rewrites the file and returns true. Any
    /// exception during the online path falls back to the file, so the result then depends on
    /// whether the file could be read.
    /// </summary>
    public bool UpdateLeases(string user, string cache_location, bool check_for_current_leases) {
      try
      {
        CacheLocation = cache_location;
        Cache.Clear();

        if (!GarlaRo.HM_Util.IsConnectedToInternet() ) return _RetrieveLeasesFromCache();
        if (!check_for_current_leases) return _RetrieveLeasesFromCache();

        WelreRex.Logging.ApplicationLogger.Instance.Log("Retrieving AGM Leases from internet");
        RemoteArmadilloService s = new RemoteArmadilloService();
        LicenseDetails[] licenses = s.GetAllAGMLicenses2(user);

        // Update Cache
        foreach (LicenseDetails l in licenses)
        {
          // Compares against local Now. A licence whose expiry is an hour ago is dropped and never
          // reaches the file. One expiring later today is kept.
          if (DateTime.Now <= l.ExpiryDate) {
            int AGMID = l.AGMID;
            string AGMName = l.AGMName;
            DateTime EXP = l.ExpiryDate;
            bool allowLiveViewer = l.AllowLiveViewer;

            Lease l2 = new Lease();
            l2.AGMID = AGMID;
            l2.AGM = AGMName;
            l2.LeaseExpiry = EXP;
            l2.AllowLiveViewer = allowLiveViewer;
            Cache[l2.AGM] = l2;
          }
        }

        // Write Cache File
        _PersistLeasesToCache();
        return true;
      }
      catch (Exception ex)
      {
        WelreRex.Logging.ApplicationLogger.Instance.Log("Unable to update AGM Leases: " + ex.Message, WelreRex.Logging.ApplicationLogger.Severity.Error);
        return _RetrieveLeasesFromCache();
      }
    }

    /// <summary>
    /// Holds the message from the most recent IsValidLease call. Each message is also copied onto
    /// the AGM checked.
    /// </summary>
    public string ValidLeaseError = "";

    /// <summary>
    /// Checks run in this order: missing agm, lease lookup by AGMName, live-view permission, expiry
    /// against currentDate, then the one-week warning. Only a lease that passes the first four
    /// checks returns true. A lease within a week of expiry is still valid but keeps its warning
    /// text.
    /// </summary>
    public bool IsValidLease(ArmadilloWizardLib.Comm.AGMInfo agm, DateTime currentDate, bool needsLiveView) {

      try { 
        if (agm == null) { WelreRex.Logging.ApplicationLogger.Instance.Log("Failed to validate lease: [No AGM]", WelreRex.Logging.ApplicationLogger.Severity.Error); return false; }

        // Both flags are reset before any check, so every failing path leaves them false.
        agm.ValidLease = false;
        agm.LeaseExpiringWithinOneWeek = false;
        WelreRex.Logging.ApplicationLogger.Instance.Log("Validating Lease for [" + agm.ToString() + "]");
        ValidLeaseError = "";

        if (Cache.ContainsKey(agm.AGMName))
        {
          Lease l = (Lease)Cache[agm.AGMName];
          // This runs before the expiry check, so an expired lease without live viewing reports
          // the live-view message.
          if (needsLiveView && !l.AllowLiveViewer) {
            ValidLeaseError = "Live Viewing is not supported.";
            agm.ValidLeaseError = this.ValidLeaseError;

            WelreRex.Logging.ApplicationLogger.Instance.Log("Lease of [" + agm.ToString() + "] does not support Live Viewing", WelreRex.Logging.ApplicationLogger.Severity.Info);
            return false;
          }

          // An expiry equal to currentDate is not yet expired. It then falls into the warning
          // branch with zero days left.
          if (l.LeaseExpiry < currentDate)
          {
            ValidLeaseError = "Lease expired at " + l.LeaseExpiry.ToString() + ".";
            agm.ValidLeaseError = this.ValidLeaseError;

            WelreRex.Logging.ApplicationLogger.Instance.Log("Lease of [" + agm.ToString() + "] has expired on [" + l.LeaseExpiry.ToString() + "] (Requesting time: [" + currentDate.ToString() + "])", WelreRex.Logging.ApplicationLogger.Severity.Info);
            return false;
          }

          TimeSpan timeRemaining = l.LeaseExpiry - currentDate;
          // For example, an expiry 2.5 days after currentDate gives "Lease will expire in 2.5
          // days.", while the log shows 2 because of the int cast.
          if (timeRemaining.TotalDays < 7)
          {
            agm.LeaseExpiringWithinOneWeek = true;

            ValidLeaseError = "Lease will expire in " + String.Format("{0:0.#}", timeRemaining.TotalDays) + " days.";
            agm.ValidLeaseError = this.ValidLeaseError;

            WelreRex.Logging.ApplicationLogger.Instance.Log("Lease of [" + agm.ToString() + "] is expiring in [" + ((int)timeRemaining.TotalDays).ToString() + " days. (Requesting time: [" + currentDate.ToString() + "])", WelreRex.Logging.ApplicationLogger.Severity.Info);
          }

          WelreRex.Logging.ApplicationLogger.Instance.Log("Lease approved for [" + agm.ToString() + "]");
          // The error is cleared only when no warning was set, so a soon-expiring lease keeps its
          // warning text on the agm.
          if (!agm.LeaseExpiringWithinOneWeek)
          {
            agm.ValidLeaseError = "";
          }
          agm.ValidLease = true;
          return true;
        }

        ValidLeaseError = "No lease was found.";
        agm.ValidLeaseError = this.ValidLeaseError;

        WelreRex.Logging.ApplicationLogger.Instance.Log("There is no Lease information for [" + agm.ToString() + "]", WelreRex.Logging.ApplicationLogger.Severity.Error);
        return false;
      } catch (Exception e) {
        WelreRex.Logging.ApplicationLogger.Instance.Log("Failed to validate lease for [" + agm.ToString() + "]: " + e.Message, WelreRex.Logging.ApplicationLogger.Severity.Error);
      }
      // Reached only after an exception. The agm's flags may already have been reset to false.
      return false;
    }
  }
}
