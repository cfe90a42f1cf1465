/*
 * Defines the event-argument types that carry a parsed device response to its subscribers. A
 * single generic base class stores the message, which is passed in once through the constructor
 * and then only read through Message. Each non-generic subclass closes that base over one type
 * from NMEAToolkit.Response and just forwards its constructor argument, so every response kind
 * gets its own named EventArgs class. A handler therefore receives the typed response object
 * directly and never has to cast from the raw sentence.
 */
using System;

namespace NMEAToolkit
{
    /// <summary>
    /// Base of the Response*EventArgs: Message is the parsed sentence, of the NMEAToolkit.Response
    /// class named after its TYPE.
    /// </summary>
    public class ResponseEventArgs<T> : EventArgs
    {
        /// <summary>
        /// This field is assigned only in the constructor, so the reference returned by Message
        /// never changes after construction.
        /// </summary>
        T _Message;
        /// <summary>
        /// T has no constraint and pMessage is stored as given, without a null check, so a null
        /// message reaches the handlers unchanged.
        /// </summary>
        public ResponseEventArgs(T pMessage)
        {
            _Message = pMessage;
        }
        /// <summary>
        /// This property has a getter only. Code that raises the event decides which response
        /// object it carries, and subscribers can only read it.
        /// </summary>
        public T Message
        {
            get
            {
                return _Message;
            }
        }
    }

