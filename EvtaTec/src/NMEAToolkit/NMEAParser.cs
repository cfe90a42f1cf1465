using System;

namespace NMEAToolkit
{
    /// <summary>
    /// Cuts incoming text into sentences and hands each one to the distributor in NewString.
    /// </summary>
    public class NMEAParser
    {
        #region "Fields"
        StringDistributor _NewString = null;
        /// <summary>
        /// Text received after the last line end. Transports deliver arbitrary chunks, so a
        /// sentence may arrive over several ParseData calls.
        /// </summary>
        string _Buffer = "";
        #endregion

        #region "Public Properties"
        /// <summary>
        /// Receives every sentence that passes the checksum. With no distributor set, sentences
        /// are parsed and dropped.
        /// </summary>
        public StringDistributor NewString
        {
            get
            {
                return _NewString;
            }
            set
            {
                _NewString = value;
            }
        }
        #endregion

        #region "Public Methods"
        /// <summary>
        /// Adds a chunk of received text. Each complete line (ended by CR, LF or both) is checked
        /// and distributed; an unfinished line is kept for the next call.
        /// </summary>
        public void ParseData(string pChunk)
        {
            _Buffer += pChunk;
            int end;
            while ((end = _Buffer.IndexOfAny(new char[] { '\r', '\n' })) >= 0)
            {
                string line = _Buffer.Substring(0, end);
                _Buffer = _Buffer.Substring(end + 1);
                _ParseLine(line);
            }
        }
        #endregion

        #region "Private Methods"
        /// <summary>
        /// A line is taken from its last '$', so noise before a sentence is skipped. Lines without
        /// '$', without "*HH" at the end, or whose checksum does not match are dropped. The hex
        /// digits are compared without regard to case.
        /// </summary>
        void _ParseLine(string pLine)
        {
            int start = pLine.LastIndexOf('$');
            if (start < 0)
                return;
            string sentence = pLine.Substring(start);
            int star = sentence.LastIndexOf('*');
            if (star < 0 || star != sentence.Length - 3)
                return;
            if (!String.Equals(NMEAStringTools.AddCRC(sentence.Substring(0, star + 1)), sentence, StringComparison.OrdinalIgnoreCase))
                return;
            if (_NewString != null)
                _NewString.Distribute(new NMEASentence(sentence, sentence.Substring(1, star - 1).Split(',')));
        }
        #endregion
    }

    /// <summary>
    /// One received sentence, split into its comma-separated fields.
    /// </summary>
    public class NMEASentence
    {
        #region "Fields"
        string _Sentence;
        string[] _Fields;
        #endregion

        #region "Public Properties"
        /// <summary>
        /// The whole sentence from '$' to the checksum, without the line end.
        /// </summary>
        public string Sentence
        {
            get
            {
                return _Sentence;
            }
        }
        /// <summary>
        /// The fields between '$' and '*'. Field 0 is the Label; in AGM sentences field 1 is the
        /// TYPE and the values follow from field 2.
        /// </summary>
        public string[] Fields
        {
            get
            {
                return _Fields;
            }
        }
        /// <summary>
        /// The first field, e.g. "AGM", "GPWPL" or "AGMRT".
        /// </summary>
        public string Label
        {
            get
            {
                return _Fields[0];
            }
        }
        /// <summary>
        /// The second field, which names the response in "$AGM,TYPE,..." sentences; empty when the
        /// sentence has a single field.
        /// </summary>
        public string Type
        {
            get
            {
                return (_Fields.Length > 1 ? _Fields[1] : "");
            }
        }
        #endregion

        #region "Constructors/Destructors"
        public NMEASentence(string pSentence, string[] pFields)
        {
            _Sentence = pSentence;
            _Fields = pFields;
        }
        #endregion

        public override string ToString()
        {
            return _Sentence;
        }
    }

    /// <summary>
    /// Carries a sentence on the catch-all StringDistributeHandler event.
    /// </summary>
    public class StringDistributeEventArgs : EventArgs
    {
        NMEASentence _Value;
        public StringDistributeEventArgs(NMEASentence pValue)
        {
            _Value = pValue;
        }
        public NMEASentence Value
        {
            get
            {
                return _Value;
            }
        }
    }
}
