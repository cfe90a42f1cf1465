using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;
using WelreRex;

using System.Windows.Forms;

using GarlaRo;
using WelreRex.Logging;
using ArmadilloWizardLib.com.belnetix.services.LiveViewerService;

namespace ArmadilloWizardLib.Comm
{
	public class AGMStatusCache
	{

		public static string GenerateSource(string app)
		{

			// Reads environment variables; a missing one gives an empty part, e.g. "\name".
			string user = Environment.GetEnvironmentVariable("USERDOMAIN") + @"\" + Environment.GetEnvironmentVariable("USERNAME");
			return app + ", " + Application.ProductVersion + ": " + user;
		}

		#region AGM Caching


		/// <summary>
		/// internal helper class to pass agm, location and cache file params to the cache thread
		/// </summary>
		protected class AGM_and_Location
		{
			public AGM_and_Notes	AGM_and_Notes		= null;
			public string			Cache_File_Location	= "";
		}

		/// <summary>
		/// internal method to run in separate thread to write agm status to cache
		/// </summary>
		/// <param name="oagm_and_loc">should be of type AGM_and_Location</param>
		protected static void _WriteToCache(object oagm_and_loc)
		{
			FileStream	fs		= null;
			string		cache	= "";
			try
			{
				AGM_and_Location	agmandloc	= (AGM_and_Location)oagm_and_loc;
				cache							= agmandloc.Cache_File_Location;

				AGM_and_Notes	agm_and_notes	= agmandloc.AGM_and_Notes;

				if (!File.Exists(agmandloc.Cache_File_Location))
				{
					ApplicationLogger.Instance.Log("Creating AGM Status Cache: [" + cache + "]");
					// Created and closed at once so the append open below always finds a file.
					fs = File.Create(cache); 
					fs.Close();
				}

				ApplicationLogger.Instance.Log("Appending to AGM Status Cache: [" + cache + "]: " + agm_and_notes.ToString());

				fs					= new FileStream(agmandloc.Cache_File_Location, FileMode.Append, FileAccess.Write);

				string			l	= agm_and_notes.GenerateCacheString();
				StreamWriter	sw	= new StreamWriter(fs);
				sw.WriteLine(l);
				sw.BaseStream.Flush();
				sw.Close();

				// Cleared so the finally block does not flush and close a stream already closed
				// with the writer.
				fs					= null;
				return;
			}
			catch (Exception e)
			{
				ApplicationLogger.Instance.Log("Failed to write to AGM Status Cache [" + cache + "]:", e);
				return;
			}
			finally
			{
				if (fs != null)
				{
					fs.Flush();
					fs.Close();
				}
			}
		}

		/// <summary>
		/// public method that launches a background thread to cache an agm status.
		/// </summary>
		public static void WriteToCache(AGM_and_Notes agm_and_notes, string cache_file_location)
		{
			try
			{
				AGM_and_Location	agmandloc	= new AGM_and_Location();
				agmandloc.AGM_and_Notes			= agm_and_notes;
				agmandloc.Cache_File_Location	= cache_file_location;

				// Writes run on their own threads, so two writes to the same file can race and one
				// may fail on a file lock.
				System.Threading.Thread		thread	= new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(_WriteToCache));
				thread.IsBackground					= true;
				thread.Name							= "Write AGM Status Entry to Cache";
				thread.Start(agmandloc);
			}
			catch (Exception e)
			{
				ApplicationLogger.Instance.Log("Failed to start WriteToCache thread for AGM Status Cache [" + agm_and_notes.ToString() + "]", e);
			}
		}