    /// <summary>
    /// Every line from here to the end follows the same one-line pattern: the class is named
    /// Response plus the Response type name plus EventArgs, it derives from ResponseEventArgs of
    /// that type, and its only constructor passes the message to the base. To support a new
    /// Response type, add a line of the same shape. The non-generic name lets an event be declared
    /// with a plain EventArgs subclass rather than a generic one.
    /// </summary>
    public class ResponseAGMDATEventArgs : ResponseEventArgs<Response.AGMDAT> { public ResponseAGMDATEventArgs(Response.AGMDAT pMessage) : base(pMessage) { } }
    public class ResponseAGMSTATEEventArgs : ResponseEventArgs<Response.AGMSTATE> { public ResponseAGMSTATEEventArgs(Response.AGMSTATE pMessage) : base(pMessage) { } }
    public class ResponseANTSTATEventArgs : ResponseEventArgs<Response.ANTSTAT> { public ResponseANTSTATEventArgs(Response.ANTSTAT pMessage) : base(pMessage) { } }
    public class ResponseCHOPSTATEventArgs : ResponseEventArgs<Response.CHOPSTAT> { public ResponseCHOPSTATEventArgs(Response.CHOPSTAT pMessage) : base(pMessage) { } }
    public class ResponseCURRENTTIMEEventArgs : ResponseEventArgs<Response.CURRENTTIME> { public ResponseCURRENTTIMEEventArgs(Response.CURRENTTIME pMessage) : base(pMessage) { } }
    /// <summary>
    /// Like its neighbours, this class adds no members of its own, so Message is the only data a
    /// handler gets.
    /// </summary>
    public class ResponseDEFAULTEventArgs : ResponseEventArgs<Response.DEFAULT> { public ResponseDEFAULTEventArgs(Response.DEFAULT pMessage) : base(pMessage) { } }
    public class ResponseDETECTINFOEventArgs : ResponseEventArgs<Response.DETECTINFO> { public ResponseDETECTINFOEventArgs(Response.DETECTINFO pMessage) : base(pMessage) { } }
    public class ResponseDISCONNECTACKEventArgs : ResponseEventArgs<Response.DISCONNECTACK> { public ResponseDISCONNECTACKEventArgs(Response.DISCONNECTACK pMessage) : base(pMessage) { } }
    public class ResponseFILESTATEventArgs : ResponseEventArgs<Response.FILESTAT> { public ResponseFILESTATEventArgs(Response.FILESTAT pMessage) : base(pMessage) { } }
    public class ResponseFLASHSTATEventArgs : ResponseEventArgs<Response.FLASHSTAT> { public ResponseFLASHSTATEventArgs(Response.FLASHSTAT pMessage) : base(pMessage) { } }
    public class ResponseFSDIRENTRYEventArgs : ResponseEventArgs<Response.FSDIRENTRY> { public ResponseFSDIRENTRYEventArgs(Response.FSDIRENTRY pMessage) : base(pMessage) { } }
    public class ResponseFSDIRERROREventArgs : ResponseEventArgs<Response.FSDIRERROR> { public ResponseFSDIRERROREventArgs(Response.FSDIRERROR pMessage) : base(pMessage) { } }
    public class ResponseFSERROREventArgs : ResponseEventArgs<Response.FSERROR> { public ResponseFSERROREventArgs(Response.FSERROR pMessage) : base(pMessage) { } }
    public class ResponseFSSUCCESSEventArgs : ResponseEventArgs<Response.FSSUCCESS> { public ResponseFSSUCCESSEventArgs(Response.FSSUCCESS pMessage) : base(pMessage) { } }
    /// <summary>
    /// A handler for this class reads the typed Response.IDENT through Message and needs no cast,
    /// because the base class is closed over that exact type.
    /// </summary>
    public class ResponseIDENTEventArgs : ResponseEventArgs<Response.IDENT> { public ResponseIDENTEventArgs(Response.IDENT pMessage) : base(pMessage) { } }
    public class ResponsePARAMEventArgs : ResponseEventArgs<Response.PARAM> { public ResponsePARAMEventArgs(Response.PARAM pMessage) : base(pMessage) { } }
    public class ResponsePINGEventArgs : ResponseEventArgs<Response.PING> { public ResponsePINGEventArgs(Response.PING pMessage) : base(pMessage) { } }
    public class ResponsePOWERSTATEventArgs : ResponseEventArgs<Response.POWERSTAT> { public ResponsePOWERSTATEventArgs(Response.POWERSTAT pMessage) : base(pMessage) { } }
    public class ResponseSATASREPEventArgs : ResponseEventArgs<Response.SATASREP> { public ResponseSATASREPEventArgs(Response.SATASREP pMessage) : base(pMessage) { } }
    public class ResponseSENSORSTATEventArgs : ResponseEventArgs<Response.SENSORSTAT> { public ResponseSENSORSTATEventArgs(Response.SENSORSTAT pMessage) : base(pMessage) { } }
    public class ResponseSHUTDOWNEventArgs : ResponseEventArgs<Response.SHUTDOWN> { public ResponseSHUTDOWNEventArgs(Response.SHUTDOWN pMessage) : base(pMessage) { } }
    public class ResponseSTATEBATTERYEventArgs : ResponseEventArgs<Response.STATEBATTERY> { public ResponseSTATEBATTERYEventArgs(Response.STATEBATTERY pMessage) : base(pMessage) { } }
    public class ResponseSTATECANEventArgs : ResponseEventArgs<Response.STATECAN> { public ResponseSTATECANEventArgs(Response.STATECAN pMessage) : base(pMessage) { } }
    public class ResponseSTATEGPSEventArgs : ResponseEventArgs<Response.STATEGPS> { public ResponseSTATEGPSEventArgs(Response.STATEGPS pMessage) : base(pMessage) { } }
    public class ResponseSTATEGPSFIXEventArgs : ResponseEventArgs<Response.STATEGPSFIX> { public ResponseSTATEGPSFIXEventArgs(Response.STATEGPSFIX pMessage) : base(pMessage) { } }
    public class ResponseSTATEHFPEventArgs : ResponseEventArgs<Response.STATEHFP> { public ResponseSTATEHFPEventArgs(Response.STATEHFP pMessage) : base(pMessage) { } }
    public class ResponseSTATEINANDEventArgs : ResponseEventArgs<Response.STATEINAND> { public ResponseSTATEINANDEventArgs(Response.STATEINAND pMessage) : base(pMessage) { } }
    public class ResponseSTATEMONITOREventArgs : ResponseEventArgs<Response.STATEMONITOR> { public ResponseSTATEMONITOREventArgs(Response.STATEMONITOR pMessage) : base(pMessage) { } }
    public class ResponseSTATERTCTIMEEventArgs : ResponseEventArgs<Response.STATERTCTIME> { public ResponseSTATERTCTIMEEventArgs(Response.STATERTCTIME pMessage) : base(pMessage) { } }
    public class ResponseSTREAMSTATEventArgs : ResponseEventArgs<Response.STREAMSTAT> { public ResponseSTREAMSTATEventArgs(Response.STREAMSTAT pMessage) : base(pMessage) { } }
    public class ResponseWAKEALARMSTATEventArgs : ResponseEventArgs<Response.WAKEALARMSTAT> { public ResponseWAKEALARMSTATEventArgs(Response.WAKEALARMSTAT pMessage) : base(pMessage) { } }
    public class ResponseXFERDONEEventArgs : ResponseEventArgs<Response.XFERDONE> { public ResponseXFERDONEEventArgs(Response.XFERDONE pMessage) : base(pMessage) { } }
    public class ResponseXFERERROREventArgs : ResponseEventArgs<Response.XFERERROR> { public ResponseXFERERROREventArgs(Response.XFERERROR pMessage) : base(pMessage) { } }
    /// <summary>
    /// The base class is not abstract, so a new ResponseEventArgs&lt;T&gt; of any Response type can
    /// also be created directly without one of these named subclasses.
    /// </summary>
    public class ResponseXFERREADYEventArgs : ResponseEventArgs<Response.XFERREADY> { public ResponseXFERREADYEventArgs(Response.XFERREADY pMessage) : base(pMessage) { } }
}
