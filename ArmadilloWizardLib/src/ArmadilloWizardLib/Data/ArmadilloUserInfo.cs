/*
 * Keeps an in-memory map from user account to password hash, company IDs and roles, and loads it
 * from or saves it to the file at CacheLocation as one encoded line per user after a version
 * header line. Callers reach the one shared object through Instance, fill or query Cache through
 * the Set, Add and Is methods, then call PersistToCache to write it out or
 * RetrieveArmadilloUserInformationFromCache to replace it from disk. Each record passes through
 * UserInfo.GetCSVString on save and UserInfo.ParseCSVString on load, and every line goes through
 * HM_Encrypt with the same fixed arguments in both directions. Methods that change data create a
 * missing account entry, while query methods log and return false for an unknown account.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GarlaRo;

namespace ArmadilloWizardLib.Data
{
    /// <summary>
    /// Provides other Armadillo Suite applications the ability to read and write 
    /// user cache information
    /// </summary>
    public class ArmadilloUserInfo
    {
        /// <summary>
        /// Company ID checked by IsUserRenbeDexEmployee; a user counts as a member only if this
        /// value (1) is in their CompanyIDs.
        /// </summary>
        protected const int COMPANY_ID_RENBEDEX = 1;
		/// <summary>
		/// Written as the header line by PersistToCache; on load, higher versions are rejected and
		/// version 1 records are read without the password hash field.
		/// </summary>
		protected const int DATA_VERSION = 2;
        /// <summary>
        /// These three values are passed unchanged to every HM_Encrypt.Encrypt and
        /// HM_Encrypt.Decrypt call, so reading and writing use identical arguments.
        /// </summary>
        protected const string PASS_PHRASE = "PASSPHRASE_PLACEHOLDER";
        protected const string SALT = "SALT_PLACEHOLDER";
        protected const string INIT_VECTOR = "IV_PLACEHOLDER16";

        /// <summary>
        /// Created on first access to Instance; every later access returns this same object.
        /// </summary>
        private static ArmadilloUserInfo _instance;

        /// <summary>
        /// Keyed by UserAccount; loading replaces the contents, and a later line for the same
        /// account overwrites an earlier one.
        /// </summary>
        public Dictionary<string, UserInfo> Cache = new Dictionary<string, UserInfo>();
        public string CacheLocation = "";

        public static ArmadilloUserInfo Instance
        {
            // Creates the object on the first call; after that the same object is returned.
            get 
            {
                if (_instance == null)
                {
                    _instance = new ArmadilloUserInfo();
                }

                return _instance;
            }
        }

        /// <summary>
        /// One cache record. Its text form puts both counts before the company IDs and roles, so
        /// the parser knows where the ID list ends and the role list begins.
        /// </summary>
        public class UserInfo
        {
            /// <summary>
            /// Compared against the string's GetHashCode in IsPasswordValid; 0 is the default and
            /// the value ClearCacheForUser resets to.
            /// </summary>
            public int PasswordHash = 0;

            public string UserAccount = "";
            public List<int> CompanyIDs = new List<int>();
            public List<string> Roles = new List<string>();

            /// <summary>
            /// Commas inside the account name or role names are swapped for this token, so
            /// splitting on ',' finds only field separators.
            /// </summary>
            private const string COMMA_REPLACEMENT = "[COMMA]";

            public UserInfo()
            {
            }
            public UserInfo(string user_account)
            {
                UserAccount = user_account;
            }
            /// <summary>
            /// Example: account "a,b", hash 42, companies [1,5], roles ["Admin"] gives
            /// "a[COMMA]b,42,2,1,1,5,Admin", which is account, hash, company count, role count, the
            /// IDs, then the roles.
            /// </summary>
            internal string GetCSVString()
            {
                string temp = UserAccount.Replace(",", COMMA_REPLACEMENT);
                temp += "," + PasswordHash.ToString();
                temp += "," + CompanyIDs.Count.ToString();
                temp += "," + Roles.Count.ToString();

                foreach (int company_id in CompanyIDs)
                {
                    temp += "," + company_id.ToString();
                }

                foreach (string role in Roles)
                {
                    temp += "," + role.Replace(",", COMMA_REPLACEMENT);
                }

                return temp;
            }
            /// <summary>
            /// Reads fields by a running index in the order GetCSVString writes them; a line with
            /// fewer fields than its counts claim raises an exception for the caller to handle.
            /// </summary>
            internal void ParseCSVString(string s, int data_ver)
            {
                string[] strings = null;

                strings = s.Split(new char[] { ',' });
                int idx = 0;

                UserAccount = strings[idx++].Replace(COMMA_REPLACEMENT, ",");

				// Version 1 lines have no hash field, so "bob,1,0,3" parses as account bob, one
				// company [3] and no roles, leaving PasswordHash at 0.
				if (data_ver > 1)
				{
					PasswordHash = Convert.ToInt32(strings[idx++]);
				}

                // Both counts are read before either list, matching the write order.
                int num_companies = Convert.ToInt32(strings[idx++]);
                int num_roles = Convert.ToInt32(strings[idx++]);

                CompanyIDs.Clear();
                for (int i = 0; i < num_companies; i++)
                {
                    CompanyIDs.Add(Convert.ToInt32(strings[idx++]));
                }

                for (int i = 0; i < num_roles; i++ )
                {
                    Roles.Add(strings[idx++].Replace(COMMA_REPLACEMENT, ","));
                }
            }

            /// <summary>
            /// Returns true only when the string's GetHashCode equals the stored value; a null
            /// argument throws inside the try, which is logged and yields false.
            /// </summary>
            public bool IsPasswordValid(string s)
            {
                try
                {
                    return s.GetHashCode() == PasswordHash;
                }
                catch (Exception e)
                {
                    WelreRex.Logging.ApplicationLogger.Instance.Log("Failed to validate password: ", e);
                }
                return false;
            }

            /// <summary>
            /// Linear scan of CompanyIDs for an exact match.
            /// </summary>
            public bool IsInCompany(int id)
            {
                try
                {
                    foreach (int i in CompanyIDs)
                    {
                        if (i == id)
                        {
                            return true;
                        }
                    }

                }
                catch (Exception e)
                {
                    WelreRex.Logging.ApplicationLogger.Instance.Log("Failed to see if user was in the specified company:", e);
                }

                return false;
            }

            /// <summary>
            /// Comparison is case-insensitive and ignores surrounding whitespace, so " admin "
            /// matches a stored "ADMIN"; a null role throws and is logged, returning false.
            /// </summary>
            public bool IsInRole(string role)
            {
                try
                {
                    foreach (string s in Roles)
                    {
                        if (s.ToUpper().Trim() == role.ToUpper().Trim())
                        {
                            return true;
                        }
                    }

                }
                catch (Exception e)
                {
                    WelreRex.Logging.ApplicationLogger.Instance.Log("Failed to see if user was in the role [" + role + "]:", e);
                }

                return false;
            }

            /// <summary>
            /// Shows the account, company IDs and roles; the password hash is left out.
            /// </summary>
            public override string ToString()
            {
                List<string> strings = new List<string>();

                foreach (int i in CompanyIDs)
                {
                    strings.Add(i.ToString());
                }

                return this.UserAccount + ": Companies [" + string.Join(",", strings.ToArray())
                    + "], Roles [" + string.Join(",", this.Roles.ToArray()) + "]";
                
            }
        }

        /// <summary>
        /// Rejects the version before clearing Cache, so an unknown version keeps the current
        /// entries; a failure partway through the lines leaves Cache only partly refilled.
        /// </summary>
        private bool _RetrieveArmadilloUserInformationFromCache(StreamReader rdr, int data_ver)
        {
            if (data_ver > DATA_VERSION)
            {
                throw new Exception("Unknown cache file version: " + data_ver.ToString());
            }

            string temp_str = "";

            Cache.Clear();

            while (!rdr.EndOfStream)
            {
                // Each remaining line holds one record and is passed through HM_Encrypt.Decrypt
                // with the same arguments the writer used.
                temp_str = HM_Encrypt.Decrypt(rdr.ReadLine(), PASS_PHRASE, SALT,
					"SHA1", 3, INIT_VECTOR, 256);
                UserInfo ui = new UserInfo();
                ui.ParseCSVString(temp_str, data_ver);

                Cache[ui.UserAccount] = ui;
            }

            return true;
        }
        
        /// <summary>
        /// Adds an empty record for a new account so the caller can index Cache without a
        /// missing-key error.
        /// </summary>
        private void _EnsureUserInfoForUser(string user_account)
        {
            if (!Cache.ContainsKey(user_account))
            {
                Cache[user_account] = new UserInfo(user_account);
            }
        }
        /// <summary>
        /// Returns true both after a full load and when the file does not exist, and false only
        /// when opening, decoding or parsing throws.
        /// </summary>
        public bool RetrieveArmadilloUserInformationFromCache()
        {
            WelreRex.Logging.ApplicationLogger.Instance.Log(
                "Retrieving Armadillo User Information from Cache");

            // A missing file leaves Cache as it is and is not treated as a failure.
            if (!File.Exists(CacheLocation))
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    "Armadillo User Info Cache does not exist.", 
                    WelreRex.Logging.ApplicationLogger.Severity.EXCEPTION);
                return true;
            }

            FileStream fs = null;
            StreamReader rdr = null;

            try
            {
                fs = new FileStream(CacheLocation, FileMode.Open, FileAccess.Read);
                rdr = new StreamReader(fs);

                // The first line is the version header; it must be decoded before any records so
                // the parser knows whether hash fields are present.
                int data_ver = Convert.ToInt32(
					HM_Encrypt.Decrypt(rdr.ReadLine(), PASS_PHRASE, SALT, "SHA1", 3,
					INIT_VECTOR, 256));
                return _RetrieveArmadilloUserInformationFromCache(rdr, data_ver);
            }
            catch (Exception e)
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    "Error Parsing Cache File: " + e.Message + " " + e.StackTrace, 
                    WelreRex.Logging.ApplicationLogger.Severity.ERROR);
            }
            finally
            {
                // The reader's base stream is closed first, then the file stream, on both the
                // success and the failure path.
                if (rdr != null) { rdr.BaseStream.Close(); }
                if (fs != null) { fs.Close(); }
            }

            return false;
        }

        /// <summary>
        /// Returns true only after writing the header and every record; an empty cache returns
        /// false and leaves any existing file unchanged.
        /// </summary>
        public bool PersistToCache()
        {
            FileStream fs = null;
            StreamWriter wrtr = null;

            try
            {
                // Checked before the file is opened, because FileMode.Create would truncate the
                // existing file.
                if (Cache.Count == 0)
                {
                    WelreRex.Logging.ApplicationLogger.Instance.Log(
                        "No caches retrieved from internet. Keeping local file.",
                        WelreRex.Logging.ApplicationLogger.Severity.EXCEPTION);
                    return false;
                }

                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    "Saving Armadillo User Information to Cache");

                // FileMode.Create overwrites any existing file, so the whole cache is rewritten
                // each time.
                fs = new FileStream(CacheLocation, FileMode.Create, FileAccess.Write);
                wrtr = new StreamWriter(fs);

                // The version header is written first so a reader can pick the matching record
                // format.
                string temp_str = HM_Encrypt.Encrypt(
					DATA_VERSION.ToString(), PASS_PHRASE, SALT, "SHA1", 3,
					INIT_VECTOR, 256);
                wrtr.WriteLine(temp_str);

                foreach (string k in Cache.Keys)
                {
                    temp_str = HM_Encrypt.Encrypt(
						Cache[k].GetCSVString(), PASS_PHRASE, SALT, "SHA1", 3,
						INIT_VECTOR, 256);
                    wrtr.WriteLine(temp_str);
                    // Flushing after each record pushes the header and the records written so far
                    // out to the file.
                    wrtr.Flush();
                }

                return true;
            }
            catch (Exception e)
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    "Error Saving to Cache File: " + e.Message + " " + e.StackTrace,
                    WelreRex.Logging.ApplicationLogger.Severity.ERROR);
            }
            finally
            {
                if (wrtr != null) { wrtr.BaseStream.Close(); }
                if (fs != null) { fs.Close(); }
            }

            return false;
        }
        /// <summary>
        /// Keeps the account's entry but resets hash, companies and roles, so the account is still
        /// written by PersistToCache with empty lists.
        /// </summary>
        public void ClearCacheForUser(string user)
        {
            try
            {
                if (Cache.ContainsKey(user))
                {
                    Cache[user].PasswordHash = 0;
                    Cache[user].CompanyIDs.Clear();
                    Cache[user].Roles.Clear();
                }
            }
            catch (Exception e)
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    "Failed to clear Armadillo User Settings for user [" + user + "]",
                    e);
            }
        }
        /// <summary>
        /// Stores the value as given; IsPasswordValid matches it only if the caller computed it as
        /// the password string's GetHashCode.
        /// </summary>
        public void SetUserPasswordHash(string user_account, int password_hash)
        {
            try
            {
                _EnsureUserInfoForUser(user_account);

                Cache[user_account].PasswordHash = password_hash;
            }
            catch (Exception e)
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    "Could not set password hash for [" + user_account + "]", e);
            }
        }
        public void AddCompanyToUser(string user_account, int company_id)
        {
            try
            {
                _EnsureUserInfoForUser(user_account);

                // Skips IDs the user already has, so a company ID appears at most once per user.
                if (!Cache[user_account].CompanyIDs.Contains(company_id))
                {
                    Cache[user_account].CompanyIDs.Add(company_id);
                }
            }
            catch (Exception e)
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    "Could not add company [" + company_id.ToString() + "] to user [" + 
                    user_account + "]", e);
            }
        }
        public void AddRoleToUser(string user_account, string role)
        {
            try
            {
                _EnsureUserInfoForUser(user_account);

                // This check is case-sensitive while IsInRole is not, so "Admin" and "ADMIN" can
                // both be stored.
                if (!Cache[user_account].Roles.Contains(role))
                {
                    Cache[user_account].Roles.Add(role);
                }
            }
            catch (Exception e)
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    "Could not add role [" + role + "] to user [" +user_account + "]", e);
            }
        }

        public bool IsUserRenbeDexEmployee(string user_account)
        {
            try
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    "Validating user company membership [" + user_account + "]");

                if (Cache.ContainsKey(user_account))
                {
                    // Membership is tested only against the fixed company ID constant (1).
                    bool in_company = Cache[user_account].IsInCompany(COMPANY_ID_RENBEDEX);
                    if (in_company)
                    {
                        WelreRex.Logging.ApplicationLogger.Instance.Log(
                            "User is a RenbeDex employee...");
                    }
                    return in_company;
                }
                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    "There is no company information for [" + user_account + "]", 
                    WelreRex.Logging.ApplicationLogger.Severity.ERROR);
                return false;
            }
            catch (Exception e)
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    "Failed to validate company membership for [" + user_account + "]: " +
                    e.Message,
                    WelreRex.Logging.ApplicationLogger.Severity.ERROR);
            }

            return false;
        }

        public bool IsUserInRole(string user_account, string role)
        {
            try
            {
                // An unknown account is logged as an error and yields false rather than creating
                // an entry.
                if (Cache.ContainsKey(user_account))
                {
                    return Cache[user_account].IsInRole(role);
                }
                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    "There is no role information for [" + user_account + "]",
                    WelreRex.Logging.ApplicationLogger.Severity.ERROR);
                return false;
            }
            catch (Exception e)
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    "Failed to validate role for [" + user_account + "]: " +
                    e.Message,
                    WelreRex.Logging.ApplicationLogger.Severity.ERROR);
            }

            return false;
        }

        public bool IsUserInRole(string user_account, Armadillo_Util.ArmadilloRole role)
        {
            try
            {
                // Turns the enum member name into the role text by replacing underscores with
                // spaces, so a member named Foo_Bar is checked as "Foo Bar".
                string temp_role = role.ToString().Replace("_", " ");
                return IsUserInRole(user_account, temp_role);
            }
            catch (Exception e)
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    "Failed to validate role for [" + user_account + "]: " +
                    e.Message,
                    WelreRex.Logging.ApplicationLogger.Severity.ERROR);
            }

            return false;
        }

        public bool IsUserPasswordValid(string user_account, string pwd)
        {
            try
            {
                if (Cache.ContainsKey(user_account))
                {
                    // Delegates to UserInfo.IsPasswordValid; an account missing from Cache is
                    // logged and rejected.
                    return Cache[user_account].IsPasswordValid(pwd);
                }
                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    "There is no user information for [" + user_account + "]",
                    WelreRex.Logging.ApplicationLogger.Severity.ERROR);
                return false;
                }
            catch (Exception e)
            {
                WelreRex.Logging.ApplicationLogger.Instance.Log(
                    "Failed to validate password for [" + user_account + "]: " +
                    e.Message,
                    WelreRex.Logging.ApplicationLogger.Severity.ERROR);
            }

            return false;
        }
    }
}
