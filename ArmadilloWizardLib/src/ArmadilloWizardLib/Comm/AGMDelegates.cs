/*
 * Declares the callback signatures and enumerations that the communication layer shares, so
 * managers, device objects and their listeners agree on the shape of each event. Response handlers
 * pair a sender, usually with the device as an AGMInfo, with event arguments defined in
 * NMEAToolkit. Other delegates cover discovery, sentence logging, file transfer, triggers and
 * Bluetooth data. DATA_MODE is read by the USB manager to decide whether incoming bytes are taken
 * from the port.
 */
using NMEAToolkit;
using Franson.BlueTools;
namespace ArmadilloWizardLib.Comm
{
    #region Response Delegates

    /// <summary>
    /// Most response handlers pass the device as an AGMInfo between sender and arguments. One
    /// listener can therefore serve several devices and still know which device replied.
    /// </summary>
    public delegate void NMEA_PARAMHandler(object sender, AGMInfo agm,
        ResponsePARAMEventArgs e);

    public delegate void NMEA_STATEGPSHandler(object sender, AGMInfo agm,
        ResponseSTATEGPSEventArgs e);
    public delegate void NMEA_STATEGPSFixHandler(object sender, AGMInfo agm,
        ResponseSTATEGPSFIXEventArgs e);
    public delegate void NMEA_STATERTCTIMEHandler(object sender, AGMInfo agm,
       ResponseSTATERTCTIMEEventArgs e);

    public delegate void NMEA_STATEBATTERYHandler(object sender, AGMInfo agm,
        ResponseSTATEBATTERYEventArgs e);

    public delegate void NMEA_PINGHandler(object sender, AGMInfo agm,
                ResponsePINGEventArgs e);
    public delegate void NMEA_SENSORSTATHandler(object sender, AGMInfo agm,
                ResponseSENSORSTATEventArgs e);
    public delegate void NMEA_AGMSTATEHandler(object sender, AGMInfo agm,
        ResponseAGMSTATEEventArgs e);

    public delegate void NMEA_FLASHSTATHandler(object sender, AGMInfo agm,
                ResponseFLASHSTATEventArgs e);

    public delegate void NMEA_WAKEALARMSTATHandler(object sender, AGMInfo agm,
               ResponseWAKEALARMSTATEventArgs e);


    public delegate void NMEA_STATEHFPHandler(object sender, AGMInfo agm,
        ResponseSTATEHFPEventArgs e);

    public delegate void NMEA_SATASREPHandler(object sender, AGMInfo agm,
        ResponseSATASREPEventArgs e);

    public delegate void NMEA_AGMDATHandler(object sender, AGMInfo agm,
        ResponseAGMDATEventArgs e);


    /// <summary>
    /// This handler and most below it carry only sender and arguments. NMEA_CURRENTTIMEHandler and
    /// NMEA_DEFAULTHandler are the exceptions that still pass an AGMInfo.
    /// </summary>
    public delegate void NMEA_STREAMSTATHandler(object sender,
        ResponseSTREAMSTATEventArgs e);
    public delegate void NMEA_STATEINANDHandler(object sender,
        ResponseSTATEINANDEventArgs e);
    public delegate void NMEA_STATEMONITORHandler(object sender,
        ResponseSTATEMONITOREventArgs e);
    public delegate void NMEA_CURRENTTIMEHandler(object sender, AGMInfo agm,
        ResponseCURRENTTIMEEventArgs e);
    public delegate void NMEA_FSSUCCESSHandler(object sender,
        ResponseFSSUCCESSEventArgs e);
    public delegate void NMEA_FSERRORHandler(object sender,
       ResponseFSERROREventArgs e);
    public delegate void NMEA_FSDIRENTRYHandler(object sender,
       ResponseFSDIRENTRYEventArgs e);
    public delegate void NMEA_FSDIRERRORHandler(object sender,
      ResponseFSDIRERROREventArgs e);
    public delegate void NMEA_POWERSTATHandler(object sender,
    ResponsePOWERSTATEventArgs e);
    public delegate void NMEA_XFERDONEHandler(object sender,
       ResponseXFERDONEEventArgs e);
    public delegate void NMEA_XFERERRORHandler(object sender,
  ResponseXFERERROREventArgs e);
    public delegate void NMEA_XFERREADYHandler(object sender,
        ResponseXFERREADYEventArgs e);
    public delegate void NMEA_DEFAULTHandler(object sender, AGMInfo agm,
        ResponseDEFAULTEventArgs e);
    public delegate void NMEA_IDENTHandler(object sender,
       NMEAToolkit.ResponseIDENTEventArgs e);
    public delegate void NMEA_DETECTINFOHandler(object sender,
       NMEAToolkit.ResponseDETECTINFOEventArgs e);
    public delegate void NMEA_DISCONNECTACKHandler(object sender, ResponseDISCONNECTACKEventArgs e);


