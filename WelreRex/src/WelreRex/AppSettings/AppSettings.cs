/*
 * Keeps a process-wide dictionary of named settings and stores it as one XML file under the user's
 * documents folder. A lazily created single instance builds the file path in its constructor.
 * Callers read and write values through the string indexer and call Load or Save explicitly, since
 * neither runs on its own. Save writes each non-null value with its runtime type name, and Load
 * uses that name to choose a typed XML reader, falling back to XmlSerializer for types outside the
 * built-in list. Load clears the dictionary first, so values set before Load are discarded rather
 * than merged.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using WelreRex.Logging;
using System.Drawing;

namespace WelreRex.AppSettings
{
    /// <summary>
    /// Instance constructs this base type itself, so overriding _ConstructPaths changes nothing for
    /// code that goes through Instance.
    /// </summary>
    public class AppSettings
    {
        #region Private Methods

        /// <summary>
        /// Constructs the pathing information for the application settings file
        /// </summary>
        /// <remarks>Splitting into a virtual method provides an API point for future changes if necessary</remarks>
        protected virtual void _ConstructPaths()
        {
            // GetFileName keeps only the last path segment of the product name, so it can serve as
            // one folder name and as part of a file name.
            _applicationName = Path.GetFileName(Application.ProductName);
            // Example: a product name of Foo gives "AppSettings - Foo.xml", replacing the field's
            // default file name.
            AppSettingsFileName = "AppSettings - " + _applicationName + ".xml";

            // The Personal special folder is the user's documents folder; the full path becomes
            // documents folder, company folder, application name, then file name.
            _appSettingsFilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // Appends a separator only when one is missing, so the root never ends with a doubled
            // separator.
            if (!_appSettingsFilePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                _appSettingsFilePath += Path.DirectorySeparatorChar;

            _appSettingsFilePath = Path.Combine(_appSettingsFilePath, _companyFolder);
            _appSettingsFilePath = Path.Combine(_appSettingsFilePath, _applicationName);
            _appSettingsFilePath = Path.Combine(_appSettingsFilePath, AppSettingsFileName);

            // The folder chain is created here, during construction, so Save can open the file
            // without creating directories; CreateDirectory makes every missing level.
            string newPath = Path.GetDirectoryName(_appSettingsFilePath);
            if (!Directory.Exists(newPath))
                Directory.CreateDirectory(newPath);

            _appSettingsFileInfo = new FileInfo(_appSettingsFilePath);
        }

        #endregion

        #region Private Data
        /// <summary>
        /// Holds values as boxed objects keyed by exact, case-sensitive name; null values can be
        /// stored, but Save leaves them out of the file.
        /// </summary>
        private Dictionary<string, object> _settings = new Dictionary<string, object>();

        protected string _applicationName = "";
        /// <summary>
        /// Read only when the path is built, so changing it afterwards does not move the file.
        /// </summary>
        protected string _companyFolder = DEFAULT_COMPANY_FOLDER;

        /// <summary>
        /// Overwritten with the product-based name in _ConstructPaths, so this default is only
        /// visible before construction finishes.
        /// </summary>
        public string AppSettingsFileName = DEFAULT_SETTINGS_FILE_NAME;
        /// <summary>
        /// Created on first access of Instance and reused for the rest of the process.
        /// </summary>
        private static AppSettings _instance;

        /// <summary>
        /// File info object created at runtime when the path is constructed
        /// Call "Refresh()" on this to force an update
        /// </summary>
        protected FileInfo _appSettingsFileInfo;

        protected string _appSettingsFilePath = "";

        #endregion

        #region Protected Constants

        /// <summary>
        /// Version of the application settings XML schema.
        /// Increment this value if a change is necessary to the XML layout
        /// of the settings config file.  Allows for backwards-compatibility
        /// to recognize older versions of the file
        /// </summary>
        protected const int APPSETTINGS_VERSION = 1;

        /// <summary>
        /// Default company folder underneath the "Documents" folder where settings will be saved
        /// </summary>
        protected const string DEFAULT_COMPANY_FOLDER = "ELBELIA";

        /// <summary>
        /// Root node name of the settings XML file.
        /// READ ONLY once the file has been saved
        /// </summary>
        protected const string DEFAULT_SETTINGS_FOLDER = "AppSettings";

        /// <summary>
        /// Default application settings file name
        /// </summary>
        protected const string DEFAULT_SETTINGS_FILE_NAME = "settings.xml";

        #endregion

        #region Public Methods

        public static AppSettings Instance
        {
            get
            {
                // The first access builds the path and creates its folders as a side effect; later
                // accesses return the same object.
                if (_instance == null)
                    _instance = new AppSettings();

                return _instance;
            }
        }

        protected AppSettings()
        {
            // Calls the virtual path builder from the base constructor, so an override runs before
            // any derived constructor body and cannot rely on fields that body sets.
            _ConstructPaths();
        }

        /// <summary>
        /// Enables the developer to set and get a setting value directly
        /// without relying on property accessors to do the heavy lifting
        /// </summary>
        /// <param name="key">Name identifier of the setting</param>
        /// <returns></returns>
        public object this[string key]
        {
            get
            {
                // A missing key gives null, the same as a key stored with null, so use Contains to
                // tell the two apart.
                if (_settings.ContainsKey(key))
                    return _settings[key];
                else
                    return null;
            }
            set
            {
                // Adds or replaces the value in memory only; nothing reaches disk until Save.
                _settings[key] = value;
            }
        }

        /// <summary>
        /// Returns the number of application settings available
        /// </summary>
        public int Count
        {
            get
            {
                return _settings.Count;
            }
        }

        /// <summary>
        /// Returns true of the given setting is contained in the application
        /// settings collection
        /// </summary>
        /// <param name="key">Name of setting item</param>
        /// <returns></returns>
        public bool Contains(string key)
        {
            return _settings.ContainsKey(key);
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Decides, by full type name, which values are stored as plain element text: string, bool,
        /// short, int, long, double, float, decimal, DateTime and Color. Any other name goes
        /// through XmlSerializer on both save and load.
        /// </summary>
        private bool _SupportsType(string t)
        {
            if (t == typeof(string).FullName)
                return true;

            if (t == typeof(bool).FullName)
                return true;

            if (t == typeof(short).FullName || t == typeof(Int32).FullName || t == typeof(long).FullName)
                return true;

            if (t == typeof(double).FullName || t == typeof(float).FullName || t == typeof(long).FullName
                || t == typeof(double).FullName || t == typeof(decimal).FullName)
                return true;

            if (t == typeof(DateTime).FullName)
                return true;

            if (t == typeof(Color).FullName)
                return true;

            return false;
        }

        private bool _SupportsType(object o)
        {
            // Calls GetType on the value, so the value must not be null; Save skips nulls before
            // calling this.
            return this._SupportsType(o.GetType().FullName);
        }

        /// <summary>
        /// Expects the reader on a Setting start element and, on success, leaves it on the node
        /// after that Setting's end tag, which Load's loop relies on. It returns false when no
        /// value could be produced, so the caller stores nothing for that key.
        /// </summary>
        private bool _ReadValue(string type, XmlReader xml, out object o)
        {
            o = null;

            if (!_SupportsType(type))
            {
                // Steps from the Setting start onto its child, the element XmlSerializer wrote
                // during Save.
                xml.Read();
                Type t = Type.GetType(type);
                // Type.GetType without an assembly name searches only the calling assembly and the
                // core library, so this retries with a System.Drawing assembly-qualified name.
                if (t == null)
                    t = Type.GetType(type + ", System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a");

                if (t != null)
                {
                    System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(t);
                    // Deserialize consumes the child element, leaving the reader on the Setting
                    // end tag.
                    o = ser.Deserialize(xml);
                }
                else
                    xml.Skip();
                // Moves past the Setting end tag so the next Setting becomes current.
                xml.Read();
                // When the type cannot be resolved, the element is skipped and false is returned,
                // so that setting is dropped without an exception.
                return t != null;
            }

            // Each ReadElementContentAs call reads the whole Setting element's text and moves past
            // its end tag. Text that does not parse as the type throws, and Load catches that for
            // each setting separately.
            if (type == typeof(string).FullName)
            {
                o = xml.ReadElementContentAsString();
                return true;
            }

            if (type == typeof(bool).FullName)
            {
                o = xml.ReadElementContentAsBoolean();
                return true;
            }

            if (type == typeof(Int32).FullName)
            {
                o = xml.ReadElementContentAsInt();
                return true;
            }

            if (type == typeof(short).FullName)
            {
                // The value is read as an int and narrowed to short, so the stored value is a
                // boxed short that matches the type Save recorded.
                o = (short)xml.ReadElementContentAsInt();
                return true;
            }

            if (type == typeof(long).FullName)
            {
                o = xml.ReadElementContentAsLong();
                return true;
            }

            if (type == typeof(double).FullName)
            {
                o = xml.ReadElementContentAsDouble();
                return true;
            }

            if (type == typeof(float).FullName)
            {
                o = xml.ReadElementContentAsFloat();
                return true;
            }

            if (type == typeof(decimal).FullName)
            {
                o = xml.ReadElementContentAsDecimal();
                return true;
            }

            if (type == typeof(DateTime).FullName)
            {
                o = xml.ReadElementContentAsDateTime();
                return true;
            }

            if (type == typeof(Color).FullName)
            {
                // Save stores colors as HTML text, such as a color name or a #RRGGBB form, and
                // ColorTranslator turns that text back into a Color.
                string html = xml.ReadElementContentAsString();
                o = ColorTranslator.FromHtml(html);
                return true;
            }

            return false;
        }

        private void _ProcessVersion(int ver, XmlReader xml)
        {
            // Only logs the older schema version as a warning; it changes neither the reader nor
            // the settings.
            ApplicationLogger.Instance.Log("Processing Prior Application Settings Version [" + ver + "]", ApplicationLogger.Severity.Warning);
        }
        #endregion

        #region Main Methods

        public bool SettingsFileExists()
        {
            // Checks the disk on every call against the path built at construction.
            return File.Exists(_appSettingsFilePath);
        }

        /// <summary>
        /// Loads the Application Settings configuration file from persistent storage.
        /// </summary>
        /// <returns></returns>
        public bool Load()
        {
            XmlReader xml = null;

            try
            {
                ApplicationLogger.Instance.Log("Loading Application Settings from [" + _appSettingsFilePath + "]");

                // The clear happens before the file check, so a missing file leaves the collection
                // empty, and a failed parse leaves only the settings read before the failure.
                _settings.Clear();

                if (!SettingsFileExists())
                {
                    ApplicationLogger.Instance.Log("No application settings are present.");
                    return false;
                }

                // With comments and whitespace ignored, the name checks below land on elements
                // rather than on whitespace text.
                XmlReaderSettings xmlSettings = new XmlReaderSettings();
                xmlSettings.IgnoreComments = true;
                xmlSettings.IgnoreWhitespace = true;
                xml = XmlTextReader.Create(_appSettingsFilePath, xmlSettings);

                // MoveToContent lands on the root element, and Read steps into its first child,
                // which is Version in a file written by Save.
                xml.MoveToContent();
                xml.Read();

                while (!xml.EOF)
                {
                    // End tags and other non-start nodes are stepped over one at a time.
                    if (!xml.IsStartElement())
                        xml.Read();
                    else if (xml.Name == "Version")
                    {
                        // Consumes the whole Version element and moves to its next sibling.
                        int ver = xml.ReadElementContentAsInt();
                    }
                    else if (xml.Name == "Values")
                    {
                        // Steps into the first Setting; an empty Values element leads straight to
                        // a non-Setting node, which the name check turns away.
                        xml.Read();

                        while (!xml.EOF)
                        {
                            // Stops at the first node not named Setting, normally the Values end
                            // tag, which the outer loop then steps over.
                            if (xml.Name != "Setting")
                                break;

                            string curSetting = "<unknown>";
                            string type = "";
                            // Depth of the Setting element, used by the recovery loop to find
                            // where this setting ends.
                            int depth = xml.Depth;

                            try
                            {
                                // Attributes are read by name, so their order in the file does not
                                // matter; MoveToElement then returns to the element so the value
                                // readers start from there.
                                xml.MoveToAttribute("Key");
                                curSetting = xml.Value;

                                xml.MoveToAttribute("Type");
                                type = xml.Value;

                                xml.MoveToElement();

                                object o = null;
                                if (_ReadValue(type, xml, out o))
                                    _settings[curSetting] = o;
                            }
                            catch (Exception ex)
                            {
                                // The failing setting is logged and left out, and later settings
                                // still load.
                                ApplicationLogger.Instance.Log("- Failed to parse setting [" + curSetting + "]", ApplicationLogger.Severity.Warning);

                                // Every reader above moves off the Setting start before it can
                                // fail, so this reads past what is left of the failing Setting
                                // (its content or closing tag) and stops at the node after it.
                                while (!xml.EOF && (xml.Depth > depth || (xml.Depth == depth && xml.NodeType == XmlNodeType.EndElement)))
                                    xml.Read();
                            }
                        }
                    }
                    else
                    {
                        // Unknown elements are logged and entered with Read instead of skipped, so
                        // their child elements are visited and logged too.
                        ApplicationLogger.Instance.Log("Unknown node: [" + xml.Name + "]", ApplicationLogger.Severity.Warning);
                        xml.Read();
                    }
                }

                xml.Close();

                return true;
            }
            catch (Exception ex)
            {
                // Any failure outside a single setting, such as malformed XML, ends the load with
                // false.
                ApplicationLogger.Instance.Log("Failed to load Application Settings: " + ex.Message, ApplicationLogger.Severity.Error);
            }
            finally
            {
                // Also closes the reader when an early return or an exception leaves the try
                // block.
                if (xml != null)
                {
                    xml.Close();
                    xml = null;
                }
            }

            return false;
        }

        /// <summary>
        /// Writes the whole collection and replaces any existing file. The root AppSettings element
        /// holds Version and Values, and each setting becomes a Setting element with Key and Type
        /// attributes and the value as content. For example, key Width holding int 640 is written
        /// with Type System.Int32 and text 640.
        /// </summary>
        public void Save()
        {
            XmlTextWriter xml = null;

            try
            {
                ApplicationLogger.Instance.Log("Saving Application Settings to [" + _appSettingsFilePath + "]");

                // XmlTextWriter creates or truncates the file; its folder was already made when
                // the path was built.
                xml = new XmlTextWriter(_appSettingsFilePath, Encoding.UTF8);
                xml.Formatting = Formatting.Indented;

                // Start Doc
                xml.WriteStartDocument();

                // Write nodes
                xml.WriteStartElement(DEFAULT_SETTINGS_FOLDER);

                // Version section
                xml.WriteStartElement("Version");
                xml.WriteValue(APPSETTINGS_VERSION);
                xml.WriteEndElement();

                // Setting Values
                xml.WriteStartElement("Values");
                foreach (string key in _settings.Keys)
                {
                    // Nulls are left out, so after a Save and Load a key that was set to null is
                    // gone and Contains returns false for it.
                    if (_settings[key] == null)
                        continue;

                    xml.WriteStartElement("Setting");

                    xml.WriteStartAttribute("Key");
                    xml.WriteValue(key);
                    xml.WriteEndAttribute();

                    xml.WriteStartAttribute("Type");
                    // Writes the type's name, for example System.Int32, which Load compares
                    // against the same names to choose a reader.
                    xml.WriteValue(_settings[key].GetType().ToString());
                    xml.WriteEndAttribute();

                    if (_SupportsType(_settings[key]))
                    {
                        if (_settings[key].GetType() == typeof(Color))
                        {
                            Color c = (Color)_settings[key];
                            // Color is written as HTML text rather than through WriteValue, and
                            // Load reads it back with ColorTranslator.FromHtml.
                            xml.WriteValue(ColorTranslator.ToHtml(c));
                        }
                        else
                            xml.WriteValue(_settings[key]);
                    }
                    else
                    {
                        // Other types are written as a nested element by XmlSerializer, which
                        // needs a public type with a parameterless constructor; Load resolves the
                        // type again from the Type attribute.
                        System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(_settings[key].GetType());
                        ser.Serialize(xml, _settings[key]);
                    }
                    // Closes the Setting element after its text or its nested serialized element.
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();

                // End Nodes
                xml.WriteEndElement();

                // End doc
                xml.WriteEndDocument();

                // Done
                xml.Flush();
                xml.Close();

                xml = null;
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown, so callers see the failure, unlike Load,
                // which returns false.
                ApplicationLogger.Instance.Log("Failed to save Application Settings: " + ex.Message, ApplicationLogger.Severity.Error);

                throw ex;
            }
            finally
            {
                if (xml != null)
                {
                    xml.Close();
                    xml = null;
                }
            }
        }

        #endregion
    }
}
