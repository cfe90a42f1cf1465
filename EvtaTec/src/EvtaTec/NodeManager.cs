using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace EvtaTec {
    #region Node Manager

    /// <summary>
    /// implements a node manager interface which parses NMEA to 
    /// track nodes which are expected to render on a mapReader instance
    /// </summary>
    public class NodeManager
    {

        #region regex work
        /// <summary>
        /// regex to parse out $1A, $GP, $ID or any other GPS/NMEA sentences from NMEA stream
        /// </summary>
        private Regex rxNMEADataTypeExtract =
        new Regex(@"[\w-.]+",
            RegexOptions.Compiled
            | RegexOptions.IgnoreCase
            | RegexOptions.CultureInvariant
            | RegexOptions.IgnorePatternWhitespace
            | RegexOptions.Multiline
            | RegexOptions.ExplicitCapture
        );
        #endregion

        /// <summary>
        /// key : id=MF, value = mapNode
        /// </summary>
        private Dictionary<string, mapNode> m_NodeDictionary = new Dictionary<string, mapNode>();
        /// <summary>
        /// node id keys in watch order
        /// </summary>
        private List<string> m_NodeKeys = new List<string>();
        /// <summary>
        /// local node, where 1A is coming from
        /// </summary>
        private mapNode _localNode = new mapNode();
        /// <summary>
        /// distance and bearing are updated when the local time in seconds is a multiple of this value
        /// </summary>
        public static int GPS_DECIMATION = 10;
        /// <summary>
        /// index of tracked node
        /// </summary>
        private int _nActiveNode = -1;
        /// <summary>
        /// wait until we see a full complement of sentences before updating maps
        /// </summary>
        private bool _bUpdateRequired = false;

        #region events
        /// <summary>
        /// indicates a node has been added to the node manager
        /// </summary>
        public event AddNodeHandler Add = null;
        /// <summary>
        /// indicates node has changed position
        /// </summary>
        public event MoveNodeHandler Move = null;
        /// <summary>
        /// indicates end of NMEA sentence sequence
        /// </summary>
        public event NodesUpdatesHandler Updated = null;
        /// <summary>
        /// indicates node manager has been cleared
        /// </summary>
        public event ResetAllNodeHandler Reset = null;
        /// <summary>
        /// indicates local position was updated
        /// </summary>
        public event UpdateLocalNodeHandler LocalMove = null;
        /// <summary>
        /// indicates the tracked node has changed
        /// </summary>
        public event ActiveNodeChangedHandler NodeChanged = null;
        /// <summary>
        /// indicates $GPWPL parsed
        /// </summary>
        public event WaypointHandler WayPoint = null;
        #endregion

        #region properties
        /// <summary>
        /// encoded as hhmmss, 01:03:59 becomes 10359
        /// our local node's most recent time
        /// </summary>
        public uint LocalTime
        {
            get
            {
                return _localNode.GpsTime;
            }
        }
        /// <summary>
        /// stored as the number of seconds since midnight
        /// our local node's most recent time
        /// </summary>
        public uint LocalTimeSecs
        {
            get
            {
                return _localNode.TimeSecs;
            }
        }
        /// <summary>
        /// our local node's most recent latitude
        /// </summary>
        public double CurrentLatitude
        {
            get
            {
                return _localNode.Latitude;
            }
        }
        /// <summary>
        /// our local node's most recent longitude
        /// </summary>
        public double CurrentLongitude
        {
            get
            {
                return _localNode.Longitude;
            }
        }
        /// <summary>
        /// our local node's most recent race mile
        /// </summary>
        public int CurrentRaceMile
        {
            get
            {
                return _localNode.RaceMile;
            }
        }
        /// <summary>
        /// identifies the tracked node
        /// </summary>
        public string ActiveNode
        {
            get
            {
                // This is null after Clear() or before the first NextNode(). It depends on
                // _nActiveNode staying below m_NodeKeys.Count, which holds because keys are only
                // removed all at once in Clear().
                return ((((m_NodeKeys.Count > 0 && _nActiveNode >= 0) ? m_NodeKeys[_nActiveNode] : null)));
            }
        }
        #endregion

        #region members
        /// <summary>
        /// raise an node-changed event if possible
        /// </summary>
        public void NextNode()
        {
            if (0 < m_NodeKeys.Count)
            {
                // The index wraps to 0 after the last key, and the first call after Clear()
                // selects index 0. m_NodeKeys is never reordered, so the cycle follows insertion
                // order.
                _nActiveNode = ((_nActiveNode + 1) % m_NodeKeys.Count);
                if (NodeChanged != null)
                {
                    NodeEventArgs e = new NodeEventArgs(m_NodeKeys[_nActiveNode]);
                    NodeChanged(this, e);
                }
            }
        }

        /// <summary>
        /// update 1A node position, speed, bearing, distance, age
        /// </summary>
        /// <param name="dLatitude"></param>
        /// <param name="dLongitude"></param>
        public void SetLocalPosition(double dLatitude, double dLongitude, uint unEncTime, mapCourseCollection CourseMarkers)
        {
            _localNode.Latitude = dLatitude;
            _localNode.Longitude = dLongitude;

            _localNode.GpsTime = unEncTime;
            // The local node is its own reference, so its age is always zero.
            _localNode.Age = 0;

            // GpsTime packs hh, mm and ss as decimal digits, so 10359 splits into 1 hour, 3
            // minutes and 59 seconds. No range check is made, so a value such as 16099 gives 60
            // seconds rather than being rejected.
            uint nHrs = (_localNode.GpsTime / 10000);
            uint nMins = (_localNode.GpsTime % 10000) / 100;
            uint nSecs = (_localNode.GpsTime % 100);

            // adjust times from 1000 notation to exact to the second for age calculation
            uint unTimeSecs = nHrs * 60 * 60 + nMins * 60 + nSecs;
            _localNode.TimeSecs = unTimeSecs;

            // update all node's distance and bearing every GPS_DECIMATION seconds
            //  and recalculate ages
            foreach (mapNode node in m_NodeDictionary.Values)
            {
                // The test uses the local time, so on a given call either every node gets a new
                // distance and bearing or none does. With GPS_DECIMATION = 10, only local times
                // ending in a 0 second refresh them. A GPS_DECIMATION of zero would throw
                // DivideByZeroException here.
                if (0 == (_localNode.TimeSecs % GPS_DECIMATION))
                {
                    node.Distance = MapTools.getDistanceMiles(_localNode.Longitude, _localNode.Latitude, node.Longitude, node.Latitude);
                    node.Bearing = MapTools.getBearingDegrees(_localNode.Longitude, _localNode.Latitude, node.Longitude, node.Latitude);
                }
                // Age is recomputed for every node on every local fix, even when distance and
                // bearing are skipped. This keeps ages current between node reports.
                nHrs = (node.GpsTime / 10000);
                nMins = (node.GpsTime % 10000) / 100;
                nSecs = (node.GpsTime % 100);
                // adjust times from 1000 notation to exact to the second for age calculation
                unTimeSecs = nHrs * 60 * 60 + nMins * 60 + nSecs;
                // A node stamp later than the local stamp is read as coming from before midnight.
                // For example local 5 s and node 86395 s give an age of 86400 - 86395 + 5 = 10.
                // The same rule also turns a node stamp that is slightly ahead of the local clock
                // into an age of nearly a full day.
                if (_localNode.TimeSecs < unTimeSecs)
                    // midnight rollover
                    node.Age = (24 * 60 * 60 - unTimeSecs + _localNode.TimeSecs);
                else
                    node.Age = (_localNode.TimeSecs - unTimeSecs);
            }
            if (LocalMove != null)
                LocalMove(this);
        }

        /// <summary>
        /// clear out nodes and reset active node index
        /// </summary>
        public void Clear()
        {
            // The index is reset before the collections are cleared, so ActiveNode never indexes
            // an empty list. Reset is raised only after all state is empty.
            _nActiveNode = -1;
            m_NodeDictionary.Clear();
            m_NodeKeys.Clear();
            if (Reset != null)
                Reset(this);
        }
        /// <summary>
        /// how many nodes are being tracked
        /// </summary>
        public int Count
        {
            get
            {
                return (this.m_NodeDictionary.Count);
            }
        }
        /// <summary>
        /// returns a mapNode object based on node id
        /// </summary>
        /// <param name="strNodeKey"></param>
        /// <returns></returns>
        public mapNode this[string strNodeKey]
        {
            get
            {
                mapNode _obj = null;
                // Checking for null first avoids the ArgumentNullException that ContainsKey throws
                // on a null key. An unknown key returns null.
                if ((null != strNodeKey) && (m_NodeDictionary.ContainsKey(strNodeKey)))
                {
                    m_NodeDictionary.TryGetValue(strNodeKey, out _obj);
                }
                return (_obj);
            }
        }
        /// <summary>
        /// Returns a mapNode ID (as a key into m_NodeDictionary) at a given nodefleet index
        /// </summary>
        /// <param name="nIndex">fleet position of node</param>
        /// <returns></returns>
        public string this[int nIndex]
        {
            get
            {
                // An out-of-range index returns null instead of throwing.
                if (0 > nIndex)
                {
                    // account for invalid node information
                    return (null);
                }
                if (nIndex >= m_NodeKeys.Count)
                {
                    // account for invalid node information
                    return (null);
                }
                return (m_NodeKeys[nIndex]);
            }
        }
        /// <summary>
        /// adds the node to the manager and list. raise events if we add
        /// </summary>
        /// <param name="strNodeKey"></param>
        /// <param name="newNode"></param>
        public void AddNode(string strNodeKey, mapNode newNode, mapCourseCollection CourseMarkers)
        {
            // A duplicate key is ignored silently. The first node object is kept and no Add event
            // is raised. The dictionary and the key list are always added to together, which keeps
            // both counts equal.
            if (!m_NodeDictionary.ContainsKey(strNodeKey))
            {
                m_NodeDictionary.Add(strNodeKey, newNode);
                m_NodeKeys.Add(strNodeKey);

                // raise add event
                if (Add != null)
                {
                    NodeEventArgs e = new NodeEventArgs(strNodeKey);
                    Add(this, e);
                }
            }
        }

        /// <summary>
        /// add a waypoint to a map
        /// </summary>
        public void NewWaypoint(string sText, double dLatitude, double dLongitude)
        {
            // raise waypoint parsed event
            if (WayPoint != null)
            {
                WaypointEventArgs e = new WaypointEventArgs(sText, dLatitude, dLongitude);
                WayPoint(this, e);
            }
        }

        /// <summary>
        /// move the node to a new location and raise an event to invalidate map
        /// </summary>
        /// <param name="strNodeKey"></param>
        /// <param name="dLatitude"></param>
        /// <param name="dLongitude"></param>
        public void MoveNode(string strNodeKey, double dLatitude, double dLongitude, double dSpeed, uint unEncTime, mapCourseCollection CourseMarkers)
        {
            // Moves for unknown keys are dropped. A node must go through AddNode before its moves
            // register.
            if (m_NodeDictionary.ContainsKey(strNodeKey))
            {
                mapNode _objMN = null;
                if (m_NodeDictionary.TryGetValue(strNodeKey, out _objMN))
                {
                    if (null != _objMN)
                    {
                        _objMN.Latitude = dLatitude;
                        _objMN.Longitude = dLongitude;
                        _objMN.GpsTime = unEncTime;
                        _objMN.Speed = dSpeed;
                        // Unlike SetLocalPosition, a move always refreshes distance and bearing,
                        // whatever the decimation. Before the first local fix they are measured
                        // from the local node's default position.
                        _objMN.Distance = MapTools.getDistanceMiles(_localNode.Longitude, _localNode.Latitude, _objMN.Longitude, _objMN.Latitude);
                        _objMN.Bearing = MapTools.getBearingDegrees(_localNode.Longitude, _localNode.Latitude, _objMN.Longitude, _objMN.Latitude);

                        // for GPS stamps and ages
                        uint nHrs = (_localNode.GpsTime / 10000);
                        uint nMins = (_localNode.GpsTime % 10000) / 100;
                        uint nSecs = (_localNode.GpsTime % 100);
                        uint unLocalTimeSecs = nHrs * 60 * 60 + nMins * 60 + nSecs;

                        // for GPS stamps and ages
                        nHrs = (_objMN.GpsTime / 10000);
                        nMins = (_objMN.GpsTime % 10000) / 100;
                        nSecs = (_objMN.GpsTime % 100);

                        // make a dword of our dex encoded times for compare and sort
                        uint unNodeTimeSecs = nHrs * 60 * 60 + nMins * 60 + nSecs;

                        // This is the same midnight rule as in SetLocalPosition. The age here is
                        // measured against the last local fix, not the current wall clock.
                        if (unLocalTimeSecs < unNodeTimeSecs)
                            // midnight rollover
                            _objMN.Age = (24 * 60 * 60 - unNodeTimeSecs + unLocalTimeSecs);
                        else
                            _objMN.Age = (unLocalTimeSecs - unNodeTimeSecs);

                        // raise move event
                        if (Move != null)
                        {
                            NodeEventArgs e = new NodeEventArgs(strNodeKey);
                            Move(this, e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// flag or unflag a node (EMERG attr in GPRMC)
        /// </summary>
        /// <param name="strNodeKey"></param>
        /// <param name="bFlag"></param>
        public void FlagNode(string strNodeKey, bool bFlag)
        {
            if (m_NodeDictionary.ContainsKey(strNodeKey))
            {
                mapNode _obj = null;
                if (m_NodeDictionary.TryGetValue(strNodeKey, out _obj))
                {
                    if (null != _obj)
                    {
                        _obj.Flagged = bFlag;
                    }
                }
            }
        }

        /// <summary>
        /// parses the NMEA sentence harness
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ParseNMEAString(object sender, NMEAToolkit.StringDistributeEventArgs e)
        {
            // The labels are compared with exact, case-sensitive matches.
            if ("AGMDRAINO" == e.Value.Label)
            {
                // clear old data and restart
                Clear();
                // A drain clears all nodes but leaves _bUpdateRequired as it was, so a pending
                // update can still fire after the clear.
                return;
            }
            else if ("AGMRT" == e.Value.Label)
            {
                // wait till the next sentence before raising the update event
                _bUpdateRequired = true;
                return;
            }
            else if ("GPWPL" == e.Value.Label)
            {
                NMEAToolkit.Response.GPWPL _obj = new NMEAToolkit.Response.GPWPL();
                // Waypoint sentences that fail to parse are dropped without any event.
                if (_obj.ParseSentence(e.Value))
                {
                    NewWaypoint(_obj.ID, _obj.Latitude, _obj.Longitude);
                }
            }
            else if (_bUpdateRequired)
            {
                _bUpdateRequired = false;
                if (Updated != null)
                {
                    Updated(this);
                }
            }
        }

        /// <summary>
        /// iterates over the managed nodes updating each with the race mile from the argument
        /// </summary>
        /// <param name="CourseMarkers">CourseName watcher</param>
        public void CalculateAllNodesRaceMiles(mapCourseCollection CourseMarkers)
        {
            foreach (mapNode node in m_NodeDictionary.Values)
            {
                // Each node computes its race mile from the same course collection. No events are
                // raised here.
                node.CalculateRaceMile(CourseMarkers);
            }
        }

        /// <summary>
        /// updates to local node with raceile from the argument
        /// </summary>
        /// <param name="CourseMarkers"></param>
        public void CalculateLocalRaceMiles(mapCourseCollection CourseMarkers)
        {
            this._localNode.CalculateRaceMile(CourseMarkers);
        }
        #endregion
    }

    #region event handlers
    /// <summary>
    /// Indicates that a node has been added to the node manager
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void AddNodeHandler(object sender, NodeEventArgs e);

    /// <summary>
    /// Indicates that a node has changed position
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void MoveNodeHandler(object sender, NodeEventArgs e);

    /// <summary>
    /// indicates that node positions have been brought up to date.
    /// </summary>
    /// <param name="sender"></param>
    public delegate void NodesUpdatesHandler(object sender);

    /// <summary>
    /// indicates that all nodes have been cleared
    /// </summary>
    /// <param name="sender"></param>
    public delegate void ResetAllNodeHandler(object sender);

    /// <summary>
    /// indicates that the local position was updated
    /// </summary>
    /// <param name="sender"></param>
    public delegate void UpdateLocalNodeHandler(object sender);

    /// <summary>
    /// indicates that the tracked node has changed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void ActiveNodeChangedHandler(object sender, NodeEventArgs e);

    /// <summary>
    /// indicates that ALL assets have been loaded into the map
    /// </summary>
    /// <param name="sender"></param>
    public delegate void MapLoadCompleted(object sender);

    /// <summary>
    /// indicates that GPWPL was parsed
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    public delegate void WaypointHandler(object sender, WaypointEventArgs e);
    #endregion

    #endregion
}