    #endregion


    /// <summary>
    /// Ways a received file packet can be answered.
    /// </summary>
    public enum PACKET_RESPONSE
    {
        Good,
        Cancel,
        Resend,
        PacketReceived,
        Ignore
    }
    
    /// <summary>
    /// TriggerHandler passes one of these values next to a sensor-status response, so a single
    /// handler covers magnetic, antenna and geophone triggers.
    /// </summary>
    public enum TRIGGER_TYPE
    {
        Magnetic_Trigger,
        Antenna_Trigger,
        Geophone_Trigger
    }

    /// <summary>
    /// Decides how incoming bytes are handled. FILE_TRANSFER_ERROR is not handled by
    /// USBAGMInfo.DataReceived, so data in that mode is dropped.
    /// </summary>
    public enum DATA_MODE
    {
        NMEA_COMMANDS,
        FILE_TRANSFER_REQUEST,
        /// <summary>
        /// FILE_TRANSFER is the only mode that AGMUSBManager.port_DataReceived checks. In every
        /// other mode it reads all waiting bytes into a new array sized from BytesToRead and hands
        /// that array to the device's DataReceived.
        /// </summary>
        FILE_TRANSFER,
        FILE_TRANSFER_ERROR
    }

    public delegate void AGMEventHandler(object sender);

	/// <summary>
	/// Unlike the response handlers, the sentence delegates take no sender and put the device
	/// first.
	/// </summary>
	public delegate void NMEASentenceReceivedHandler(AGMInfo agm, string nmeaSentence);
		
	/// <summary>
	/// AGMUSBManager calls OnNMEACommandSent with the command's ASCII text before it writes to the
	/// port. A listener therefore sees the command even when the write then fails.
	/// </summary>
	public delegate void NMEACommandSentHandler(AGMInfo agm, string nmeaSentence);
	
	/// <summary>
	/// len gives how many bytes of buffer are valid.
	/// </summary>
	public delegate void FilePacketReceivedHandler(AGMInfo agm, byte[] buffer, int len);
	
    public delegate void FileTransferStatusReceivedHandler(AGMInfo agm, string status);
	
	public delegate void TriggerHandler(AGMInfo agm, ResponseSENSORSTATEventArgs e,
        TRIGGER_TYPE type);
	
    /// <summary>
    /// percentDone reports how far a transfer has got.
    /// </summary>
    public delegate void PacketReceivedHandler(object sender, double percentDone);
	
    public delegate void RmodemDataReceivedHandler(AGMInfo agm, string data);

    /// <summary>
    /// The AGM2 delegates take an AGM2Info or AGM2Manager and no sender. They cannot stand in for
    /// the AGMInfo handlers above.
    /// </summary>
    public delegate void AGM2Handler(AGM2Info agm);
    public delegate void AGM2DataPacketReceivedHandler(AGM2Info agm, DataPacket data);
    public delegate void AGM2MessageHandler(AGM2Info agm, string s);

    public delegate void AGM2DataHandler(AGM2Info agm, byte[]data, int len);

    public delegate void AGM2ManagerHandler(AGM2Manager mgr);

    /// <summary>
    /// Carries the Franson BlueTools device together with its event arguments.
    /// </summary>
    public delegate void BluetoothDeviceHandler(object sender, Device device, BlueToolsEventArgs eventArgs);
    /// <summary>
    /// Same shape as BluetoothDeviceHandler, minus the Device argument.
    /// </summary>
    public delegate void BluetoothEventHandler(object sender, BlueToolsEventArgs eventArgs);

    public delegate void AGMInfoHandler(object sender, AGMInfo agm);
    /// <summary>
    /// Only the first len bytes of buffer hold data.
    /// </summary>
    public delegate void BluetoothDataReceivedEventHandler(byte[] buffer, int len);
}
