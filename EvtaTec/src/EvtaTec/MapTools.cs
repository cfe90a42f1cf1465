/*
 * Converts between signed decimal-degree coordinates and the degrees-and-minutes form ddmm.mmm,
 * prints them as degrees, minutes and seconds, and gives the bearing, great-circle distance and a
 * cheap comparison metric between two points. Course points are kept in mapCourseCollection, which
 * can order them by index. mapNode.CalculateRaceMile uses FindNearestPoint's squared-degree metric
 * to pick a candidate point and then checks that point's true distance in miles. mapInfo stores a
 * map's name and folder in an XML file, and the two EventArgs types carry a node key or a labelled
 * position to event handlers. All positions are plain doubles with north and east positive,
 * matching the Hemisphere properties.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Diagnostics;

namespace EvtaTec
{
    /// <summary>
    /// Wraps one latitude in signed decimal degrees; nothing limits it to -90..90, so any double is
    /// stored as given.
    /// </summary>
    public class Latitude
    {
        private double _Latitude;

        public Latitude()
        {
            _Latitude = 0.0;
        }

        public Latitude(double dLatitude)
        {
            _Latitude = dLatitude;
        }

        public double Lat
        {
            get { return _Latitude; }
            set { _Latitude = value; }
        }

        /// <summary>
        /// Reads and writes the ddmm.mmm form used in NMEA position fields, with the sign carried
        /// on the whole number rather than by a hemisphere letter.
        /// </summary>
        public double LatEnc
        {
            // For example, 48.1173 gives 48*100 + 7.038 = 4807.038, and -48.1173 gives its
            // mirror, -4807.038.
            get { return Math.Truncate(_Latitude) * 100 + Min; }
            set
            {
                Double degrees, frac;
                // For example, 4807.038 gives degrees = 48, minutes 7.038, 7.038/60 = 0.1173, so the
                // stored value is 48.1173.
                degrees = (Math.Truncate(value / 100));
                // Subtracting degrees*100 leaves minutes with the same sign as the input, so
                // -4807.038 gives degrees -48, minutes -7.038 and a stored value of -48.1173,
                // keeping southern values consistent with the getter.
                frac = ((value - (degrees * 100)) / 60);
                _Latitude = degrees + frac;
            }
        }

        /// <summary>
        /// Returns the full signed decimal value, fraction included, the same as Lat; Min and Sec
        /// are derived from it.
        /// </summary>
        public double Deg
        {
            get
            {
                return _Latitude;
            }
        }

        public double Min
        {
            get
            {
                // The fractional part of the degrees times 60, with their sign. For 48.1173 that
                // is 7.038.
                return 60.0 * (Deg - Math.Truncate(Deg));
            }
        }

        /// <summary>
        /// Seconds come from the fractional minutes: for 48.1173, Min is 7.038, so Sec is about
        /// 2.28, with the same sign as the input.
        /// </summary>
        public double Sec
        {
            get
            {
                return 60.0 * (Min - Math.Truncate(Min));
            }
        }

        /// <summary>
        /// Zero counts as northern.
        /// </summary>
        public string Hemisphere
        {
            get
            {
                if (_Latitude >= 0)
                    return "N";
                else
                    return "S";
            }
        }

        public override string ToString()
        {
            // Works on whole seconds of the absolute value, rounded to the six decimals shown, so
            // 48.9 prints as 48 54' 0.00'' and a southern value as the mirror of the northern one.
            double secs = Math.Round(Math.Abs(_Latitude) * 3600.0, 6);
            // Taking floors of the rounded seconds total avoids a 59.999… remainder; e.g. 48.1173
            // gives 173222.28 s, 48 degrees, floor(422.28/60) = 7 minutes and 2.28 seconds,
            // printed as 48 7' 2.28''N.
            double deg = Math.Floor(secs / 3600.0);
            double min = Math.Floor((secs - deg * 3600.0) / 60.0);
            return string.Format("{0:0} {1:0}' {2:0.00####}''{3}", deg, min, secs - deg * 3600.0 - min * 60.0, Hemisphere);
        }
    } // end public class Latitude

    /// <summary>
    /// Uses the same scheme as Latitude for east-west values; nothing limits the range to
    /// -180..180.
    /// </summary>
    public class Longitude
    {
        private double _Longitude;

        public Longitude()
        {
            _Longitude = 0.0;
        }

        public Longitude(double dLongitude)
        {
            _Longitude = dLongitude;
        }

        public double Lon
        {
            get { return _Longitude; }
            set { _Longitude = value; }
        }

        public double LonEnc
        {
            // For example, 11.5167 gives 11*100 + 31.0 = 1131.0, and -11.5167 gives -1131.0.
            get { return Math.Truncate(_Longitude) * 100 + Min; }
            set
            {
                Double degrees, frac;
                // For -1131.0, -11.31 truncates to -11, the remainder -31 gives -0.5167, and the
                // stored value is -11.5167.
                degrees = (Math.Truncate(value / 100));
                frac = ((value - (degrees * 100)) / 60);
                _Longitude = degrees + frac;
            }
        }

        public double Deg
        {
            get
            {
                return _Longitude;
            }
        }

        public double Min
        {
            get
            {
                return 60.0 * (Deg - Math.Truncate(Deg));
            }
        }

        public double Sec
        {
            get
            {
                return 60.0 * (Min - Math.Truncate(Min));
            }
        }

        public string Hemisphere
        {
            get
            {
                // Zero counts as eastern.
                if (_Longitude >= 0)
                    return "E";
                else
                    return "W";
            }
        }

        /// <summary>
        /// Prints the same way as Latitude: -11.5167 gives 41460.12 s, 11 degrees, 31 minutes and
        /// 0.12 seconds, printed as 11 31' 0.12''W.
        /// </summary>
        public override string ToString()
        {
            double secs = Math.Round(Math.Abs(_Longitude) * 3600.0, 6);
            double deg = Math.Floor(secs / 3600.0);
            double min = Math.Floor((secs - deg * 3600.0) / 60.0);
            return string.Format("{0:0} {1:0}' {2:0.00####}''{3}", deg, min, secs - deg * 3600.0 - min * 60.0, Hemisphere);
        }
    } // end class Longitude

    /// <summary>
    /// Static spherical-earth helpers; each takes longitude before latitude for each point, in
    /// decimal degrees.
    /// </summary>
    public class MapTools
    {
        /// <summary>
        /// The result is normalised to the range 0 up to but not including 360.
        /// </summary>
        public static double getBearingDegrees(double dLon1, double dLat1, double dLon2, double dLat2)
        {
            // This local ten-digit constant, not Math.PI, is used only to turn degrees into
            // radians.
            double pi = 3.141592654;
            double lon1 = dLon1 * pi / 180;
            double lat1 = dLat1 * pi / 180;
            double lon2 = dLon2 * pi / 180;
            double lat2 = dLat2 * pi / 180;

            double Bearing;
            double dLon;
            dLon = lon2 - lon1;

            double A;
            // A is the cosine of the central angle between the two points, from the spherical law
            // of cosines.
            A = Math.Cos(dLon) * Math.Cos(lat1) * Math.Cos(lat2) + Math.Sin(lat1) * Math.Sin(lat2);

            double tan_bearing;
            // This is the usual cos(lat1)sin(lat2) - sin(lat1)cos(lat2)cos(dLon) multiplied by
            // cos(lat1), and the numerator below is scaled the same way. Because cos(lat1) is
            // never negative for a valid latitude, the scaling does not change the quadrant, and
            // Atan2 gives the initial great-circle bearing from point 1 to point 2.
            tan_bearing = Math.Sin(lat2) - Math.Sin(lat1) * A;

            // Atan2 returns -pi..pi, so after scaling the value lies in -180..180; e.g. going due
            // west from (0,0) to (-1,0) gives -90, which the next step turns into 270.
            Bearing = Math.Atan2(Math.Sin(dLon) * Math.Cos(lat1) * Math.Cos(lat2), tan_bearing);
            Bearing /= 2.0 * pi;
            Bearing *= 360.0;

            if (Bearing < 0)
            {
                Bearing += 360;
            }
            else if (Bearing >= 360)
            {
                Bearing -= 360;
            }

            return Bearing;
        }

        /// <summary>
        /// The acos of the dot product of the two points as unit vectors gives the central angle in
        /// radians; this is multiplied by 6378 km for the earth's radius and divided by 1.609 km
        /// per mile. One degree of latitude gives 0.017453 rad, 111.32 km, or about 69.2 miles.
        /// </summary>
        public static double getDistanceMiles(double dLon1, double dLat1, double dLon2, double dLat2)
        {
            double lon1, lat1, lon2, lat2;
            double pi = 3.141592654;

            lon1 = dLon1 * pi / 180;
            lat1 = dLat1 * pi / 180;
            lon2 = dLon2 * pi / 180;
            lat2 = dLat2 * pi / 180;

            return Math.Acos(
                Math.Cos(lat1) * Math.Cos(lon1) * Math.Cos(lat2) * Math.Cos(lon2) +
                Math.Cos(lat1) * Math.Sin(lon1) * Math.Cos(lat2) * Math.Sin(lon2) +
                Math.Sin(lat1) * Math.Sin(lat2)) * 6378.0 / 1.609;
        }

        // This is not a true distance calculation but a fast one
        // that is only suited for comparing distances.
        public static double getFastDistanceSquared(double dLon1, double dLat1, double dLon2, double dLat2)
        {
            // Squared difference in raw degrees with no cos(latitude) scaling, so a degree of
            // longitude weighs as much as a degree of latitude; e.g. points 3 apart in longitude
            // and 4 in latitude give 25. The result is not in miles and cannot be compared with
            // getDistanceMiles.
            return ( ((dLon1-dLon2)*(dLon1-dLon2)) + ((dLat1-dLat2)*(dLat1-dLat2)) ) ;
        }
    } // end MapTools

    /// <summary>
    /// Holds two latitudes and two longitudes as given; nothing here orders them or checks that
    /// they describe a box.
    /// </summary>
    public class mapShapeExtent
    {
        private double _dLat1;
        private double _dLat2;
        private double _dLon1;
        private double _dLon2;

        #region public properties
        public double Lat1
        {
            get { return _dLat1; }
            set { _dLat1 = value; }
        }

        public double Lat2
        {
            get { return _dLat2; }
            set { _dLat2 = value; }
        }

        public double Lon1
        {
            get { return _dLon1; }
            set { _dLon1 = value; }
        }

        public double Lon2
        {
            get { return _dLon2; }
            set { _dLon2 = value; }
        }

        #endregion public properties
    }

    /// <summary>
    /// A course point with its place in the course order (index), its position and its mile value;
    /// CompareTo, not the operators below, decides the order produced by mapCourseCollection.Sort.
    /// </summary>
    public class mapCoursePoint : IComparable
    {
        private uint _unIndex;
        private double _dLatitude;
        private double _dLongitude;
        private double _dMile;

        #region "Operators"
        static public bool operator <(mapCoursePoint left, mapCoursePoint right)
        {
            if (left._dLatitude < right._dLatitude) return true;
            if (left._dLongitude < right._dLongitude) return true;
            if (left._dMile < right._dMile) return true;
            if (left._unIndex < right._unIndex) return true;
            return false;
        }

        static public bool operator <=(mapCoursePoint left, mapCoursePoint right)
        {
            if (left < right) return true;
            if (left == right) return true;
            return false;
        }

        static public bool operator >(mapCoursePoint left, mapCoursePoint right)
        {
            if (left._dLatitude > right._dLatitude) return true;
            if (left._dLongitude > right._dLongitude) return true;
            if (left._dMile > right._dMile) return true;
            if (left._unIndex > right._unIndex) return true;
            return false;
        }

        static public bool operator >=(mapCoursePoint left, mapCoursePoint right)
        {
            if (left > right) return true;
            if (left == right) return true;
            return false;
        }
        #endregion "Operators"

        /// <summary>
        /// Orders course points by their index along the course, which is what Sort uses.
        /// </summary>
        public int CompareTo(object obj)
        {
            // The cast throws InvalidCastException for any other type. Equal indexes compare as 0,
            // and ArrayList.Sort is not stable, so points sharing an index may end up in either
            // order.
            return _unIndex.CompareTo(((mapCoursePoint)obj)._unIndex);
        }

        #region Getter/Setter
        public uint index
        {
            get { return _unIndex; }
            set { _unIndex = value; }
        }

        public double Latitude
        {
            get { return _dLatitude; }
            set { _dLatitude = value; }
        }

        public double Longitude
        {
            get { return _dLongitude; }
            set { _dLongitude = value; }
        }

        public double Mile
        {
            get { return _dMile; }
            set { _dMile = value; }
        }
        #endregion Getter/Setter
    } // end mapCoursePoint

    /// <summary>
    /// Keeps course points in an untyped ArrayList in insertion order until Sort is called. The
    /// indexer casts on read, and its positions are list positions, not mapCoursePoint.index
    /// values.
    /// </summary>
    public class mapCourseCollection
    {
        private ArrayList _FullList = new ArrayList();

        public mapCoursePoint this[int index]
        {
            get
            {
                return (mapCoursePoint)_FullList[index];
            }
            set
            {
                _FullList[index] = value;
            }
        }

        public void Clear()
        {
            _FullList.Clear();
        } // end Clear

        /// <summary>
        /// Puts the points in course order, by mapCoursePoint.index.
        /// </summary>
        public void Sort()
        {
            _FullList.Sort();
        } // end Sort

        public void AddPoint(mapCoursePoint point)
        {
            _FullList.Add(point);
        } // end AddPoint

        public void AddPoints(mapCoursePoint[] points)
        {
            // A null array throws at points.Length; otherwise the points are appended by reference
            // in array order.
            for (uint index = 0; index < points.Length; index++)
            {
                _FullList.Add(points[index]);
            }
        } // end AddPoints

        /// <summary>
        /// Returns the list position of the point closest by getFastDistanceSquared, or -1 when the
        /// list is empty; on a tie the earliest position wins because the test is strictly less
        /// than.
        /// </summary>
        public int FindNearestPoint(double dLatitude, double dLongitude)
        {
            int index = -1;
            
            // Since distance is irrelevant we will
            // just find to smallest combined difference 
            // of Latitude, Longitude to determine the
            // closest course marker to the current position.
            double smallestDistance = double.MaxValue;
            double dDistance;
            for (int count = 0; count < _FullList.Count; count++)
            {
                mapCoursePoint point = (mapCoursePoint)_FullList[count];
                // The current position is passed longitude first, matching the MapTools parameter
                // order.
                dDistance = MapTools.getFastDistanceSquared(dLongitude, dLatitude, point.Longitude, point.Latitude);
                if (dDistance < smallestDistance)
                {
                    smallestDistance = dDistance;
                    index = count;
                }
            }

            return index;

        } // end FindNearestPoint
    } // end class mapCourseCollection

    /// <summary>
    /// Names a map and the folder holding its mapInfo.xml, and writes or reads those two values as
    /// XML.
    /// </summary>
    public class mapInfo
    {
        private string _sMapName;
        private string _sMapPath;

        #region
        public string MapName
        {
            get { return _sMapName; }
            set { _sMapName = value; }
        }

        public string MapPath
        {
            get { return _sMapPath; }
            set { _sMapPath = value; }
        }

        public string MapFullFilePathAndName
        {
            get {
                // This is plain concatenation, so MapPath must end with a separator: "maps/" gives
                // "maps/mapInfo.xml", but "maps" gives "mapsmapInfo.xml".
                return (_sMapPath + "mapInfo.xml");
            }
        }

        public override string ToString()
        {
            return _sMapName;
        }

        public void SaveMapInfoFile()
        {
            SaveMapInfoFile(MapFullFilePathAndName);
        }

        /// <summary>
        /// Writes a tab-indented MapInfo root with MapName and MapPath children. Any exception is
        /// only written to Debug output, so callers get no sign that saving failed.
        /// </summary>
        public void SaveMapInfoFile(String sFilename)
        {
            try
            {
                // The empty file created here is then overwritten by XmlWriter.Create below.
                if (!File.Exists(sFilename))
                {
                    FileStream fs = File.Create(sFilename);
                    if (fs != null)
                    {
                        fs.Close();
                    }
                    else
                        return;
                }

                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = "\t";
                settings.OmitXmlDeclaration = false;
                settings.NewLineOnAttributes = true;
                XmlWriter writer = XmlWriter.Create(sFilename, settings);
                writer.WriteStartDocument();
                writer.WriteStartElement("MapInfo");
                // MapName
                writer.WriteElementString("MapName", MapName);
                // MapPath
                writer.WriteElementString("MapPath", MapPath);
                // WriteEndDocument also closes the MapInfo element that is still open.
                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// With a null file name, the folder becomes MapPath and the default mapInfo.xml there is
        /// read; otherwise folder and name are concatenated as given. It returns true whenever the
        /// file exists and nothing throws, even if the root is not MapInfo and nothing was read. It
        /// returns false if the file is missing or on any error, which is logged only to Debug.
        /// </summary>
        public bool LoadMapInfoFile(string sSrcFilePath, string sSrcFileName)
        {
            try
            {
                string filename;

                if (sSrcFileName == null)
                {
                    MapPath = sSrcFilePath;
                    filename = MapFullFilePathAndName;
                }
                else
                {
                    filename = sSrcFilePath + sSrcFileName;
                }

                if (File.Exists(filename))
                {
                    XmlReader reader = XmlReader.Create(filename);

                    #region Build a mapInfo

                    reader.MoveToContent();
                    // The children are optional but must appear as MapName then MapPath. In the
                    // other order MapPath is read, then the final ReadEndElement meets MapName and
                    // throws, so the method returns false after MapPath has already changed.
                    if (reader.IsStartElement("MapInfo"))
                    {
                        // Move the reader forward one position so it is aligned on 
                        // the first data element.
                        // It is a <MapInfo> starting element
                        reader.ReadStartElement("MapInfo"); 

                        // Read the namefile
                        if (reader.IsStartElement("MapName"))
                        {
                            // It is an <MapName> starting element
                            reader.ReadStartElement("MapName"); 
                            MapName = reader.ReadContentAsString();
                            // Moves beyond the </MapName>
                            reader.ReadEndElement();
                        }

                        // Read the map path
                        if (reader.IsStartElement("MapPath"))
                        {
                            // It is an <MapPath> starting element
                            reader.ReadStartElement("MapPath"); 
                            // Replaces the MapPath given by the caller, including the one set from
                            // sSrcFilePath above.
                            MapPath = reader.ReadContentAsString();
                            // Moves beyond the </MapPath>
                            reader.ReadEndElement();
                        }

                        // Move beyond the </MapInfo>
                        reader.ReadEndElement(); 

                    }
                    reader.Close();

                    #endregion Build a mapInfo

                    return true;
                }
            } // end try
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
            }
            return false;
        }
        #endregion
    } // end class mapInfo

    /// <summary>
    /// Holds one node's identity, last position, movement values and the course mile found by
    /// CalculateRaceMile.
    /// </summary>
    public class mapNode
    {
        /// <summary>
        /// This value is in miles, since it is compared with the result of getDistanceMiles.
        /// </summary>
        private double MINIMUM_DISTANCE = 5.0;
        /// <summary>
        /// The members after Unknown take the values 1 to 6 in order, so inserting a member would
        /// shift the numbers of those after it.
        /// </summary>
        public enum NodeType { Unknown = 0, Race, Chase, Chief, Heli, MissionControl, TrackingTruck };
        private string _sNodeName;
        private string _sKey;
        private NodeType _NodeType;

        private double _dLatitude;
        private double _dLongitude;
        private double _dDistance;
        private double _dBearing;
        private double _dSpeed;
        private uint _unTime;
        private uint _unSecs;
        private uint _unAge;

        private bool _bFlagged;
        
        // Designator for Node.
        private char _chNodeID = '0'; 

        // 0-based Course Marker position.
        private int _nRaceMile = -1; 

        public char ID
        {
            get { return _chNodeID; }
            set { _chNodeID = value; }
        }

        public string Name
        {
            get { return _sNodeName; }
            set { _sNodeName = value; }
        }

        public string Key
        {
            get { return _sKey; }
            set { _sKey = value; }
        }

        public NodeType Type
        {
            get { return _NodeType; }
            set { _NodeType = value; }
        }

        public double Latitude
        {
            get { return _dLatitude; }
            set { _dLatitude = value; }
        }

        public double Longitude
        {
            get { return _dLongitude; }
            set { _dLongitude = value; }
        }

        public double Distance
        {
            get { return _dDistance; }
            set { _dDistance = value; }
        }

        public double Bearing
        {
            get { return _dBearing; }
            set { _dBearing = value; }
        }

        public double Speed
        {
            get { return _dSpeed; }
            set { _dSpeed = value; }
        }

        public uint GpsTime
        {
            set { _unTime = value; }
            get { return _unTime; }
        }

        public uint TimeSecs
        {
            set { _unSecs = value; }
            get { return _unSecs; }
        }

        public uint Age
        {
            set { _unAge = value; }
            get { return _unAge; }
        }

        public bool Flagged
        {
            get { return _bFlagged; }
            set { _bFlagged = value; }
        }

        /// <summary>
        /// Stays -1 until CalculateRaceMile finds a point within MINIMUM_DISTANCE, and is set back
        /// to -1 when the nearest point is too far.
        /// </summary>
        public int RaceMile
        {
            get { return _nRaceMile; }
            set { _nRaceMile = value; }
        }

        /// <summary>
        /// Picks the nearest point by the squared-degree metric, then accepts it only if its
        /// great-circle distance is under MINIMUM_DISTANCE miles. A null or empty collection leaves
        /// RaceMile unchanged.
        /// </summary>
        public void CalculateRaceMile(mapCourseCollection CourseMarkers)
        {
            if (CourseMarkers != null)
            {
                int index = CourseMarkers.FindNearestPoint(this.Latitude, this.Longitude);
                if (index != -1)
                {
                    mapCoursePoint point = CourseMarkers[index];
                    if (MapTools.getDistanceMiles(this.Longitude, this.Latitude, point.Longitude, point.Latitude) < MINIMUM_DISTANCE)
                    {
                        // Convert.ToInt32 rounds to the nearest whole number, with halves going to
                        // the even neighbour, so a Mile of 2.5 gives 2 and 3.5 gives 4.
                        RaceMile = Convert.ToInt32(point.Mile);
                    }
                    else
                    {
                        RaceMile = -1;
                    }
                }
            }
        } // end CalculateRaceMile
    } // end class mapNode

    /// <summary>
    /// Carries the key of the node an event refers to; the key cannot change after construction.
    /// </summary>
    public class NodeEventArgs : EventArgs
    {
        private string _value;

        public NodeEventArgs(string sNodeKey)
        {
            _value = sNodeKey;
        }

        public string Key
        {
            get { return _value; }
        }
    } // end class NodeEventArgs

    /// <summary>
    /// Carries a label and a position in decimal degrees, all fixed at construction.
    /// </summary>
    public class WaypointEventArgs : EventArgs
    {
        private string _text;
        private double _dLatitude;
        private double _dLongitude;

        public WaypointEventArgs(string sText, double dLatitide, double dLongitude)
        {
            _text = sText;
            _dLatitude = dLatitide;
            _dLongitude = dLongitude;
        }

        public string Text
        {
            get { return _text; }
        }

        public double Latitude
        {
            get { return _dLatitude; }
        }

        public double Longitude
        {
            get { return _dLongitude; }
        }
    } // end class WaypointEventArgs
} // end namespace EvtaTec
