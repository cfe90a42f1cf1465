/*
 * Defines themes as named color sets stored in .aat files, a single manager that holds them, and
 * list view owner-draw handlers that paint with the current theme. An ApplicationTheme keeps its
 * colors in a serializable ThemeData, and each property setter writes through and marks the theme
 * dirty. Setting Name also sets FileName to the name plus ".aat". Save writes an int version and
 * then the ThemeData to FullPath + FileName, and Load reads them back in that order. The manager
 * pushes its directory into themes on Add and Replace, and raises ThemeChanged when CurrentTheme
 * changes, including for the preview copies ChangeColor builds.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using System.IO;
using System.Drawing;
using System.Globalization;

using System.Reflection;
using System.Linq;

using WelreRex.Logging;


namespace GarlaRo.Themes
{
    /// <summary>
    /// Wraps one ThemeData, the dirty flag and the file location. Save, Load and DeleteFile all
    /// build the path by concatenating FullPath and FileName, so FullPath has to end with a
    /// directory separator.
    /// </summary>
    public class ApplicationTheme : IComparable<ApplicationTheme>
    {
        /// <summary>
        /// Data holder to be serialized for a theme
        /// </summary>
        [Serializable]
        protected class ThemeData
        {
            /// <summary>
            /// Stored with the colors, so after Load the theme's Name comes from the file contents
            /// and not from the file name.
            /// </summary>
            public string Name = "New Theme";
            public Color BackColor = Color.PaleGoldenrod;
            public Color ForeColor = Color.Black;

            /// <summary>
            /// Exposed as the property MenuBackTopColor. Copy and ChangeColor work with property
            /// names, while the serialized data uses this field name.
            /// </summary>
            public Color MenuBackColor = Color.PaleGoldenrod;
            public Color MenuBackBottomColor = Color.DarkKhaki;
            public Color MenuForeColor = Color.Black;
            public Color MenuForeColorDisabled = Color.Silver;

            public Color ChartColorBottom = Color.Lavender;
            public Color ChartColorTop = Color.AliceBlue;

            public Color ProgressBarColorLeft = Color.Firebrick;
            public Color ProgressBarColorRight = Color.BurlyWood;

            public Color ButtonColor = Color.LightYellow;
            public Color ButtonColorPressed = Color.Gold;

            public Color InfoPaneColor = Color.AliceBlue;
            public Color InfoPaneTextColor = Color.Black;

            public Color JobNodeHighlight = Color.AliceBlue;
            public Color JobNodeForeColor = Color.Black;

            public Color SiteNodeHighlight = Color.Transparent;
            public Color SiteNodeForeColor = Color.ForestGreen;

            public Color PassNodeHighlight = Color.Transparent;
            public Color PassNodeForeColor = Color.Firebrick;

            /// <summary>
            /// The field name is spelled differently from its property PassInfoNodeHighlight.
            /// BinaryFormatter records field names, so renaming this field changes what is written
            /// to and expected from theme files.
            /// </summary>
            public Color PassInfoNodeHightlight = Color.Transparent;
            public Color PassInfoNodeForeColor = Color.DarkSlateGray;

            public Color AGMNodeHighlight = Color.Transparent;
            public Color AGMNodeForeColor = Color.MediumBlue;

            public Color ListHighlightBackColor = Color.SaddleBrown;
            public Color ListHighlightForeColor = Color.WhiteSmoke;
            public Color ListErrorBackColor = Color.Red;
            public Color ListErrorForeColor = Color.White;

            public Color DetectedPassLineColor = Color.Black;
            public Color SelectedPassLineColor = Color.Chartreuse;

            public Color ListBoxProgressColor = Color.Maroon;
            public Color ListBoxBackColor = Color.White;

            public Color LinkColor = Color.Blue;

            public Color DataEntryBackColor = Color.White;
            public Color DataEntryBackColorReadOnly = Color.Cornsilk;
            public Color ButtonForeColor = Color.Black;
            public Color AttentionColor = Color.Red;

            public Color ZoomBoxColor = Color.Green;

            public Color PassFileColor = Color.DarkGray;
            public Color PassFileColorSelected = Color.Black;

            public Color MeasureLineColor = Color.Black;

            public Color GraphMFLXColor = Color.Red;
            public Color GraphMFLYColor = Color.Green;
            public Color GraphMFLZColor = Color.Purple;

            public Color GraphAntAmpColor = Color.RoyalBlue;
            public Color GraphAntColor = Color.CadetBlue;
            public Color GraphAntColor2 = Color.DarkMagenta;
            public Color GraphAntColor3 = Color.CornflowerBlue;

            public Color GraphGeoColor = Color.Gray;
            public Color GraphGeoColor2 = Color.Black;
            public Color GraphGeoColor3 = Color.Purple;
        }

        /// <summary>
        /// Restricts reading of theme files to the types a theme file holds
        /// </summary>
        private sealed class ThemeDataBinder : SerializationBinder
        {
            /// <summary>
            /// Matches on the full type name alone and ignores assemblyName. Only ThemeData, Color,
            /// int and string resolve. Any other type throws a SerializationException, which leaves
            /// Deserialize and is rewrapped by Load's catch.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(ThemeData).FullName)
                {
                    return typeof(ThemeData);
                }
                if (typeName == typeof(Color).FullName)
                {
                    return typeof(Color);
                }
                if (typeName == typeof(int).FullName)
                {
                    return typeof(int);
                }
                if (typeName == typeof(string).FullName)
                {
                    return typeof(string);
                }
                throw new SerializationException("Type not allowed in theme file: " + typeName);
            }
        }


        /// <summary>
        /// Dirty flag tells if there are modifications since load or create
        /// </summary>
        protected bool _Dirty = false;

        /// <summary>
        /// Structure of theme data
        /// </summary>
        protected ThemeData _data = new ThemeData();



        /// <summary>
        /// Current version. Allow for supporting read of older version files
        /// </summary>
        private const int VERSION = 3;

        /// <summary>
        /// Default theme file extension
        /// </summary>
        public const string DEFAULT_EXT = ".aat";

        /// <summary>
        /// Default constructor
        /// </summary>
        public ApplicationTheme()
        {
            // _data.Name starts as "New Theme", so this empty value is a real change and goes
            // through the setter. As a result FileName becomes "" and the theme starts dirty.
            // Save, Load and DeleteFile all refuse to run until the theme is given a name.
            Name = "";
        }

        /// <summary>
        /// Create a theme and load it from the given filename.
        /// Name is used from the file and loaded.
        /// </summary>
        public ApplicationTheme(string filename) 
        {
            // The directory gets a trailing separator because Save, Load and DeleteFile join
            // FullPath and FileName with no separator.
            this.FullPath = Path.GetDirectoryName(filename)+Path.DirectorySeparatorChar;
            // Setting the name also sets FileName to name + ".aat". As the first non-empty name,
            // it is also recorded as the original file, so a later rename deletes it on Save.
            // The default name is cleared first, so a file named "New Theme" still sets FileName.
            _data.Name = null;
            Name = Path.GetFileNameWithoutExtension(filename);
        }


        /// <summary>
        /// Readonly - tells if there are modifications since load or create
        /// </summary>
        public bool Dirty
        {
            get { return _Dirty; }
        }

        /// <summary>
        /// The file name that was last on disk for this theme, with "" meaning none is recorded.
        /// Save deletes this file after a rename, and Copy clears it so a copy never deletes
        /// anything.
        /// </summary>
        protected string _originalFilename = "";

        protected string _FileName = "";
        /// <summary>
        /// Name of file for this theme
        /// </summary>
        public string FileName
        {
            get { return _FileName; }
            // Records only the first value assigned while _originalFilename is empty; later
            // assignments change FileName alone. Example: a theme loaded from Dark.aat and then
            // renamed to Night has FileName "Night.aat" and _originalFilename "Dark.aat" until
            // Save runs.
            protected set 
            {
                _FileName = value;
                if (_originalFilename == "")
                {
                    _originalFilename = value;
                }
            }
        }

        protected string _FullPath = "";
        /// <summary>
        /// Path to theme file
        /// </summary>
        public string FullPath
        {
            get { return _FullPath; }
            // Assigned directly by the filename constructor. The manager later overwrites it from
            // Add, Replace and SetFullPath.
            set { _FullPath = value; }
        }


        public string Name
        {
            get
            {
                return _data.Name;
            }
            set
            {
                // Uses exact ordinal comparison, so a change in case only, such as "dark" to
                // "Dark", counts as a new name and gives a new FileName. An identical value
                // returns early without marking the theme dirty.
                if (value == _data.Name)
                {
                    return;
                }
                _data.Name = value;
                if (value == "")
                {
                    FileName = "";
                }
                else
                {
                    // The name is used unchanged as the file name, so "Night" becomes "Night.aat".
                    FileName = value + DEFAULT_EXT;
                }
                _Dirty = true;
            }
        }

        /// <summary>
        /// Every color setter below marks the theme dirty, even when it assigns the same color
        /// again. Copy picks up all public Color properties by reflection, so a new property added
        /// here is copied with no further change.
        /// </summary>
        public Color ZoomBoxColor
        {
            get { return _data.ZoomBoxColor; }
            set { _data.ZoomBoxColor = value; _Dirty = true; }
        }
        public Color BackColor
        {
            get { return _data.BackColor; }
            set { _data.BackColor = value; _Dirty = true; }
        }
        public Color ForeColor
        {
            get { return _data.ForeColor; }
            set { _data.ForeColor = value; _Dirty = true; }
        }
        /// <summary>
        /// Backed by the ThemeData field MenuBackColor. ChangeColor must be given this property
        /// name, not the field name.
        /// </summary>
        public Color MenuBackTopColor
        {
            get { return _data.MenuBackColor; }
            set { _data.MenuBackColor = value; _Dirty = true; }
        }
        public Color MenuBackBottomColor
        {
            get { return _data.MenuBackBottomColor; }
            set { _data.MenuBackBottomColor = value; _Dirty = true; }
        }
        public Color MenuForeColor
        {
            get { return _data.MenuForeColor; }
            set { _data.MenuForeColor = value; _Dirty = true; }
        }
        public Color ChartColorBottom
        {
            get { return _data.ChartColorBottom; }
            set { _data.ChartColorBottom = value; _Dirty = true; }
        }
        public Color ChartColorTop
        {
            get { return _data.ChartColorTop; }
            set { _data.ChartColorTop = value; _Dirty = true; }
        }
        public Color ProgressBarColorLeft
        {
            get { return _data.ProgressBarColorLeft; }
            set { _data.ProgressBarColorLeft = value; _Dirty = true; }
        }
        public Color ProgressBarColorRight
        {
            get { return _data.ProgressBarColorRight; }
            set { _data.ProgressBarColorRight = value; _Dirty = true; }
        }
        public Color ButtonColor
        {
            get { return _data.ButtonColor; }
            set { _data.ButtonColor = value; _Dirty = true; }
        }
        public Color ButtonColorPressed
        {
            get { return _data.ButtonColorPressed; }
            set { _data.ButtonColorPressed = value; _Dirty = true; }
        }
        public Color InfoPaneColor
        {
            get { return _data.InfoPaneColor; }
            set { _data.InfoPaneColor = value; _Dirty = true; }
        }
        public Color InfoPaneTextColor
        {
            get { return _data.InfoPaneTextColor; }
            set { _data.InfoPaneTextColor = value; _Dirty = true; }
        }
        public Color JobNodeHighlight
        {
            get { return _data.JobNodeHighlight; }
            set { _data.JobNodeHighlight = value; _Dirty = true; }
        }
        public Color JobNodeForeColor
        {
            get { return _data.JobNodeForeColor; }
            set { _data.JobNodeForeColor = value; _Dirty = true; }
        }
        public Color SiteNodeHighlight
        {
            get { return _data.SiteNodeHighlight; }
            set { _data.SiteNodeHighlight = value; _Dirty = true; }
        }
        public Color SiteNodeForeColor
        {
            get { return _data.SiteNodeForeColor; }
            set { _data.SiteNodeForeColor = value; _Dirty = true; }
        }
        public Color PassNodeHighlight
        {
            get { return _data.PassNodeHighlight; }
            set { _data.PassNodeHighlight = value; _Dirty = true; }
        }
        public Color PassNodeForeColor
        {
            get { return _data.PassNodeForeColor; }
            set { _data.PassNodeForeColor = value; _Dirty = true; }
        }
        public Color PassInfoNodeHighlight
        {
            get { return _data.PassInfoNodeHightlight; }
            set { _data.PassInfoNodeHightlight = value; _Dirty = true; }
        }
        public Color PassInfoNodeForeColor
        {
            get { return _data.PassInfoNodeForeColor; }
            set { _data.PassInfoNodeForeColor = value; _Dirty = true; }
        }
        public Color AGMNodeHighlight
        {
            get { return _data.AGMNodeHighlight; }
            set { _data.AGMNodeHighlight = value; _Dirty = true; }
        }
        public Color AGMNodeForeColor
        {
            get { return _data.AGMNodeForeColor; }
            set { _data.AGMNodeForeColor = value; _Dirty = true; }
        }
        public Color ListBoxBackColor
        {
            get { return _data.ListBoxBackColor; }
            set { _data.ListBoxBackColor = value; _Dirty = true; }
        }
        public Color ListHighlightBackColor
        {
            get { return _data.ListHighlightBackColor; }
            set { _data.ListHighlightBackColor = value; _Dirty = true; }
        }
        public Color ListHighlightForeColor
        {
            get { return _data.ListHighlightForeColor; }
            set { _data.ListHighlightForeColor = value; _Dirty = true; }
        }
        public Color DetectedPassLineColor
        {
            get { return _data.DetectedPassLineColor; }
            set { _data.DetectedPassLineColor = value; _Dirty = true; }
        }
        public Color SelectedPassLineColor
        {
            get { return _data.SelectedPassLineColor; }
            set { _data.SelectedPassLineColor = value; _Dirty = true; }
        }
        public Color ListBoxProgressColor
        {
            get { return _data.ListBoxProgressColor; }
            set { _data.ListBoxProgressColor = value; _Dirty = true; }
        }
        public Color LinkColor
        {
            get { return _data.LinkColor; }
            set { _data.LinkColor = value; _Dirty = true; }
        }
        public Color ButtonForeColor
        {
            get { return _data.ButtonForeColor; }
            set { _data.ButtonForeColor = value; _Dirty = true; }
        }
        public Color AttentionColor
        {
            get { return _data.AttentionColor; }
            set { _data.AttentionColor = value; _Dirty = true; }
        }
        public Color DataEntryBackColor
        {
            get { return _data.DataEntryBackColor; }
            set { _data.DataEntryBackColor = value; _Dirty = true; }
        }
        public Color DataEntryBackColorReadOnly
        {
            get { return _data.DataEntryBackColorReadOnly; }
            set { _data.DataEntryBackColorReadOnly = value; _Dirty = true; }
        }
        public Color ListErrorBackColor
        {
            get { return _data.ListErrorBackColor; }
            set { _data.ListErrorBackColor = value; _Dirty = true; }
        }
        public Color ListErrorForeColor
        {
            get { return _data.ListErrorForeColor; }
            set { _data.ListErrorForeColor = value; _Dirty = true; }
        }
        public Color MenuForeColorDisabled
        {
            get { return _data.MenuForeColorDisabled; }
            set { _data.MenuForeColorDisabled = value; _Dirty = true; }
        }
        public Color PassFileColor
        {
            get { return _data.PassFileColor; }
            set { _data.PassFileColor = value; _Dirty = true; }
        }
        public Color PassFileColorSelected
        {
            get { return _data.PassFileColorSelected; }
            set { _data.PassFileColorSelected = value; _Dirty = true; }
        }
        public Color MeasureLineColor
        {
            get { return _data.MeasureLineColor; }
            set { _data.MeasureLineColor = value; _Dirty = true; }
        }

        public Color GraphMFLXColor
        {
            get { return _data.GraphMFLXColor; }
            set { _data.GraphMFLXColor = value; _Dirty = true; }
        }
        public Color GraphMFLYColor
        {
            get { return _data.GraphMFLYColor; }
            set { _data.GraphMFLYColor = value; _Dirty = true; }
        }
        public Color GraphMFLZColor
        {
            get { return _data.GraphMFLZColor; }
            set { _data.GraphMFLZColor = value; _Dirty = true; }
        }

        public Color GraphAntColor
        {
            get { return _data.GraphAntColor; }
            set { _data.GraphAntColor = value; _Dirty = true; }
        }
        public Color GraphAntColor2
        {
            get { return _data.GraphAntColor2; }
            set { _data.GraphAntColor2 = value; _Dirty = true; }
        }
        public Color GraphAntColor3
        {
            get { return _data.GraphAntColor3; }
            set { _data.GraphAntColor3 = value; _Dirty = true; }
        }

        public Color GraphGeoColor
        {
            get { return _data.GraphGeoColor; }
            set { _data.GraphGeoColor = value; _Dirty = true; }
        }
        public Color GraphGeoColor2
        {
            get { return _data.GraphGeoColor2; }
            set { _data.GraphGeoColor2 = value; _Dirty = true; }
        }
        public Color GraphGeoColor3
        {
            get { return _data.GraphGeoColor3; }
            set { _data.GraphGeoColor3 = value; _Dirty = true; }
        }
        

        /// <summary>
        /// Save the theme to the file if it is dirty
        /// </summary>
        public void Save()
        {
            // This happens for a theme built with the default constructor that has never been
            // given a non-empty name.
            if (FileName == "")
            {
                throw new Exception("Cannot save. Theme filename is not set");
            }

            // Checking for the file means a clean theme whose file is missing is still written,
            // for example after its file was deleted.
            bool FileExists = File.Exists(this.FullPath + this.FileName);

            if (_Dirty || !FileExists)
            {
                System.IO.Stream stream = null;
                try
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    // FileMode.Create truncates any existing file with this name before writing.
                    stream = new FileStream(this.FullPath + this.FileName,FileMode.Create,FileAccess.Write);

                    // The version goes first, as a separate object, so Load can read it and check
                    // it before it reads the theme data.
                    formatter.Serialize(stream, VERSION);
                    formatter.Serialize(stream, _data);
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
                // This line is reached only if both Serialize calls succeed. If one throws, the
                // finally block closes the stream, the exception propagates, and the theme stays
                // dirty.
                _Dirty = false;
            }

            // After a rename, the file under the old name is removed. Renaming "Dark" to "Night"
            // writes Night.aat and then deletes Dark.aat, unless a listed theme is now named "Dark".
            if (_originalFilename != "" && _originalFilename != FileName && File.Exists(FullPath + _originalFilename)
                && ThemeManagerFactory.GetApplicationThemeManager().GetTheme(Path.GetFileNameWithoutExtension(_originalFilename)) == null)
            {
                File.Delete(FullPath + _originalFilename);
            }
            // The file now on disk is FileName, so a later Save no longer deletes the old name,
            // which another theme may have taken since.
            _originalFilename = FileName;
        }

        /// <summary>
        /// Load the theme from the file.
        /// The filename must be set - use Path and name to set it.
        /// </summary>
        public void Load()
        {
            if (FileName == "")
            {
                throw new Exception("Cannot load. Theme [" + Name + "] filename is not set");
            }
            try
            {
                System.IO.Stream stream = null;
                try
                {
                    IFormatter formatter = new BinaryFormatter();
                    // The binder applies to both Deserialize calls, for the version and for the
                    // ThemeData.
                    formatter.Binder = new ThemeDataBinder();
                    stream = new FileStream(this.FullPath + this.FileName, FileMode.Open, FileAccess.Read, FileShare.Read);

                    // The first object in the file must be a boxed int. Anything else fails this
                    // cast, and the catch below rewraps the error.
                    int version = (int)formatter.Deserialize(stream);
                    switch (version)
                    {
                        // Versions 1, 2 and 3 are all read into ThemeData the same way. Any other
                        // number, such as 0 or 4, throws here and is rewrapped by the outer catch.
                        case 1:
                        case 2:
                        case 3:

                            // Replaces the whole data object without going through the Name
                            // setter. The stored name becomes Name, while FileName and
                            // _originalFilename keep their values from the path. Example: Dark.aat
                            // holding the name "Night" loads with Name "Night" and FileName
                            // "Dark.aat".
                            _data = (ThemeData)formatter.Deserialize(stream);

                            break;
                        default:
                            throw new Exception("Invalid Theme [" + Name + "] version " + version.ToString() + " - not supported.");
                    }
                }
                finally
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }

                // Reached only on success. If either Deserialize fails, the assignment to _data
                // never happens, so the earlier colors and dirty state remain.
                _Dirty = false;
            }
            catch (Exception e)
            {
                // Any failure inside the try becomes a plain Exception that carries only the theme
                // name and the inner message. The original exception type is not passed on, and
                // LoadThemes logs just this message.
                throw new Exception("Deserialize Theme [" + Name + "]: " + e.Message);
            }
        }

        /// <summary>
        /// Delete the theme file
        /// </summary>
        public void DeleteFile()
        {
            if (FileName == "")
            {
                throw new Exception("Cannot delete the file. Theme [" + Name + "] filename is empty");
            }
            // File.Delete does not throw when the file does not exist, so deleting a theme that
            // was never saved succeeds.
            File.Delete(this.FullPath + this.FileName);

            // Also removes the file under the pre-rename name, so a theme renamed but not yet
            // saved leaves neither file behind. Unlike the deletion in Save, this one does not
            // check whether a listed theme still uses that name.
            if (_originalFilename != "" && _originalFilename != FileName)
            {
                File.Delete(FullPath + _originalFilename);
            }
        }

        /// <summary>
        /// Allow sorting by name
        /// </summary>
        public int CompareTo(ApplicationTheme obj)
        {
            // String.CompareTo compares by the current culture, so the sort order depends on the
            // culture the program runs under.
            return Name.CompareTo(obj.Name);
        }

        public override string ToString()
        {
            return Name;
        }

        public ApplicationTheme Copy()
        {
            // The copy gets the same Name and therefore the same FileName. Its _originalFilename
            // is cleared, so saving it deletes no file.
            return Copy(Name);
        }

        public ApplicationTheme Copy(string newThemeName)
        {
            ApplicationTheme theme = new ApplicationTheme();
            // Only public properties of type Color are copied, each through its setter, so the
            // copy starts dirty. FullPath is not copied and stays "" until the manager sets it
            // through Add or Replace.
            foreach (PropertyInfo pi in this.GetType().GetProperties())
            {
                if (pi.PropertyType == typeof(System.Drawing.Color))
                {
                    theme.GetType().GetProperty(pi.Name).SetValue(theme, pi.GetValue(this,null), null);
                }
            }
            // Colors are set first, then the name. The new theme's Name is "" from its
            // constructor, so a non-empty name sets FileName to the name plus ".aat". With an
            // empty newThemeName, both Name and FileName stay "".
            theme.Name = newThemeName;
            theme._originalFilename = ""; // unknown on copy, so don't remove any files on save
            return theme;
        }
    }

    /// <summary>
    /// Singleton class that handles retrieval / update and save of themes
    /// </summary>
    public class ApplicationThemeManager
    {
        /// <summary>
        /// Created once when the type initializes. ThemeManagerFactory returns this same object,
        /// and the protected constructor blocks other instances outside derived types.
        /// </summary>
        public static readonly ApplicationThemeManager Instance = new ApplicationThemeManager();

        /// <summary>
        /// Delegate to handle user notification of the theme change event
        /// </summary>
        public ThemeChangedHandler ThemeChanged;

        /// <summary>
        /// Storage for current theme
        /// </summary>
        protected ApplicationTheme _currentTheme;

        /// <summary>
        /// Storage for possible temporary theme
        /// </summary>
        protected ApplicationTheme _temporaryTheme;

        /// <summary>
        /// The current theme in use.
        /// </summary>
        public ApplicationTheme CurrentTheme
        {
            get { return _currentTheme; }
            set
            {
                // Compares references only. Assigning the current instance again does nothing and
                // raises no event.
                if (_currentTheme == value)
                {
                    return; // If they are both the same theme, there is nothing to do.
                }
                _currentTheme = value;

                // The temporary preview theme is kept only while it is current. Switching to any
                // other theme, including null, discards it.
                if (value != _temporaryTheme)
                {
                    _temporaryTheme = null;
                }

                // Subscribers run synchronously before the setter returns, and they receive the
                // new theme, which can be null.
                if (ThemeChanged != null)
                {
                    ThemeChanged(_currentTheme);
                }
            }
        }

        /// <summary>
        /// List of all available themes sorted alphabetically
        /// </summary>
        protected List<ApplicationTheme> _themeList = new List<ApplicationTheme>();

        /// <summary>
        /// Returns the live list, so changes a caller makes to it act directly on the manager's
        /// themes.
        /// </summary>
        public List<ApplicationTheme> ThemeList
        {
            get { return _themeList; }
        }

        /// <summary>
        /// Clear the cache of themes
        /// Save them first if you don't want to loose modifications
        /// </summary>
        public void Clear()
        {
            // Only the list is emptied. CurrentTheme, the temporary theme, the stored path and the
            // files on disk are not changed.
            _themeList.Clear();
        }

        protected string _FullPath = "";

        /// <summary>
        /// This will be set into the ApplicationTheme.FullPath for each theme
        /// </summary>
        public void SetFullPath(string fullPath)
        {
            // Besides updating the themes already listed, the stored value is given to themes
            // added later through Add and Replace. It must end with a separator, because themes
            // concatenate it with FileName.
            _FullPath = fullPath;
            foreach (ApplicationTheme theme in _themeList)
            {
                theme.FullPath = fullPath;
            }
        }

        /// <summary>
        /// Load all specified theme files
        /// </summary>
        public void LoadThemes(string[] themeFileNames)
        {
            foreach (string filename in themeFileNames)
            {
                // A missing file is logged as a warning and skipped, and the remaining names are
                // still processed.
                if (!File.Exists(filename))
                {
                    ApplicationLogger.Instance.Log("Specified theme file does not exists: [" + filename + "]", ApplicationLogger.Severity.Warning);
                    continue;
                }

                // The constructor sets FullPath to this file's directory so that Load reads from
                // there. If Add accepts the theme, it replaces FullPath with the manager's path.
                ApplicationTheme theme = new ApplicationTheme(filename);
                try
                {
                    // If Load throws, the theme is not added, its message is logged as a minor
                    // error, and the loop continues.
                    theme.Load();
                    // The duplicate check uses the name read from the file, which can differ from
                    // the file name.
                    Add(theme);
                }
                catch (System.Exception ex)
                {
                    ApplicationLogger.Instance.Log(ex.Message, ApplicationLogger.Severity.MinorError);
                }
            }

            // Runs once after every file has been tried, even when the array is empty or every
            // load failed.
            Utility.CreateBaseThemes(this);
        }

        /// <summary>
        /// Add a theme, skip if there is a theme with the same name already
        /// </summary>
        public void Add(ApplicationTheme theme)
        {
            // Names are compared exactly and with case. The first theme with a given name wins,
            // and later ones are dropped without notice, while "Dark" and "dark" can both be
            // listed.
            foreach (ApplicationTheme i in _themeList)
            {
                if (i.Name == theme.Name)
                {
                    return;
                }
            }
            if (!this._themeList.Contains(theme))
            {
                // Appends at the end of the list. The theme's FullPath is replaced with the
                // manager's directory.
                theme.FullPath = _FullPath;
                _themeList.Add(theme);
            }
        }

        /// <summary>
        /// Remove a theme
        /// </summary>
        public void Remove(ApplicationTheme theme)
        {
            // Removes the theme from the list only. Its file stays on disk, and CurrentTheme is
            // not changed even if it referred to this theme.
            if (this._themeList.Contains(theme))
            {
                this._themeList.Remove(theme);
            }      
        }

        /// <summary>
        /// Replace the theme with a new one
        /// </summary>
        public void Replace(ApplicationTheme oldTheme, ApplicationTheme updatedTheme)
        {
            // After the swap, the updated theme takes the manager's directory, just as Add does.
            HM_Util.ReplaceInList<ApplicationTheme>(ref this._themeList, oldTheme, updatedTheme);
            updatedTheme.FullPath = this._FullPath;
        }

        /// <summary>
        /// Get a theme by its name. Returns null if not found
        /// </summary>
        public ApplicationTheme GetTheme(string Name)
        {
            // Linear search for the first exact, case-sensitive match. Save uses the null result
            // to decide that a renamed theme's old file can be deleted.
            foreach (ApplicationTheme t in _themeList)
            {
                if (t.Name == Name)
                {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Change the current theme a temporary theme with the updated color
        /// This is used in the theme setup to display all the different options
        /// </summary>
        public void ChangeColor(string propertyName, Color newColor)
        {
            // CurrentTheme must be non-null. Each call copies the current theme, which after the
            // first call is the previous preview, so changes accumulate. Example: changing
            // BackColor and then ForeColor gives a preview holding both, while the listed theme
            // keeps its original colors.
            _temporaryTheme = _currentTheme.Copy();

            // The lookup needs the exact public property name, such as "MenuBackTopColor". An
            // unknown name leaves CurrentTheme unchanged. A property that is not a Color makes
            // SetValue throw an ArgumentException.
            PropertyInfo pi = _temporaryTheme.GetType().GetProperty(propertyName);
            if (pi != null)
            {
                pi.SetValue(_temporaryTheme, newColor, null);
                // The value is the temporary theme itself, so the setter keeps it as the preview
                // and raises ThemeChanged.
                CurrentTheme = _temporaryTheme;
            }
        }

        /// <summary>
        /// Prevention of instantiation of singleton - use Instance only.
        /// </summary>
        protected ApplicationThemeManager()
        {
        }
    }


    /// <summary>
    /// Handles the ListView event used for displaying the list view header
    /// </summary>
    public class ListViewRenderer
    {
        /// <summary>
        /// Obtained once, when the renderer is constructed. Because the manager is a single
        /// instance, every renderer sees the same CurrentTheme.
        /// </summary>
        protected ApplicationThemeManager _themeManager = ThemeManagerFactory.GetApplicationThemeManager();

        public virtual void ListView_Custom_DrawItem(Object sender, DrawListViewItemEventArgs e)
        {
            // A negative index has no item to paint.
            if (e.ItemIndex < 0)
            {
                return;
            }

            ListView lv = (ListView)sender;

            // These defaults are used when no theme is current.
            Color backColor = Color.White;

            Color selectedColor = Color.Blue;

            if (_themeManager.CurrentTheme != null)
            {
                selectedColor = _themeManager.CurrentTheme.ListHighlightBackColor;
                backColor = _themeManager.CurrentTheme.ListBoxBackColor;
            }

            // A hot (hovered) item is filled with the same highlight color as a selected one.
            if ((e.State & ListViewItemStates.Selected) == ListViewItemStates.Selected || (e.State & ListViewItemStates.Hot) == ListViewItemStates.Hot)
            {
                using (SolidBrush backBrush = new SolidBrush(selectedColor))
                {
                    e.Graphics.FillRectangle(backBrush, e.Bounds);
                }

                e.DrawFocusRectangle();
            }
            else
            {
                using (SolidBrush backBrush = new SolidBrush(backColor))
                {
                    e.Graphics.FillRectangle(backBrush, e.Bounds);
                }
            }

            // In Details view the text, including the first column, is drawn by
            // ListView_Custom_DrawSubItem, so only the other views draw it here.
            if (lv.View != View.Details)
            {
                e.DrawText();
            }
        }

        public virtual void ListView_Custom_DrawSubItem(Object sender, DrawListViewSubItemEventArgs e)
        {
            // Left alignment is used unless the column header is set to Right or Center.
            TextFormatFlags textAlign = TextFormatFlags.Default;
            ListView lv = (ListView)sender;

            using (StringFormat sf = new StringFormat())
            {
                switch (e.Header.TextAlign)
                {
                    // This handles setting the alignment when the
                    // drawsubitem event is used.
                    case HorizontalAlignment.Right:
                        sf.Alignment = StringAlignment.Far;
                        textAlign = TextFormatFlags.Right;
                        break;
                    case HorizontalAlignment.Center:
                        sf.Alignment = StringAlignment.Center;
                        textAlign = TextFormatFlags.HorizontalCenter;
                        break;
                }

                double outValue = 0.0d;
                // Columns after the first whose text parses as a negative number under the current
                // culture's currency rules are drawn in red. Currency style accepts parentheses
                // and a leading sign, so in a culture using "." as the decimal separator both
                // "(12.50)" and "-3.5" count. The first column and non-numeric text always go
                // through DrawText.
                if (e.ColumnIndex > 0 && Double.TryParse(e.SubItem.Text, NumberStyles.Currency, NumberFormatInfo.CurrentInfo, out outValue) && outValue < 0.0d)
                {
                    // The background is drawn only for unselected rows, so selected rows keep the
                    // highlight fill painted by ListView_Custom_DrawItem.
                    if ((e.ItemState & ListViewItemStates.Selected) == 0)
                    {
                        e.DrawBackground();
                    }
                    // Red is fixed here and does not follow the theme. The StringFormat gives this
                    // text the same alignment as the column header.
                    e.Graphics.DrawString(e.SubItem.Text, lv.Font, Brushes.Red, e.Bounds, sf);
                }
                else
                {
                    // The text flags carry the column's alignment, matching the red branch.
                    e.DrawText(textAlign);
                }
            }
        }

        public virtual void ListView_Custom_DrawColumnHeader(Object sender, DrawListViewColumnHeaderEventArgs e)
        {
            ListView lv = (ListView)sender;

            using (StringFormat sf = new StringFormat())
            {
                // Store the column text alignment, letting it default
                // to Left if it has not been set to Center or Right.
                switch (e.Header.TextAlign)
                {
                    case HorizontalAlignment.Right:
                        sf.Alignment = StringAlignment.Far;
                        break;
                    case HorizontalAlignment.Center:
                        sf.Alignment = StringAlignment.Center;
                        break;
                }

                // Draw the standard header background.
                e.DrawBackground();

                // Draw the header text.
                using (Font headerFont =
                    new Font("Helvetica", 10, FontStyle.Bold))
                {
                    // Header text is always black in a bold font that is created and disposed on
                    // each paint, whatever the current theme.
                    e.Graphics.DrawString(e.Header.Text, headerFont,
                        Brushes.Black, e.Bounds, sf);
                }
            }
        }
    }
}
