/*
 * Turns each checked sentence into events. Distribute first raises the catch-all event with the
 * raw sentence, then matches the TYPE text against the case labels. On a match, _Parse builds a
 * new response object of that class and runs its ParseSentence, whose field readers throw on a
 * missing or malformed field, which makes it return false. Only a parsed object with at least one
 * handler attached reaches the typed event, wrapped in its own event args. No state is kept
 * between calls, and each sentence gets its own response object, so handlers never share one.
 */
using System;

namespace NMEAToolkit
{
    /// <summary>
    /// Raises one Distribute event per response TYPE, and DistributeString for every sentence,
    /// always with the distributor itself as sender (so a subclass can carry context, e.g. the
    /// unit the sentences came from). Filled by NMEAParser through its NewString property.
    /// </summary>
    public class StringDistributor
    {
        #region events
        /// <summary>
        /// Raised first for every sentence that passes the checksum, whatever its Label or TYPE.
        /// </summary>
        public event StringDistributeHandler DistributeString;
        /// <summary>
        /// Each event pairs with one case in Distribute; a new message type needs both its event
        /// here and its case there, or it only reaches DistributeString.
        /// </summary>
        public event ResponseAGMDATHandler DistributeAGMDAT;
        public event ResponseAGMSTATEHandler DistributeAGMSTATE;
        public event ResponseANTSTATHandler DistributeANTSTAT;
        public event ResponseCHOPSTATHandler DistributeCHOPSTAT;
        public event ResponseCURRENTTIMEHandler DistributeCURRENTTIME;
        public event ResponseDEFAULTHandler DistributeDEFAULT;
        public event ResponseDETECTINFOHandler DistributeDETECTINFO;
        public event ResponseDISCONNECTACKHandler DistributeDISCONNECTACK;
        public event ResponseFILESTATHandler DistributeFILESTAT;
        public event ResponseFLASHSTATHandler DistributeFLASHSTAT;
        public event ResponseFSDIRENTRYHandler DistributeFSDIRENTRY;
        public event ResponseFSDIRERRORHandler DistributeFSDIRERROR;
        public event ResponseFSERRORHandler DistributeFSERROR;
        public event ResponseFSSUCCESSHandler DistributeFSSUCCESS;
        public event ResponseIDENTHandler DistributeIDENT;
        public event ResponsePARAMHandler DistributePARAM;
        public event ResponsePINGHandler DistributePING;
        public event ResponsePOWERSTATHandler DistributePOWERSTAT;
        public event ResponseSENSORSTATHandler DistributeSENSORSTAT;
        public event ResponseSHUTDOWNHandler DistributeSHUTDOWN;
        public event ResponseSTATEBATTERYHandler DistributeSTATEBATTERY;
        public event ResponseSTATECANHandler DistributeSTATECAN;
        public event ResponseSTATEGPSFIXHandler DistributeSTATEGPSFIX;
        public event ResponseSTATEGPSHandler DistributeSTATEGPS;
        public event ResponseSTATEHFPHandler DistributeSTATEHFP;
        public event ResponseSTATEINANDHandler DistributeSTATEINAND;
        public event ResponseSTATEMONITORHandler DistributeSTATEMONITOR;
        public event ResponseSTATERTCTIMEHandler DistributeSTATERTCTIME;
        public event ResponseSTREAMSTATHandler DistributeSTREAMSTAT;
        public event ResponseWAKEALARMSTATHandler DistributeWAKEALARMSTAT;
        public event ResponseXFERDONEHandler DistributeXFERDONE;
        public event ResponseXFERERRORHandler DistributeXFERERROR;
        public event ResponseXFERREADYHandler DistributeXFERREADY;
        #endregion

