/*
 * Declares the delegate signatures used to hand parsed device responses and distributed sentence
 * strings to subscribers, plus the numbered list of user parameters and flags. Each
 * Response…Handler takes the sender and its own matching Response…EventArgs type. A subscriber
 * method can be attached only if it returns void and takes exactly that pair of arguments.
 */
namespace NMEAToolkit {
    #region response event handlers
    /// <summary>
    /// Every handler here differs only in its event-args type. A method written for one response
    /// kind cannot be attached to another kind's event without a matching second parameter.
    /// </summary>
    public delegate void ResponseAGMDATHandler(object sender, ResponseAGMDATEventArgs e);
    public delegate void ResponseAGMSTATEHandler(object sender, ResponseAGMSTATEEventArgs e);
    public delegate void ResponseANTSTATHandler(object sender, ResponseANTSTATEventArgs e);
    public delegate void ResponseCHOPSTATHandler(object sender, ResponseCHOPSTATEventArgs e);
    public delegate void ResponseCURRENTTIMEHandler(object sender, ResponseCURRENTTIMEEventArgs e);
    public delegate void ResponseDEFAULTHandler(object sender, ResponseDEFAULTEventArgs e);
    public delegate void ResponseDETECTINFOHandler(object sender, ResponseDETECTINFOEventArgs e);
    public delegate void ResponseDISCONNECTACKHandler(object sender, ResponseDISCONNECTACKEventArgs e);
    public delegate void ResponseFILESTATHandler(object sender, ResponseFILESTATEventArgs e);
    public delegate void ResponseFLASHSTATHandler(object sender, ResponseFLASHSTATEventArgs e);
    public delegate void ResponseFSDIRENTRYHandler(object sender, ResponseFSDIRENTRYEventArgs e);
    public delegate void ResponseFSDIRERRORHandler(object sender, ResponseFSDIRERROREventArgs e);
    public delegate void ResponseFSERRORHandler(object sender, ResponseFSERROREventArgs e);
    public delegate void ResponseFSSUCCESSHandler(object sender, ResponseFSSUCCESSEventArgs e);
    public delegate void ResponseIDENTHandler(object sender, ResponseIDENTEventArgs e);
    public delegate void ResponsePARAMHandler(object sender, ResponsePARAMEventArgs e);
    public delegate void ResponsePINGHandler(object sender, ResponsePINGEventArgs e);
    public delegate void ResponsePOWERSTATHandler(object sender, ResponsePOWERSTATEventArgs e);
    public delegate void ResponseSENSORSTATHandler(object sender, ResponseSENSORSTATEventArgs e);
    public delegate void ResponseSHUTDOWNHandler(object sender, ResponseSHUTDOWNEventArgs e);
    public delegate void ResponseSTATEBATTERYHandler(object sender, ResponseSTATEBATTERYEventArgs e);
    public delegate void ResponseSTATECANHandler(object sender, ResponseSTATECANEventArgs e);
    public delegate void ResponseSTATEGPSFIXHandler(object sender, ResponseSTATEGPSFIXEventArgs e);
    public delegate void ResponseSTATEGPSHandler(object sender, ResponseSTATEGPSEventArgs e);
    public delegate void ResponseSTATEHFPHandler(object sender, ResponseSTATEHFPEventArgs e);
    public delegate void ResponseSTATEINANDHandler(object sender, ResponseSTATEINANDEventArgs e);
    public delegate void ResponseSTATEMONITORHandler(object sender, ResponseSTATEMONITOREventArgs e);
    public delegate void ResponseSTATERTCTIMEHandler(object sender, ResponseSTATERTCTIMEEventArgs e);
    public delegate void ResponseSTREAMSTATHandler(object sender, ResponseSTREAMSTATEventArgs e);
    public delegate void ResponseWAKEALARMSTATHandler(object sender, ResponseWAKEALARMSTATEventArgs e);
    public delegate void ResponseXFERDONEHandler(object sender, ResponseXFERDONEEventArgs e);
    public delegate void ResponseXFERERRORHandler(object sender, ResponseXFERERROREventArgs e);
    public delegate void ResponseXFERREADYHandler(object sender, ResponseXFERREADYEventArgs e);
    /// <summary>
    /// NodeManager.ParseNMEAString has this exact shape, so it can subscribe to a
    /// StringDistributeHandler event. It reads e.Value.Label to choose between clearing nodes,
    /// deferring the Updated event, or parsing a waypoint.
    /// </summary>
    public delegate void StringDistributeHandler(object sender, StringDistributeEventArgs e);
    #endregion

    #region USER_PARAMETERS enumveration
    /// <summary>
    /// No member sets an explicit value, so members count up from 0 in declaration order on an int
    /// base: CUTOFFFREQ is 0, ANTGAIN 1, INITIALREADY 12, FIRMWARE 18 and FACTORYID 41. Casting an
    /// int back to PARAMETERS gives the member at that position.
    /// </summary>
    public enum PARAMETERS : int
    {
        /// <summary>
        /// Inserting, removing or reordering any member renumbers every member after it, so any
        /// stored or exchanged numeric value would then name a different entry.
        /// </summary>
        CUTOFFFREQ,
        ANTGAIN,
        GEOGAIN,
        JOBNAME,
        SITENAME,
        SITECOMMENTS,
        TIMETRYGPS,
        TIMERETRYGPS,
        NEEDGPSDATA,
        RTCSTALE,
        RTCTOOSTALE,
        AUTOMONDLY,
        /// <summary>
        /// Flags and parameters share one numbering sequence, so INITIALREADY at 12 sits between
        /// parameter values 11 and 14, and nothing in the values separates the two kinds.
        /// </summary>
        INITIALREADY, // flag, not parameter, same below
        REQUIRESYNC,
        TURNBTOFF,
        BTOFFTIME,
        WATCHMAINTASK,
        AGMNAME,
        FIRMWARE, // GUI and F/W override, same below
        BOOTVERSION, // GUI and F/W override, same below
        HARDWARE, // GUI and F/W override, same below
        GEOEXTGAIN,
        GEOINTGAIN,
        ANTHORZGAIN,
        ANTHORZTHRESH,
        ANTVERTGAIN,
        ANTVERTTHRESH,
        ANTEXTGAIN,
        ANTEXTTHRESH,
        ANTHORZINAROW,
        ANTVERTINAROW,
        ANTEXTINAROW,
        AMRAUTODETECT,
        ANTAUTODETECT,
        ANTVAUTODETECT,
        ANTEAUTODETECT,
        DLANDMONITOR,
        FRIENDLYNAME,
        TIMEZONE,
        HFPADDRESS,
        HFPPASSKEY,
        /// <summary>
        /// The trailing comma is allowed in C#, and a member added after FACTORYID takes 42 without
        /// shifting any existing number.
        /// </summary>
        FACTORYID,
    };
    #endregion

} // NMEAToolKit