		/// <summary>
		/// Deletes the cache file.
		/// </summary>
		/// <param name="cache_file_location">whole path to cache file (as defined by the application's settings.  should not be overridden).</param>
		public static void DeleteAGMStatusCache(string cache_file_location)
		{
			try
			{
				if (!File.Exists(cache_file_location))
				{
					// no cache exists
					return;
				}

				ApplicationLogger.Instance.Log("Deleting AGM Status Cache: [" + cache_file_location + "]");
				File.Delete(cache_file_location);
			}
			catch (Exception e)
			{
				ApplicationLogger.Instance.Log("Failed to Delete AGM Status Cache [" + cache_file_location + "]", e);
			}
		}

		/// <summary>
		/// Returns all the entries in a cache file.
		/// </summary>
		/// <param name="cache_file_location">whole path to cache file (as defined by the application's settings.  should not be overridden).</param>
		public static List<string> GetAGMStatusCacheEntries(string cache_file_location)
		{
			List<string>		entries			= new List<string>();
			try
			{
				if (File.Exists(cache_file_location))
				{
					string[]		lines			= File.ReadAllLines(cache_file_location);
					entries.AddRange(lines);
				}
			}
			catch (Exception e)
			{
				ApplicationLogger.Instance.Log("Failed to Retrieve AGM Status Cache Entries from [" + cache_file_location + "]", e);
			}
			return entries;
		}


		/// <summary>
		/// Updates the status of the passed AGM by submitting it to the web service's LiveViewerService.
		/// </summary>
		/// <param name="agm_and_notes">agm and notes to submit</param>
		protected static void _UpdateAGMStatus(AGM_and_Notes agm_and_notes)
		{
			AGMInfo	agm;
			try
			{
				// If this line throws, the catch reads AGM again and can throw past the handler.
				agm = agm_and_notes.AGM;

				ApplicationLogger.Instance.Log("Updating status for [" + agm.AGMName + "]. Retrieving database ID.");


				string				source	= agm_and_notes.Source;
				string				notes	= agm_and_notes.Notes;

				LiveViewerService	svc		= new LiveViewerService();
				AGMStatus			status	= new AGMStatus();

				status.Timestamp			= agm_and_notes.TimeStamp;
				status.AGMName				= agm.AGMName;
				status.Details				= notes;
				status.Latitude				= agm.GPSInfo.Latitude	;
				status.Longitude 			= agm.GPSInfo.Longitude ;
				status.Source 				= source;
				status.Details 				= notes;

				Result				result	= svc.AddAGMStatus(status);

				if (result.IsError)
				{
					throw new Exception(result.Message);
				}
				// A non-error result can still carry a message worth logging.
				if (result.Message.Length > 0)
				{
					ApplicationLogger.Instance.Log(status.AGMName + " status: " + result.Message);
				}
			}
			catch (Exception e)
			{
				ApplicationLogger.Instance.Log("Failed to update AGM status for [" + agm_and_notes.AGM.AGMName + "]: " + e.Message, ApplicationLogger.Severity.Warning);
				// Cached as when offline, so a refused or failed report is not lost.
				WriteToCache(agm_and_notes, agm_and_notes.CacheFileLocation);
			}
		}

		/// <summary>
		/// Public method for updating AGM status, or caching it when there is no internet connection.
		/// </summary>
		/// <param name="oagm">Should be of type AGM_and_Notes</param>
		public static void UpdateAGMStatus(object oagm)
		{
			try
			{
				AGM_and_Notes	agm_and_notes	= (AGM_and_Notes)oagm;
				// Only names starting with "HM-" in any case are reported or cached.
				if (!agm_and_notes.AGM.AGMName.ToUpper().StartsWith("HM-"))
				{
					ApplicationLogger.Instance.Log("Not an HM Timer Box. Ignoring status update.");
					return;
				}
				if (HM_Util.IsConnectedToInternet())
				{
					_UpdateAGMStatus(agm_and_notes);
				}
				else
				{
					ApplicationLogger.Instance.Log("No internet connection. Caching AGM status [" + agm_and_notes.ToString() + "]");
					WriteToCache(agm_and_notes, agm_and_notes.CacheFileLocation);
				}

			}
			catch (Exception e)
			{
				ApplicationLogger.Instance.Log("Failed to update AGM Status:", e);
			}

		}
		#endregion