        #region members
        /// <summary>
        /// Hands a sentence to the catch-all event, then by its TYPE (field 1) to the typed event.
        /// A TYPE with no event, or values that do not parse, raise only the catch-all event.
        /// </summary>
        internal void Distribute(NMEASentence pSentence)
        {
            // Raised before any parsing, so subscribers see malformed and unknown sentences too;
            // an exception thrown by one of its handlers leaves Distribute before the typed event
            // is raised.
            if (DistributeString != null)
                DistributeString(this, new StringDistributeEventArgs(pSentence));
            // The match is exact and case-sensitive, so "agmstate" hits no case. No case is GPWPL,
            // and a waypoint's field 1 is a latitude, so such sentences reach only
            // DistributeString.
            switch (pSentence.Type)
            {
                // _Parse runs first in every condition, so a sentence is parsed even when nobody
                // listens; the handler check only decides whether the result is handed on.
                case "AGMDAT":
                    if (_Parse(pSentence, out Response.AGMDAT agmdat) && DistributeAGMDAT != null)
                        DistributeAGMDAT(this, new ResponseAGMDATEventArgs(agmdat));
                    break;
                case "AGMSTATE":
                    // AGMSTATE reads its state with Enum.Parse, which is case-sensitive here:
                    // "MONITORING" passes, but "Monitoring" throws, ParseSentence returns false
                    // and no AGMSTATE event is raised.
                    if (_Parse(pSentence, out Response.AGMSTATE agmstate) && DistributeAGMSTATE != null)
                        DistributeAGMSTATE(this, new ResponseAGMSTATEEventArgs(agmstate));
                    break;
                case "ANTSTAT":
                    if (_Parse(pSentence, out Response.ANTSTAT antstat) && DistributeANTSTAT != null)
                        DistributeANTSTAT(this, new ResponseANTSTATEventArgs(antstat));
                    break;
                case "CHOPSTAT":
                    if (_Parse(pSentence, out Response.CHOPSTAT chopstat) && DistributeCHOPSTAT != null)
                        DistributeCHOPSTAT(this, new ResponseCHOPSTATEventArgs(chopstat));
                    break;
                case "CURRENTTIME":
                    if (_Parse(pSentence, out Response.CURRENTTIME currenttime) && DistributeCURRENTTIME != null)
                        DistributeCURRENTTIME(this, new ResponseCURRENTTIMEEventArgs(currenttime));
                    break;
                // DEFAULT derives from PARAM, but only DistributeDEFAULT fires for it; PARAM
                // subscribers do not see stored defaults.
                case "DEFAULT":
                    if (_Parse(pSentence, out Response.DEFAULT dflt) && DistributeDEFAULT != null)
                        DistributeDEFAULT(this, new ResponseDEFAULTEventArgs(dflt));
                    break;
                case "DETECTINFO":
                    if (_Parse(pSentence, out Response.DETECTINFO detectinfo) && DistributeDETECTINFO != null)
                        DistributeDETECTINFO(this, new ResponseDETECTINFOEventArgs(detectinfo));
                    break;
                case "DISCONNECTACK":
                    if (_Parse(pSentence, out Response.DISCONNECTACK disconnectack) && DistributeDISCONNECTACK != null)
                        DistributeDISCONNECTACK(this, new ResponseDISCONNECTACKEventArgs(disconnectack));
                    break;
                // FILESTAT and the other free-text classes read no fields of their own, so any
                // sentence with that TYPE parses, and the subscriber gets the raw text through
                // Sentence or ToString.
                case "FILESTAT":
                    if (_Parse(pSentence, out Response.FILESTAT filestat) && DistributeFILESTAT != null)
                        DistributeFILESTAT(this, new ResponseFILESTATEventArgs(filestat));
                    break;
                case "FLASHSTAT":
                    if (_Parse(pSentence, out Response.FLASHSTAT flashstat) && DistributeFLASHSTAT != null)
                        DistributeFLASHSTAT(this, new ResponseFLASHSTATEventArgs(flashstat));
                    break;
                case "FSDIRENTRY":
                    if (_Parse(pSentence, out Response.FSDIRENTRY fsdirentry) && DistributeFSDIRENTRY != null)
                        DistributeFSDIRENTRY(this, new ResponseFSDIRENTRYEventArgs(fsdirentry));
                    break;
                case "FSDIRERROR":
                    if (_Parse(pSentence, out Response.FSDIRERROR fsdirerror) && DistributeFSDIRERROR != null)
                        DistributeFSDIRERROR(this, new ResponseFSDIRERROREventArgs(fsdirerror));
                    break;
                case "FSERROR":
                    if (_Parse(pSentence, out Response.FSERROR fserror) && DistributeFSERROR != null)
                        DistributeFSERROR(this, new ResponseFSERROREventArgs(fserror));
                    break;
                case "FSSUCCESS":
                    if (_Parse(pSentence, out Response.FSSUCCESS fssuccess) && DistributeFSSUCCESS != null)
                        DistributeFSSUCCESS(this, new ResponseFSSUCCESSEventArgs(fssuccess));
                    break;
                case "IDENT":
                    if (_Parse(pSentence, out Response.IDENT ident) && DistributeIDENT != null)
                        DistributeIDENT(this, new ResponseIDENTEventArgs(ident));
                    break;
                // The parameter number is cast to PARAMETERS, and a cast from int never checks the
                // value, so a number with no named member still parses.
                case "PARAM":
                    if (_Parse(pSentence, out Response.PARAM param) && DistributePARAM != null)
                        DistributePARAM(this, new ResponsePARAMEventArgs(param));
                    break;
                case "PING":
                    if (_Parse(pSentence, out Response.PING ping) && DistributePING != null)
                        DistributePING(this, new ResponsePINGEventArgs(ping));
                    break;
                case "POWERSTAT":
                    if (_Parse(pSentence, out Response.POWERSTAT powerstat) && DistributePOWERSTAT != null)
                        DistributePOWERSTAT(this, new ResponsePOWERSTATEventArgs(powerstat));
                    break;
                case "SENSORSTAT":
                    if (_Parse(pSentence, out Response.SENSORSTAT sensorstat) && DistributeSENSORSTAT != null)
                        DistributeSENSORSTAT(this, new ResponseSENSORSTATEventArgs(sensorstat));
                    break;
                case "SHUTDOWN":
                    if (_Parse(pSentence, out Response.SHUTDOWN shutdown) && DistributeSHUTDOWN != null)
                        DistributeSHUTDOWN(this, new ResponseSHUTDOWNEventArgs(shutdown));
                    break;
                case "STATEBATTERY":
                    // "$AGM,STATEBATTERY,12.6" gives Volts 12.6; a sentence ending right after
                    // STATEBATTERY makes Double(2) index past the fields, so no event is raised.
                    if (_Parse(pSentence, out Response.STATEBATTERY statebattery) && DistributeSTATEBATTERY != null)
                        DistributeSTATEBATTERY(this, new ResponseSTATEBATTERYEventArgs(statebattery));
                    break;
                case "STATECAN":
                    if (_Parse(pSentence, out Response.STATECAN statecan) && DistributeSTATECAN != null)
                        DistributeSTATECAN(this, new ResponseSTATECANEventArgs(statecan));
                    break;
                // STATEGPSFIX and STATEGPS are separate labels; since matching is on the whole
                // TYPE, neither catches the other.
                case "STATEGPSFIX":
                    // STATEGPSFIX reads fields 2 to 11, so a sentence with fewer than twelve
                    // fields, or a FixTime not in the 14-digit form, fails and raises nothing
                    // typed.
                    if (_Parse(pSentence, out Response.STATEGPSFIX stategpsfix) && DistributeSTATEGPSFIX != null)
                        DistributeSTATEGPSFIX(this, new ResponseSTATEGPSFIXEventArgs(stategpsfix));
                    break;
                case "STATEGPS":
                    if (_Parse(pSentence, out Response.STATEGPS stategps) && DistributeSTATEGPS != null)
                        DistributeSTATEGPS(this, new ResponseSTATEGPSEventArgs(stategps));
                    break;
                case "STATEHFP":
                    if (_Parse(pSentence, out Response.STATEHFP statehfp) && DistributeSTATEHFP != null)
                        DistributeSTATEHFP(this, new ResponseSTATEHFPEventArgs(statehfp));
                    break;
                case "STATEINAND":
                    // BytesTotal and BytesRemain are read as long, so sizes beyond the int range
                    // parse here, unlike the Filesize of XFERREADY.
                    if (_Parse(pSentence, out Response.STATEINAND stateinand) && DistributeSTATEINAND != null)
                        DistributeSTATEINAND(this, new ResponseSTATEINANDEventArgs(stateinand));
                    break;
                case "STATEMONITOR":
                    if (_Parse(pSentence, out Response.STATEMONITOR statemonitor) && DistributeSTATEMONITOR != null)
                        DistributeSTATEMONITOR(this, new ResponseSTATEMONITOREventArgs(statemonitor));
                    break;
                case "STATERTCTIME":
                    if (_Parse(pSentence, out Response.STATERTCTIME statertctime) && DistributeSTATERTCTIME != null)
                        DistributeSTATERTCTIME(this, new ResponseSTATERTCTIMEEventArgs(statertctime));
                    break;
                case "STREAMSTAT":
                    if (_Parse(pSentence, out Response.STREAMSTAT streamstat) && DistributeSTREAMSTAT != null)
                        DistributeSTREAMSTAT(this, new ResponseSTREAMSTATEventArgs(streamstat));
                    break;
                case "WAKEALARMSTAT":
                    if (_Parse(pSentence, out Response.WAKEALARMSTAT wakealarmstat) && DistributeWAKEALARMSTAT != null)
                        DistributeWAKEALARMSTAT(this, new ResponseWAKEALARMSTATEventArgs(wakealarmstat));
                    break;
                case "XFERDONE":
                    if (_Parse(pSentence, out Response.XFERDONE xferdone) && DistributeXFERDONE != null)
                        DistributeXFERDONE(this, new ResponseXFERDONEEventArgs(xferdone));
                    break;
                case "XFERERROR":
                    if (_Parse(pSentence, out Response.XFERERROR xfererror) && DistributeXFERERROR != null)
                        DistributeXFERERROR(this, new ResponseXFERERROREventArgs(xfererror));
                    break;
                // Filesize is an int, so a size above 2,147,483,647 overflows in int.Parse, fails
                // the parse and raises no XFERREADY event.
                case "XFERREADY":
                    if (_Parse(pSentence, out Response.XFERREADY xferready) && DistributeXFERREADY != null)
                        DistributeXFERREADY(this, new ResponseXFERREADYEventArgs(xferready));
                    break;
            }
        }

        /// <summary>
        /// The new() constraint lets each case name only its class; the out value is set even on
        /// failure, but each caller drops it when the result is false.
        /// </summary>
        static bool _Parse<T>(NMEASentence pSentence, out T pMessage) where T : Response.NMEAResponse, new()
        {
            // A new object for each sentence, because a response object holds its sentence and
            // values in instance fields that ParseSentence overwrites.
            pMessage = new T();
            // ParseSentence catches every exception from the field readers (missing index, bad
            // number, bad time, unknown enum name) and turns it into false, so nothing thrown
            // while parsing leaves Distribute.
            return pMessage.ParseSentence(pSentence);
        }
        #endregion
    }
}
