using System;

namespace NMEAToolkit
{
    /// <summary>
    /// Base of every host-to-device command in NMEAToolkit.Commands. Each subclass builds its own
    /// "$AGMCOMM,VERB[,fields]*HH" sentence, ended with CR LF, in GetSentence.
    /// </summary>
    public abstract class NMEACommand
    {
        #region "Public Properties"
        /// <summary>
        /// The sentence as it goes on the wire. It is built again on every read, so a change to a
        /// command's properties shows in the next read.
        /// </summary>
        public string Sentence
        {
            get
            {
                return GetSentence();
            }
        }
        #endregion

        #region "Public Methods"
        public abstract string GetSentence();
        #endregion
    }

    /// <summary>
    /// Checksum helpers shared by the commands and the parser.
    /// </summary>
    public static class NMEAStringTools
    {
        /// <summary>
        /// Takes a sentence that starts with '$' and ends with '*' and appends the XOR of every
        /// character between the two as two upper-case hex digits, e.g. "$AGMCOMM,GETPARAM,AGMNAME*"
        /// gives "$AGMCOMM,GETPARAM,AGMNAME*12".
        /// </summary>
        public static string AddCRC(string pSentence)
        {
            byte crc = 0;
            for (int i = 1; i < pSentence.Length - 1; i++)
            {
                crc ^= (byte)pSentence[i];
            }
            return pSentence + crc.ToString("X2");
        }
    }
}