		#region AGM_Notes_Entry

		public class AGM_and_Notes
		{
			public AGMInfo				AGM				= null;
			public DateTime				TimeStamp		= DateTime.Now;
			public string				Source			= "";
			public string				Notes			= "";
			public string				CacheFileLocation	= "";


			public AGM_and_Notes(AGMInfo agm, DateTime timestamp, string source, string notes, string cache_file_location)
			{
				AGM					= agm;
				TimeStamp			= timestamp;
				Source				= source;
				Notes				= notes;
				CacheFileLocation	= cache_file_location;
			}

			protected void _Clear()
			{
				AGM					= null;
				TimeStamp			= DateTime.Now;
				Source				= "";
				Notes				= "";
			}

			public AGM_and_Notes(string cache_string)
			{
				ParseFromCache(cache_string);
			}

			#region Cache Conversion
			/// <summary>
			/// Generates a string that can be cached
			/// </summary>
			public string GenerateCacheString()
			{
				// Requires an AGM, since name and position come from it.
				if (AGM == null)
				{
					throw new InvalidOperationException("Cannot Generate Cache String: No AGM");
				}

				StringBuilder		s	= new StringBuilder();
				s.Append(AGM.AGMName);
				s.Append(",");
				// Date and numbers are written in the invariant culture (round-trip forms), so no
				// culture's commas add fields and any culture reads them back.
				s.Append(TimeStamp.ToString("o", CultureInfo.InvariantCulture));
				s.Append(",");
				s.Append(Source);
				s.Append(",");
				s.Append(AGM.GPSInfo.Latitude.ToString("R", CultureInfo.InvariantCulture));
				s.Append(",");
				s.Append(AGM.GPSInfo.Longitude.ToString("R", CultureInfo.InvariantCulture));
				s.Append(",");
				s.Append(Notes);

				return s.ToString();
			}

			/// <summary>
			/// Parses a cache string and sets AGM, Datetime, Source and Notes appropriately.
			/// </summary>
			public void ParseFromCache(string s)
			{
				try
				{
					// divide string up into parts
					string[]	parts = s.Split(',');
					// Seven fields minimum because Source is read as two parts and Notes may be
					// empty, e.g. "HM-1,date,app, 1.0: user,lat,lon,".
					if (parts.Length < 7)
					{
						throw new InvalidDataException("Entry does not have enough values");
					}

					// clear out old values
					_Clear();

					// create new AGM
					AGM					= new AGMInfo  ();

					// load AGM values
					AGM.AGMName			= parts[0];

					this.TimeStamp		= DateTime.Parse(parts[1], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
					// GenerateSource puts one ", " into Source, so it takes two comma parts; a
					// Source without that comma shifts all later fields.
					this.Source			= parts[2] + "," + parts[3];
					AGM.GPSInfo.Latitude  = Convert.ToDouble(parts[4], CultureInfo.InvariantCulture);
					AGM.GPSInfo.Longitude = Convert.ToDouble(parts[5], CultureInfo.InvariantCulture);

					// load notes
					for (int i = 6 ; i < parts.Length ; ++i)
					{
						// Rejoins notes split at their own commas, so Notes may hold commas.
						if (Notes.Length > 0) Notes += ",";
						Notes += parts[i];
					}
					return;
				}
				catch (Exception e)
				{
					// Thrown on after logging, so the caller learns that the entry is bad.
					ApplicationLogger.Instance.Log("Failed to parse AGM Cache Entry [" + s + "]:", e);
					throw;
				}
			}
			#endregion

			/// <summary>
			/// Returns string representing agm and notes.
			/// </summary>
			public override string ToString()
			{
				if (AGM == null) return "NULL: " + Notes;
				return AGM.AGMName + ": " + Notes;
			}
		}
		#endregion

	}
}
