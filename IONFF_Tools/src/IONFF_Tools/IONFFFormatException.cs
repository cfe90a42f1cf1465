/*
 * Thrown when a stream ends before a label or a chunk size can be read.
 */
using System;

namespace IONFF_Tools
{
    public class IONFFFormatException : Exception
    {
        public IONFFFormatException(string message) : base(message) { }
    }
}
