/*
 * Defines a base for file transfer protocols. It holds a result enum, plus status and progress
 * events that subclasses raise through the two protected helpers. ReceiveFile and TransmitFile are
 * virtual, and they throw unless a subclass overrides them.
 */
using System;
using System.IO;

namespace IxreNia.FileTransfer
{
    public class FileTransferProtocol
    {
        /// <summary>
        /// Success is the only positive value and every failure is negative, so a caller can test
        /// the sign to tell success from failure.
        /// </summary>
        public enum TransferResult
        {
            Success = 1,
            Cancelled = -2,
            Cancelled_Remote = -3,
            Timeout = -4,
            Unknown_Error = -5
        }

        public delegate void StatusHandler(string status);
        public delegate void ProgressHandler(int totalBytes, int bytesSoFar);
        public event StatusHandler StatusUpdate;
        public event ProgressHandler ProgressUpdate;
        
        protected void _SendStatusUpdate(String st)
        {
            // Send event to anybody that cares
            if (StatusUpdate != null) StatusUpdate(st);
        }

        protected void _SendProgressUpdate(int totalBytes, int bytesSoFar)
        {
            // Send event to anybody that cares
            if (ProgressUpdate != null) ProgressUpdate(totalBytes, bytesSoFar);
        }

        /// <summary>
        /// The base version always throws, so receiving works only through a subclass that
        /// overrides this method.
        /// </summary>
        public virtual TransferResult ReceiveFile(bool useCRC, BinaryWriter pWriter, int pFileSize)
        {
            throw new Exception("Cannot receive: Invalid File Transfer Protocol");
        }

        public virtual TransferResult TransmitFile(BinaryReader pReader, int pFileSize)
        {
            throw new Exception("Cannot transmit: Invalid File Transfer Protocol");
        }
    }
}
