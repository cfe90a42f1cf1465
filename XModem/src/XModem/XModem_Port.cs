namespace XModem
{
    /// <summary>
    /// This abstract class must be inherited by a class that will be used by the XModem class
    /// to communicate with the actual remote target.  The XModem class will utilize this class
    /// for all communication functions in support of the XModem protocol, so this inheriting
    /// class is the translator layer between XModem and the actual communications channel.
    /// </summary>
    public abstract class XModem_Port
    {
        public XModem_Port() { }

        protected bool _isOpen = false;

        public bool IsOpen
        {
            get { return _isOpen; }
        }        

        /// <summary>
        /// Write must send exactly len bytes of data starting at index 0.
        /// </summary>
        public abstract void Write(byte[] data, int len);
        public abstract void Write(byte data);
        /// <summary>
        /// Read may return fewer bytes than asked for, or null; the receiver handles both.
        /// </summary>
        public abstract byte[] Read(int len);
        /// <summary>
        /// Read of one byte should wait up to the timeout; the base XModem treats each return as a
        /// byte received.
        /// </summary>
        public abstract byte Read();
        /// <summary>
        /// Should discard pending input; the default does nothing.
        /// </summary>
        public virtual void Flush() { }
        public abstract void Open();
        public abstract void Close();
    }
}
