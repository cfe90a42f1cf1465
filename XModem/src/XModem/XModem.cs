/*
 * Receives and sends files with an XModem-style protocol over an XModem_Port. Each block is framed
 * by SOH or STX, a packet number and its complement, the payload, and either a CRC-16 or an 8-bit
 * checksum. ReceiveFile asks the sender for blocks, checks each one, writes its payload to a
 * BinaryWriter, and answers ACK or NAK. SendFile waits for the receiver's start byte and hands off
 * to startTrans, which frames 1024-byte STX blocks from a byte array and finishes with EOT. Both
 * paths share instance fields such as xbuff, bufsz and retry, so one instance should run one
 * transfer at a time.
 */
using System;
using System.IO;
using System.Threading;

namespace XModem
{
    public class XModem
    {
        #region "Constants"

        // Characters
        protected byte SOH = 0x01;
        protected byte STX = 0x02;
        protected byte EOT = 0x04;
        protected byte ACK = 0x06;
        protected byte NAK = 0x15;
        protected byte CAN = 0x18;
        protected byte CTRLZ = 0x1A;

        /// <summary>
        /// Payload size for SOH blocks on receive and for the C transfer type; 0x0400 is 1024
        /// bytes.
        /// </summary>
        public static uint PACKET_SIZE_C = 0x0400;  // Xmodem/CRC     - Yes, CRC is 1024.  1K=1024.  Yep.

        /// <summary>
        /// 0x3000 is 12288 bytes, the STX payload size once TransferChar is set to L.
        /// </summary>
        public static uint PACKET_SIZE_L = 0x3000;  // 12k packet

        /// <summary>
        /// 0x1C00 is 7168 bytes, the STX payload size once TransferChar is set to B.
        /// </summary>
        public static uint PACKET_SIZE_B = 0x1C00;  // 7K packet

        /// <summary>
        /// Start bytes a receiver sends to ask for a transfer. Each one selects a packet size in
        /// TransferChar, and SendFile also recognises C.
        /// </summary>
        public const byte C = 0x43;
        public const byte B = 0x42;
        public const byte L = 0x4C;

        // Timeout and other misc constants
        protected ushort MAXRETRANS = 25;

        /// <summary>
        /// Number of consecutive timeouts or unexpected leading bytes ReceiveFile accepts before it
        /// gives up; any SOH or STX resets the count.
        /// </summary>
        protected const int RETRY_COUNT = 8;
        #endregion

        #region "Variables/properties"

        /// <summary>
        /// Holds one framed block: byte 0 is the marker, bytes 1 and 2 are the packet number and
        /// its complement, the payload starts at index 3, and the checksum follows it. A size of
        /// 2064 covers a 1024-byte payload plus 5 framing bytes.
        /// </summary>
        protected byte[] xbuff = new byte[2064];
        /// <summary>
        /// Stays -1 until SendFile sees a start byte, then becomes 1 for CRC mode. startTrans also
        /// adds it to the transmit length, so 1 gives bufsz+5 bytes and -1 gives bufsz+3.
        /// </summary>
        protected int crc = -1;
        /// <summary>
        /// Number of the next block to send; because it is a byte, it wraps from 255 to 0.
        /// </summary>
        protected byte packetno = 1;

        protected int _timeout = 1000;

        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; }
        }

        // Instance of the XModem port that we are to use for this connection
        private XModem_Port _port;


        /// <summary>
        /// ReceiveFile uses this as the payload size for STX blocks; TransferChar keeps it in step
        /// with the transfer type.
        /// </summary>
        protected uint _packetSize = PACKET_SIZE_C;

        protected byte _transferChar = C;
        public byte TransferChar
        {
            get { return _transferChar; }
            // Each known type sets the STX payload size and allocates a new xbuff large enough for
            // that payload plus framing, for example 7168 bytes in 14000 and 12288 in 18000. Any
            // other value is stored and sent as the start byte, but it keeps the previous size and
            // buffer. Because xbuff is replaced, setting this during a transfer discards the block
            // being built.
            set
            {
                _transferChar = value;
                switch (_transferChar)
                {
                    case (B):
                        _packetSize = PACKET_SIZE_B;
                        xbuff = new byte[14000];
                        WelreRex.Logging.ApplicationLogger.Instance.Log("XModem: Setting transfer type to: B - Packet Size: [" + PACKET_SIZE_B.ToString() + "]");
                        break;
                    case (C):
                        _packetSize = PACKET_SIZE_C;
                        xbuff = new byte[2064];
                        WelreRex.Logging.ApplicationLogger.Instance.Log("XModem: Setting transfer type to: C - Packet Size: [" + PACKET_SIZE_C.ToString() + "]");
                        break;
                    case (L):
                        _packetSize = PACKET_SIZE_L;
                        xbuff = new byte[18000];
                        WelreRex.Logging.ApplicationLogger.Instance.Log("XModem: Setting transfer type to: L - Packet Size: [" + PACKET_SIZE_L.ToString() + "]");
                        break;
                }
            }
        }

        #endregion

        #region "Delegates and Events"
        public event XModemStatusHandler StatusUpdate;
        public event ProgressHandler ProgressUpdate;
        public delegate void XModemStatusHandler(string pStatus);
        public delegate void ProgressHandler(uint pBytesTotal, uint pBytesDone);

        protected virtual void SendStatusUpdate(string st)
        {
            // Send event to anybody that cares
            if (StatusUpdate != null) StatusUpdate(st);
        }

        protected virtual void SendProgressUpdate(uint pBytesTotal, uint pBytesDone)
        {
            // Send event to anybody that cares
            if (ProgressUpdate != null) ProgressUpdate(pBytesTotal, pBytesDone);

        }
        #endregion

        public enum TransferResult
        {
            Success = 0,
            Cancelled_Local = 1,
            Cancelled_Remote = 2,
            Error = 3
        }


        /// <summary>
        /// Leaves _port null, so a subclass that uses this constructor has to override the
        /// port-control methods.
        /// </summary>
        public XModem(){}

        public XModem(XModem_Port port)
        {
            _port = port;
        }

        #region "Utility methods"

        /// <summary>
        /// Working fields shared by the send path; SendFile sets len and packetno back to the start
        /// of each file.
        /// </summary>
        protected int i;
        protected int len;
        protected byte c;
        protected int retry;
        protected uint bufsz;

        protected bool _tfer_in_progress = false;
        private bool _NeedToCancelReceive = false;

        /// <summary>
        /// Only sets a flag. ReceiveFile checks it after it has read the next SOH or STX block, so
        /// the cancel takes effect at that point, not right away.
        /// </summary>
        public void CancelReceiveFile()
        {
            WelreRex.Logging.ApplicationLogger.Instance.Log("XModem: Canceling File Receive");
            _NeedToCancelReceive = true;
        }

        /// <summary>
        /// ReceiveFile calls this with each block's written byte count, after the write and before
        /// the ACK.
        /// </summary>
        protected virtual void _AddBytesToReceived(int count)
        {
            // dummy function, exists to be implemented if someone needs to track the byte count as it goes
        }
        
        /// <summary>
        /// Only total_file_size minus start_offset bytes go to the writer, which drops the padding
        /// in the last block, and progress is reported from start_offset upward. Returns Success on
        /// EOT, Cancelled_Local or Cancelled_Remote on a cancel, and Error after RETRY_COUNT
        /// consecutive failures.
        /// </summary>
        public virtual TransferResult ReceiveFile(bool useCRC, 
                                                    BinaryWriter writer, 
                                                    uint total_file_size, 
                                                    uint start_offset)
        {
            WelreRex.Logging.ApplicationLogger.Instance.Log("XModem: Receiving File: UseCRC = " + (useCRC==true?"true":"false") + ", Total File size: [" + total_file_size.ToString() + "], start offset: [" + start_offset.ToString() + "]");

            // Clears any cancel requested before this call, so it cannot end this transfer.
            _NeedToCancelReceive = false;

            // Track the number of bytes that we expect are left in this transfer
            uint bytes_to_go = total_file_size - start_offset;
            _tfer_in_progress = true;
            // Reports the resume point first; for example, resuming at offset 1000 of 5000 reports
            // 1000 of 5000.
            SendProgressUpdate(total_file_size, start_offset);

            byte i;

            // Start at "1" to expect the TXT to always start here if sending CRC or not doesn't change it
            int _packetNumber = 1;

            // Local counter that hides the retry field used by the send path.
            int retry = 0;

            // Tell the port to tell the sender what kind of data we want
            _WriteByte(useCRC ? _transferChar : NAK);
            WelreRex.Logging.ApplicationLogger.Instance.Log("Receiving File, Try #1", WelreRex.Logging.ApplicationLogger.Severity.Debug);

            // The start byte is sent once, before this loop. Each pass reads one leading byte and
            // branches on it, and retry counts only consecutive timeouts and unexpected bytes.
            while (retry < RETRY_COUNT)
            {
                SendStatusUpdate("TRYING RECEIVE #" + retry.ToString());

                // Get first char
                if (!_ReadByte(out i))
                {
                    // Timed out
                    SendStatusUpdate("TIMED OUT WHILE READING" + retry.ToString());
                    // The base _ReadByte always returns true, so this branch runs only when an
                    // override reports a failed read.
                    WelreRex.Logging.ApplicationLogger.Instance.Log("Timed out while reading", WelreRex.Logging.ApplicationLogger.Severity.Critical);

                    // No byts read, so lets try again
                    retry++;
                    WelreRex.Logging.ApplicationLogger.Instance.Log("Receiving File, Try #" + retry.ToString() + (1).ToString(), WelreRex.Logging.ApplicationLogger.Severity.Debug);
                    continue;
                }
                else
                {
                    if ((i == SOH) || (i == STX))
                    {   // Got an initial transfer character
                        retry = 0;                                              // Reset this counter

                        // SOH is the standard block that we expect.  However, person on the other end may need to send more data than SOH handles,
                        // so they send the much less used 'STX'.  This is our standard for sending large blocks of data.
                        // Further: the sizes expected here are variable per platform.
                        bufsz = PACKET_SIZE_C;                                  // Default size
                        if (i == STX)
                        {
                            SendStatusUpdate("GOT INITIAL STX");
                            bufsz = _packetSize;                               // Size of the packet
                        }
                        else
                        {
                            SendStatusUpdate("GOT INITIAL SOH");
                        }

                        xbuff[0] = i;
                        // For example, an STX block of type C with CRC needs 1024+1+3 = 1028
                        // bytes: the packet number, its complement, 1024 payload bytes and 2 CRC
                        // bytes. Checksum mode needs 1027.
                        int bytesRead = (int)(bufsz + (useCRC ? 1 : 0) + 3);    // Length of message that is probably coming next.

                        // Now read in the rest - expect +4 if CRC (2 CRC bytes), +3 if non-CRC (1 checksum byte)
                        byte[] data = _ReadBytes(bytesRead);
                        // A short read keeps its actual length, so the copy and data_len use only
                        // the bytes that arrived. A null read leaves xbuff holding the bytes of
                        // the previous block.
                        if (data != null)
                        {
                            if (data.Length != bytesRead) bytesRead = data.Length;

                            Array.Copy(data, 0, xbuff, 1, bytesRead);
                        }

                        if (data == null) SendStatusUpdate("RECEIVED " + 0 + " BYTES");
                        else SendStatusUpdate("RECEIVED " + bytesRead.ToString() + " BYTES");

                        // At this point, we've got all the data that we're going to get - now we need to see if the user cancelled the transfer
                        if (_NeedToCancelReceive)
                        {
                            // Cancel is checked only here, after a block's bytes have been read.
                            // That block is dropped without an ACK.
                            SendStatusUpdate("CANCELLING...");
                            WelreRex.Logging.ApplicationLogger.Instance.Log("Cancelling the receive...", WelreRex.Logging.ApplicationLogger.Severity.Critical);

                            // Send the cancel
                            _WriteByte(CAN);
                            _WriteByte(CAN);

                            // See what the other end says in response
                            byte cancel_response = 0;

                            // A failed or throwing read leaves cancel_response at 0, which leads
                            // to the unhandled-response message. Either way the result is
                            // Cancelled_Local.
                            try
                            {
                                if (!_ReadByte(out cancel_response))
                                {
                                    
                                    WelreRex.Logging.ApplicationLogger.Instance.Log("No response to Cancel request. Aborting.", WelreRex.Logging.ApplicationLogger.Severity.Error);
                                    SendStatusUpdate("NO RESPONSE TO CANCEL.  ABORTING!");
                                }
                            }
                            catch (Exception ex)
                            {
                                WelreRex.Logging.ApplicationLogger.Instance.Log("Error on Cancel request [" + ex.Message + "]. Aborting.", WelreRex.Logging.ApplicationLogger.Severity.Error);
                                SendStatusUpdate("NO RESPONSE TO CANCEL.  ABORTING!");
                            }
                            

                            if (cancel_response == ACK)
                            {
                                SendStatusUpdate("GOT ACK FOR CANCEL");
                            }
                            else
                            {
                                SendStatusUpdate("UNHANDLED RESPONSE TO CANCEL: " + (char)cancel_response);
                            }

                            _tfer_in_progress = false;

                            // Return cancel so that the application knows that the file transfer has been cancelled
                            return TransferResult.Cancelled_Local;
                        }


                        // Array is buf[0 to 1027] since we pass in data and do "xbuff[0] = i;" and "int bytesRead = ((int)bufsz + (useCRC ? 1 : 0) + 3);"
                        int data_len = (int)(Math.Min(bufsz, bytesRead - (useCRC ? 1 : 0) - 3));    // should be should be canonical PACKET_SIZE, but dont trust the other end

                        // data_len follows the bytes actually read: a 1028-byte CRC read gives
                        // min(1024, 1024) = 1024, while a read cut to 600 bytes gives 596.
                        // _packetNumber stays within 0 to 255, so it can be compared directly with
                        // the byte.
                        bool packetNumber_ok = xbuff[1] == _packetNumber;
                        if (!packetNumber_ok) WelreRex.Logging.ApplicationLogger.Instance.Log("Packet number failed.", WelreRex.Logging.ApplicationLogger.Severity.Critical);
                        // The second header byte must be the bitwise complement of the first; for
                        // example, packet 1 must be followed by 0xFE.
                        bool packetNotpn_ok = xbuff[1] == (byte)~xbuff[2];
                        if (!packetNotpn_ok) WelreRex.Logging.ApplicationLogger.Instance.Log("Inverse packet number failed.", WelreRex.Logging.ApplicationLogger.Severity.Critical);
                        // check expects the checksum bytes to start right after the data_len
                        // payload bytes.
                        bool checksums_ok = check(useCRC, xbuff, 3, data_len);
                        if (!checksums_ok) WelreRex.Logging.ApplicationLogger.Instance.Log("Packet CRC check failed.", WelreRex.Logging.ApplicationLogger.Severity.Critical);

                        // A block counts as new only if all three checks pass; only then is it
                        // written and the expected number advanced.
                        if ((packetNotpn_ok) && (packetNumber_ok) && (checksums_ok))
                        {
                            // How much data to write to the file?
                            uint file_write = bufsz;
                            // For example, 2500 bytes from offset 0 with 1024-byte payloads are
                            // written as 1024, 1024 and then 452 bytes, so the padding in the last
                            // block is dropped.
                            if (bytes_to_go < bufsz) file_write = bytes_to_go;

                            SendStatusUpdate("GOT " + file_write.ToString() + " BYTES OF DATA");

                            writer.Write(xbuff, 3, (int)file_write);


                            bytes_to_go -= file_write;

                            _AddBytesToReceived((int)file_write);

                            // ACK is sent only after the write, so the sender moves on only once
                            // the payload has reached the writer.
                            _WriteByte(ACK);

                            SendProgressUpdate(total_file_size, (total_file_size - bytes_to_go));

                            // Wraps from 255 to 0, matching the sender's byte counter, so the
                            // block after 255 is expected as 0.
                            _packetNumber++;
                            if (_packetNumber >= 256)
                            {
                                _packetNumber = 0;
                            }
                        }
                        else if ((packetNotpn_ok) && (checksums_ok) && (xbuff[1] == (byte)(_packetNumber - 1)))
                        {
                            // The block already written, sent again because our ACK was lost:
                            // ACK it again and write nothing.
                            SendStatusUpdate("GOT REPEATED BLOCK");
                            // Once _packetNumber has wrapped to 0, (byte)(0 - 1) is 255, so a
                            // repeat of block 255 is still recognised.
                            _WriteByte(ACK);
                        }
                        else
                        {
                            WelreRex.Logging.ApplicationLogger.Instance.Log("Data checks failed. Sending NACK.", WelreRex.Logging.ApplicationLogger.Severity.Critical);
                            SendStatusUpdate("DATA DIDNT CHECK.  SENDING NACK");
                            // The pause and flush throw away the rest of a bad block, so its
                            // leftover bytes are not read as the next leading byte after the NAK.
                            // Bad blocks do not increase retry.
                            Thread.Sleep(100);

                            _ClearInBuffer();
                            _WriteByte(NAK);
                        }
                    }
                    else if (i == EOT)
                    {   // End of transmission, terminate as successful receive/transmit/communication
                        WelreRex.Logging.ApplicationLogger.Instance.Log("End of Transfer received. Successful download.", WelreRex.Logging.ApplicationLogger.Severity.Debug);
                        SendStatusUpdate("GOT EOT");
                        // Leftover input is flushed before the final ACK, and the method returns
                        // without reading again.
                        _ClearInBuffer();
                        _WriteByte(ACK);
                        _tfer_in_progress = false;

                        return TransferResult.Success;
                    }
                    else if (i == CAN)
                    {
                        // Received Cancel command from remote.  Not much we can do here but ACK the received bytes and terminate
                        WelreRex.Logging.ApplicationLogger.Instance.Log("File download remotely cancelled.", WelreRex.Logging.ApplicationLogger.Severity.Critical);
                        SendStatusUpdate("GOT CAN");

                        byte received2;
                        // A missing second byte counts as CAN. A different second byte is ignored,
                        // and the loop reads the next byte without counting a retry.
                        if (!_ReadByte(out received2))
                        {
                            received2 = CAN;
                        }

                        if (received2 == CAN)
                        {
                            _ClearInBuffer();
                            _WriteByte(ACK);
                            _tfer_in_progress = false;
                            return TransferResult.Cancelled_Remote;
                        }
                    }
                    else
                    {   // Otherwise, it is an invalid character that we need to deal with - toss out the port so that we re-start negotiation.
                        WelreRex.Logging.ApplicationLogger.Instance.Log("Invalid control character on port: " + i.ToString() + " - retrying.", WelreRex.Logging.ApplicationLogger.Severity.Error);
                        SendStatusUpdate("GOT WEIRD CHAR: " + i.ToString());

                        retry++;
                        WelreRex.Logging.ApplicationLogger.Instance.Log("Receiving File, Try #" + retry.ToString() + (1).ToString(), WelreRex.Logging.ApplicationLogger.Severity.Debug);
                        // Unexpected bytes count toward RETRY_COUNT. The flush and NAK clear the
                        // line and ask the sender to start the block again.
                        _ClearInBuffer();
                        _WriteByte(NAK);
                    }
                }
            }

            // We failed to get any response.  Fail with timeout and toss it out.
            WelreRex.Logging.ApplicationLogger.Instance.Log("Timeout on receiving bytes - Canceling.", WelreRex.Logging.ApplicationLogger.Severity.Error);
            // Reached after RETRY_COUNT consecutive failures; three CANs tell the sender that the
            // transfer is over.
            _WriteByte(CAN);
            _WriteByte(CAN);
            _WriteByte(CAN);
            _ClearInBuffer();
            SendStatusUpdate("GIVING UP");

            _tfer_in_progress = false;
            return TransferResult.Error;
        }

        /// <summary>
        /// In CRC mode it compares the CRC-16 CCITT of sz bytes starting at index with the next two
        /// bytes, read high byte first. Otherwise it adds the bytes modulo 256 and compares the sum
        /// with the single following byte; for example, 0x01, 0x02 and 0xFF sum to 0x102, so the
        /// stored byte must be 0x02. The buffer needs index+sz+2 bytes in CRC mode.
        /// </summary>
        protected bool check(bool isCRC, byte[] buf, int index, int sz)
        {
            if (isCRC)
            {
                ushort _calcCRC = CRC16.CRC16_ccitt(buf, index, sz);
                ushort _pktCRC = (ushort)((buf[sz + index] << 8) + buf[sz + index + 1]);

                if (_calcCRC == _pktCRC) return true;
            }
            else
            {
                int i;
                byte cc = 0;
                for (i = 0; i < sz; ++i)
                {
                    cc = (byte)(cc + buf[i + index]);
                }
                if (cc == buf[sz + index]) return true;
            }
            return false;
        }

        /// <summary>
        /// Resets the send position and block number, then reads up to 16 times for a start byte. C
        /// and NAK both start a CRC transfer of srcsz bytes from src, while timeouts and any other
        /// byte, B and L included, use up an attempt.
        /// </summary>
        public virtual TransferResult SendFile(byte[] src, int srcsz)
        {
            _tfer_in_progress = true;
            retry = 0;
            len = 0;
            packetno = 1;

            while (retry < 16)
            {
                SendStatusUpdate("XMXMIT try #" + retry.ToString());
                bool gotByte = true;

                if (!_ReadByte(out c)) gotByte = false;

                if (gotByte)
                {
                    if (c == C)
                    {   // Got the "Anyone there?" from the other end;  we are requested to send in CRC mode
                        SendStatusUpdate("GOT 'C'");
                        crc = 1;
                        return startTrans(src, srcsz);
                    }
                    else if (c == NAK)
                    {   // Got the negative response (we sent CRC)
                        WelreRex.Logging.ApplicationLogger.Instance.Log("Request to NOT send CRC. Sending Anyway.", WelreRex.Logging.ApplicationLogger.Severity.Critical);
                        SendStatusUpdate("GOT NAK");
                        // A receiver that asked for checksum mode still gets CRC blocks, so crc is
                        // set the same way as for C.
                        crc = 1;
                        return startTrans(src, srcsz);
                    }
                    else if (c == CAN)
                    {
                        WelreRex.Logging.ApplicationLogger.Instance.Log("File upload remotely cancelled.", WelreRex.Logging.ApplicationLogger.Severity.Critical);
                        SendStatusUpdate("GOT CAN");

                        // A missing second byte counts as CAN. If the second byte is something
                        // else, that pass ends as a normal retry.
                        if (!_ReadByte(out c))
                        {
                            c = CAN;
                        }

                        if (c == CAN)
                        {
                            _WriteByte(ACK);
                            _ClearInBuffer();
                            _tfer_in_progress = false;
                            return TransferResult.Cancelled_Remote;
                        }

                    }
                }

                retry++;
            }

            WelreRex.Logging.ApplicationLogger.Instance.Log("Timeout on sending -- failed to sync with receiver.", WelreRex.Logging.ApplicationLogger.Severity.Error);
            SendStatusUpdate("ENDING - NO SYNC");
            // After 16 failed attempts, three CANs and a flush end the transfer before the
            // receiver has seen any block.
            _WriteByte(CAN);
            _WriteByte(CAN);
            _WriteByte(CAN);
            _ClearInBuffer();
            _tfer_in_progress = false;
            return TransferResult.Error;
        }

        /// <summary>
        /// Each pass of the outer loop frames the next block from src at offset len, sends it until
        /// it gets an ACK, and then moves on. The loop ends with EOT once the data is used up, or
        /// falls through when a block uses up MAXRETRANS attempts.
        /// </summary>
        protected virtual TransferResult startTrans(byte[] src, int srcsz)
        {
            WelreRex.Logging.ApplicationLogger.Instance.Log("Sending File...");

            bool sentOk;
            do {
                // The payload is always 1024 bytes under an STX marker, whatever TransferChar is
                // set to.
                bufsz = 1024;                 // Default packet size
                xbuff[0] = STX;               // Start Of TeXt, STX, marks a larger packet than SOH
                xbuff[1] = packetno;
                xbuff[2] = (byte)~packetno;
                // For example, srcsz 2500 gives counts of 1024, 1024 and 452; after that len is
                // 3072, the count is -572, and EOT follows. For srcsz 2048 the third count is 0,
                // so a block holding only CTRLZ is sent before EOT.
                int count = srcsz - len;

                if (count > bufsz) count = (int)bufsz;
                if (count >= 0)
                {
                    SendStatusUpdate("GOING TO SEND " + count.ToString() + " BYTES");

                    // Zero-fills the payload so that bytes from the previous block never follow
                    // the data or the CTRLZ marker.
                    xbuff = memset(xbuff, 3, 0, (int)bufsz);
                    if (count == 0)
                    {
                        xbuff[3] = CTRLZ;
                    }
                    else
                    {
                        xbuff = memcpy(xbuff, 3, src, len, count);
                        // The CTRLZ end marker goes right after the last data byte, and only in a
                        // short block.
                        if (count < bufsz) xbuff[3 + count] = CTRLZ;
                    }

                    if (crc == 1)
                    {   // xmodem CRC
                        // Stored high byte first, the order check reads it in.
                        ushort ccrc = CRC16.CRC16_ccitt(xbuff, 3, (int)bufsz);
                        xbuff[bufsz + 3] = (byte)((ccrc >> 8) & 0xFF);
                        xbuff[bufsz + 4] = (byte)(ccrc & 0xFF);
                    }
                    else
                    {
                        byte ccks = 0;

                        // Uses the shared field i as the loop index.
                        for (i = 3; i < bufsz + 3; ++i) ccks += (xbuff[i]);
                        
                        xbuff[bufsz + 3] = ccks;
                    }

                    // retry is reset for each block, so every block gets up to MAXRETRANS
                    // attempts.
                    retry = 0;
                    sentOk = false;
                    while (retry < MAXRETRANS && !sentOk)
                    {
                        retry++;
                        SendStatusUpdate("WRITING...");
                        // The length includes crc: 1024+4+1 = 1029 bytes in CRC mode, which is the
                        // marker, 2 header bytes, 1024 payload bytes and 2 CRC bytes.
                        _WriteBuffer(xbuff, (int)bufsz+4+crc);
                        sentOk = true;

                        if (!_ReadByte(out c))
                        {
                            WelreRex.Logging.ApplicationLogger.Instance.Log("Received no response to packet transmit request.", WelreRex.Logging.ApplicationLogger.Severity.Critical);
                            SendStatusUpdate("NO ACK OR NACK");
                            sentOk = false;
                        }

                        if (sentOk)
                        {
                            // Only an ACK sets this back to true; NAK and other bytes send the
                            // same block again.
                            sentOk = false;    
                            if (c == ACK)
                            {   // Got the checksum ok, send we send more data
                                SendStatusUpdate("GOT ACK!");
                                packetno++;
                                // len grows by the full bufsz even after a short last block, so
                                // the next count is negative and leads to EOT.
                                len += (int)bufsz;
                                SendProgressUpdate((uint)srcsz, (uint)len);

                                sentOk = true;
                            }
                            else if (c == CAN)
                            {   // Remote side canceled the XFER
                                WelreRex.Logging.ApplicationLogger.Instance.Log("Remote Cancel Received.", WelreRex.Logging.ApplicationLogger.Severity.Critical);
                                SendStatusUpdate("GOT CAN");

                                if (!_ReadByte(out c))
                                {
                                    c = CAN;
                                }

                                // On a confirmed remote cancel it ACKs, flushes and returns.
                                // Otherwise the block is sent again.
                                if (c == CAN)
                                {
                                    _WriteByte(ACK);
                                    _ClearInBuffer();
                                    _tfer_in_progress = false;

                                    return TransferResult.Cancelled_Remote;
                                }
                            }
                            else if (c == NAK)
                            {   // Wasn't accepted for some reason - resend
                                WelreRex.Logging.ApplicationLogger.Instance.Log("NACK Received - resending packet# " + packetno.ToString() + ".", WelreRex.Logging.ApplicationLogger.Severity.Critical);
                                SendStatusUpdate("GOT NACK!!!!!!!!");
                            }
                            else
                            {   // Bad character - resend
                                WelreRex.Logging.ApplicationLogger.Instance.Log("Invalid control character on port: " + c.ToString() + " - resending packet# " + packetno.ToString() + ".", WelreRex.Logging.ApplicationLogger.Severity.Error);
                                SendStatusUpdate("GOT UNRECOGNIZED: " + c.ToString());
                            }
                         }
                    }

                }
                else
                {   // End of file.  Toss out an EOT and wait for bytes.
                    WelreRex.Logging.ApplicationLogger.Instance.Log("File Transmission completed successfully.", WelreRex.Logging.ApplicationLogger.Severity.Debug);

                    retry = 0;
                    // Sends EOT up to 10 times and stops at the first ACK.
                    while (retry < 10)
                    {
                        _WriteByte(EOT);
                        // A failed read is treated as the non-ACK byte 0.
                        if (!_ReadByte(out c)) c = 0;
                        if (c == ACK) break;
                        retry++;
                    }

                    _ClearInBuffer();
                    _tfer_in_progress = false;

                    // The result depends only on the last byte read after EOT.
                    if (c != ACK)
                    {   // Happens if other end times out
                        return TransferResult.Error;
                    }
                    else
                    {
                        return TransferResult.Success;
                    }
                }

            } while (sentOk);

            // The packet could not be delivered within the allowed retries.
            WelreRex.Logging.ApplicationLogger.Instance.Log("Failed to successfully transmit the file.", WelreRex.Logging.ApplicationLogger.Severity.Error);
            // Reached only when a block has used up MAXRETRANS attempts without an ACK.
            _WriteByte(CAN);
            _WriteByte(CAN);
            _WriteByte(CAN);
            _ClearInBuffer();
            _tfer_in_progress = false;

            return TransferResult.Error;
        }

        #endregion

        #region "Port Control"

        /// <summary>
        /// The port methods forward to _port and are virtual, so a subclass can use another
        /// channel.
        /// </summary>
        protected virtual void _WriteBuffer(byte[] xbuff, int size)
        {
            _port.Write(xbuff, size);
        }

        protected virtual void _WriteByte(byte b)
        {
            _port.Write(b);
        }

        /// <summary>
        /// Always returns true. A timeout can only be reported by an override that returns false.
        /// </summary>
        protected virtual bool _ReadByte(out byte readByte)
        {
            readByte = _port.Read();
            return true;
        }

        protected virtual byte[] _ReadBytes(int count)
        {
            return _port.Read(count);
        }

        protected virtual void _ClearInBuffer()
        {
            // XModem_Port.Flush does nothing unless the port subclass overrides it.
            _port.Flush();
        }

        /// <summary>
        /// Changes the array in place and returns the same reference, so the assignments that call
        /// it keep xbuff unchanged as an object.
        /// </summary>
        protected byte[] memset(byte[] xbuff, int index, byte c, int num)
        {
            for (int i = 0; i < num; i++)
            {
                xbuff[i + index] = c;
            }

            return xbuff;
        }

        /// <summary>
        /// Copies num bytes from src at d_s to dest at d_i in place. The caller has to make sure
        /// both ranges fit.
        /// </summary>
        protected byte[] memcpy(byte[] dest, int d_i, byte[] src, int d_s, int num)
        {
            for (int i = 0; i < num; i++)
            {
                dest[i + d_i] = src[i + d_s];
            }

            return dest;
        }

        #endregion
    }
}
